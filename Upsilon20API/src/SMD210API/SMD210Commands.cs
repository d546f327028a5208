using System;
using System.IO.Ports;

namespace SMD210API
{
    #region Slew Instruction
    /// <summary>
    /// <c>The T Instruction</c>
    /// </summary>
    public class SlewClass
    {
        /// <summary>
        /// The mnemonic for <c>T</c>
        /// </summary>
        public string Mnemonic
        {
            get => "T";
        }

        /// <summary>
        /// The maximum value for <c>T</c>.
        /// </summary>
        public int MaximumValue
        {
            get => 6000;
        }

        /// <summary>
        /// The minimum value for <c>T</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 10;
        }
    }
    #endregion

    #region StepFrequency Instruction
    public class StepFrequencyClass
    {
        public string Mnemonic
        {
            get => "V5";
        }
    }
    #endregion

}

namespace SMD210API.SMD210Properties
{
    #region ActualPosition Properties
    /// <summary>
    /// <c>Actual Position</c>
    /// </summary>
    public class PositionClass
    {
        public string Mnemonic
        {
            get => "V1";
        }
    }
    #endregion

    #region SoftwareVersion Properites
    /// <summary>
    /// <c>Software Version</c>
    /// </summary>
    public class SoftwareVersionClass
    {
        public string Mnemonic
        {
            get => "V4";
        }
    }
    #endregion

    #region Temp Properites
    /// <summary>
    /// <c>Temperature</c>
    /// </summary>
    public class TemperatureClass
    {
        public string Mnemonic
        {
            get => "V3";
        }

    }
    #endregion

    #region UserStatus Properites
    public class UserStatusClass
    {
        public string Mnemonic
        {
            get => "V2";
        }
    }
    #endregion
}

namespace SMD210API.SMD210Commands
{


    #region AccelDecel Instruction
    /// <summary>
    /// <c>The X Instruction</c>
    /// </summary>
    /// <remarks>
    /// Sets the acceleration in the profile applied to move instructions.
    /// </remarks>
    public class AccelerationClass
    {
        /// <summary>
        /// The mnemonic for <c>X</c>
        /// </summary>
        public string Mnemonic
        {
            get => "X";
        }

        /// <summary>
        /// The minimum start value for <c>X</c>. 
        /// </summary>
        public int MinStartValue
        {
            get => 10;
        }

        /// <summary>
        /// The maximum start value for <c>X</c>.
        /// </summary>
        public int MaxStartValue
        {
            get => 6000;
        }

        /// <summary>
        /// The minimum slew value for <c>X</c>. 
        /// </summary>
        public int SlewMinValue
        {
            get => 10;
        }

        /// <summary>
        /// The maximum slew value for <c>X</c>.
        /// </summary>
        public int SlewMaxValue
        {
            get => 6000;
        }

        /// <summary>
        /// The minimum steps value for <c>X</c>.
        /// </summary>
        public int MinStepsValue
        {
            get => 1;
        }

        /// <summary>
        /// The maximum steps value for <c>X</c>.
        /// </summary>
        public int MaxStepsValue
        {
            get => 1599;
        }


    }
    #endregion

    #region Initialize Instruction
    /// <summary>
    /// <c>The I Instruction</c>
    /// </summary>
    public class InitializeClass
    {
        /// <summary>
        /// The mnemonic for <c>I</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "I";
        }

        /// <summary>
        /// The maximum value for <c>I</c>.
        /// </summary>
        public int MaximumValue
        {
            get => 3;
        }

        /// <summary>
        /// The minimum value for <c>I</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 1;
        }
    }
    #endregion

    #region SetActualPosition Instruction
    /// <summary>
    /// <c>The f Instruction</c>
    /// </summary>
    public class SetActualPositionClass
    {
        /// <summary>
        /// The mnemonic for <c>f</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "f";
        }

        /// <summary>
        /// The maximum value for <c>f</c>.
        /// </summary>
        public int MaximumValue
        {
            get => Int32.MaxValue;
        }

        /// <summary>
        /// The minimum value for <c>f</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 0;
        }


    }
    #endregion

    #region Bake Instruction
    /// <summary>
    /// <c>The b Instruction</c>
    /// </summary>
    public class BakeClass
    {
        /// <summary>
        /// The mnemonic for <c>b</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "b";
        }
    }
    #endregion

    #region Clear User Output Instruction
    /// <summary>
    /// <c>The C Instruction</c>
    /// </summary>
    public class ClearUserOutputClass
    {
        /// <summary>
        /// The mnemonic for <c>C</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "C";
        }

        /// <summary>
        /// The maximum value for <c>C</c>.
        /// </summary>
        public int MaximumValue
        {
            get => 3;
        }

        /// <summary>
        /// The minimum value for <c>C</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 1;
        }
    }
    #endregion

    #region Delay Instruction
    /// <summary>
    /// <c>The D Instruction</c>
    /// </summary>
    public class DelayClass
    {
        /// <summary>
        /// The mnemonic for <c>D</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "D";
        }

        /// <summary>
        /// The maximum value for <c>D</c>.
        /// </summary>
        public int MaximumValue
        {
            get => 65535;
        }

        /// <summary>
        /// The minimum value for <c>D</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 1;
        }
    }
    #endregion

    #region Execute Instruction
    /// <summary>
    /// <c>The E Instruction</c>
    /// </summary>
    public class ExecuteClass
    {
        /// <summary>
        /// The mnemonic for <c>E</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "E";
        }
    }
    #endregion

    #region Feedback Instruction
    /// <summary>
    /// <c>The F Instruction</c>
    /// </summary>
    public class FeedbackClass
    {
        /// <summary>
        /// The mnemonic for <c>F</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "F";
        }
    }
    #endregion

    #region HoldCurrent Instruction
    /// <summary>
    /// <c>The h Instruction</c>
    /// </summary>
    public class HoldCurrentClass
    {
        /// <summary>
        /// The mnemonic for <c>h</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "h";
        }

        /// <summary>
        /// The maximum value for <c>h</c>.
        /// </summary>
        public int TorqueMaximumValue
        {
            get => 7;
        }

        /// <summary>
        /// The minimum value for <c>h</c>.
        /// </summary>
        public int TorqueMinimumValue
        {
            get => 0;
        }

        /// <summary>
        /// The maximum value for <c>h</c>.
        /// </summary>
        public int TimeMaximumValue
        {
            get => 99;
        }

        /// <summary>
        /// The minimum value for <c>h</c>.
        /// </summary>
        public int TimeMinimumValue
        {
            get => 0;
        }

    }
    #endregion

    #region Home Instruction
    /// <summary>
    /// <c>The H Instruction</c>
    /// </summary>
    public class HomeClass
    {
        /// <summary>
        /// The mnemonic for <c>H</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "H";
        }
    }
    #endregion

    #region Jump Instruction
    /// <summary>
    /// <c>The j Instruction</c>
    /// </summary>
    public class JumpClass
    {
        /// <summary>
        /// The mnemonic for <c>j</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "j";
        }

        /// <summary>
        /// The minimum value for <c>j</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 1;
        }
    }
    #endregion

    #region JumpOnInput Instruction
    /// <summary>
    /// <c>The J Instruction</c>
    /// </summary>
    public class JumpIfInputClass
    {
        /// <summary>
        /// The mnemonic for <c>J</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "J";
        }

        /// <summary>
        /// The maximum value for <c>J</c>.
        /// </summary>
        public int InputMaximumValue
        {
            get => 3;
        }

        /// <summary>
        /// The minimum value for <c>J</c>.
        /// </summary>
        public int InputMinimumValue
        {
            get => 1;
        }

        /// <summary>
        /// The minimum instruction value for <c>J</c>.
        /// </summary>
        public int InstructionMinimumValue
        {
            get => 1;
        }
    }
    #endregion

    #region Kill Instruction
    /// <summary>
    /// <c>The K Instruction</c>
    /// </summary>
    public class KillClass
    {
        /// <summary>
        /// The mnemonic for <c>K</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "K";
        }
    }
    #endregion

    #region ListProgram Instruction
    /// <summary>
    /// <c>The Q Instruction</c>
    /// </summary>
    public class ListProgramClass
    {
        /// <summary>
        /// The mnemonic for <c>Q</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "Q";
        }
    }
    #endregion

    #region Loop Instruction
    /// <summary>
    /// <c>The L Instruction</c>
    /// </summary>
    public class LoopClass
    {
        /// <summary>
        /// The mnemonic for <c>L</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "L";
        }

        /// <summary>
        /// The maximum value for <c>L</c>.
        /// </summary>
        public int MaximumValue
        {
            get => 255;
        }

        /// <summary>
        /// The minimum value for <c>L</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 0;
        }
    }
    #endregion

    #region MinistepDivision Instruction
    /// <summary>
    /// <c>The M Instruction</c>
    /// </summary>
    public class MinistepDivisionClass
    {
        /// <summary>
        /// The mnemonic for <c>M</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "M";
        }

        /// <summary>
        /// The maximum value for <c>M</c>.
        /// </summary>
        public int MaximumValue
        {
            get => 600;
        }

        /// <summary>
        /// The minimum value for <c>M</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 30;
        }
    }
    #endregion

    #region MoveAbsolute Instruction
    /// <summary>
    /// <c>The G Instruction</c>
    /// </summary>
    public class MoveAbsoluteClass
    {
        /// <summary>
        /// The mnemonic for <c>G</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "G";
        }

        /// <summary>
        /// The maximum value for <c>G</c>.
        /// </summary>
        public int MaximumValue
        {
            get => Int32.MaxValue;
        }

        /// <summary>
        /// The minimum value for <c>G</c>.
        /// </summary>
        public int MinimumValue
        {
            get => Int32.MinValue;
        }
    }
    #endregion

    #region MoveRelative Instruction
    /// <summary>
    /// <c>The + and - Instructions</c>
    /// </summary>
    public class MoveRelativeClass
    {
        /// <summary>
        /// The maximum value for <c>+</c>.
        /// </summary>
        public int MaximumValue
        {
            get => 999999;
        }

        /// <summary>
        /// The minimum value for <c>-</c>.
        /// </summary>
        public int MinimumValue
        {
            get => -999999;
        }
    }
    #endregion

    #region MoveUntilInput Instruction
    /// <summary>
    /// <c>The g Instruction</c>
    /// </summary>
    public class MoveUntilInputClass
    {
        /// <summary>
        /// The mnemonic for <c>g</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "g";
        }

        /// <summary>
        /// The maximum value for <c>g</c>.
        /// </summary>
        public int MaximumValue
        {
            get => 3;
        }

        /// <summary>
        /// The minimum value for <c>g</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 1;
        }
    }
    #endregion

    #region MoveVelocity Instruction
    /// <summary>
    /// <c>The g Instruction</c>
    /// </summary>
    public class MoveVelocityClass
    {
        /// <summary>
        /// The mnemonic for <c>g</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "g";
        }
    }
    #endregion

    #region Programming Instruction
    /// <summary>
    /// <c>The P Instruction</c>
    /// </summary>
    public class ProgrammingClass
    {
        /// <summary>
        /// The mnemonic for <c>P</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "P";
        }


    }
    #endregion

    #region Repeat Instruction
    /// <summary>
    /// <c>The U Instruction</c>
    /// </summary>
    public class RepeatClass
    {
        /// <summary>
        /// The mnemonic for <c>U</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "U";
        }

        /// <summary>
        /// The maximum value for <c>U</c>.
        /// </summary>
        public int MaximumValue
        {
            get => 3;
        }

        /// <summary>
        /// The minimum value for <c>U</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 1;
        }
    }
    #endregion

    #region SelectMotor Instruction
    /// <summary>
    /// <c>The B Instruction</c>
    /// </summary>
    public class SelectMotorClass
    {
        /// <summary>
        /// The mnemonic for <c>B</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "B";
        }

        /// <summary>
        /// The maximum value for <c>B</c>.
        /// </summary>
        public int MaximumValue
        {
            get => 2;
        }

        /// <summary>
        /// The minimum value for <c>B</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 1;
        }
    }
    #endregion

    #region SetUserOutput Instruction
    /// <summary>
    /// <c>The A Instruction</c>
    /// </summary>
    public class SetUserOutputClass
    {
        /// <summary>
        /// The mnemonic for <c>A</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "A";
        }

        /// <summary>
        /// The maximum value for <c>A</c>.
        /// </summary>
        public int MaximumValue
        {
            get => 3;
        }

        /// <summary>
        /// The minimum value for <c>A</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 1;
        }
    }
    #endregion

    #region Stop Instruction
    /// <summary>
    /// <c>The Z Instruction</c>
    /// </summary>
    public class StopClass
    {

        /// <summary>
        /// The mnemonic for <c>Z</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "Z";
        }

    }
    #endregion

    #region WaitInput Instruction
    /// <summary>
    /// <c>The W Instruction</c>
    /// </summary>
    public class WaitInputClass
    {

        /// <summary>
        /// The mnemonic for <c>W</c>.
        /// </summary>
        public string Mnemonic
        {
            get => "W";
        }

        /// <summary>
        /// The maximum value for <c>W</c>.
        /// </summary>
        public int MaximumValue
        {
            get => 3;
        }

        /// <summary>
        /// The minimum value for <c>W</c>.
        /// </summary>
        public int MinimumValue
        {
            get => 1;
        }


    }
    #endregion
}
