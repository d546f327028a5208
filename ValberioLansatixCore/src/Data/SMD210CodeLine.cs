/*
 * Holds one editable line of an SMD210 program: an instruction, its command character and an
 * argument string, with change notifications for binding. Setting Instruction looks up the code
 * through InstructionCode and clears the arguments, so the instruction has to be set before Code
 * and Arguments whenever all three are supplied. The nested enums list the instruction set and the
 * option values that arguments can take.
 */
using System.ComponentModel;
using Valberio.Lansatix.Core.Services;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Data
{
    public class SMD210CodeLine : ViewModelBase
    {
        public int Id { get; set; }

        /// <summary>
        /// Each Description carries the command letter in brackets, and that letter is the same one
        /// InstructionCode assigns; Comment has no description and maps to an empty code.
        /// </summary>
        [TypeConverter(typeof(MyDescriptionConverter))]
        public enum Instructions
        {
            [Description("[+] Move CW")]
            MoveCW,
            [Description("[-] Move CCW")]
            MoveCCW,
            [Description("[A] Activate")]
            Activate,
            [Description("[B] Motor")]
            Motor,
            [Description("[C] Clear")]
            Clear,
            [Description("[D] Delay")]
            Delay,
            [Description("[f] Force")]
            Force,
            [Description("[G] Go to")]
            Goto,
            [Description("[g] Go until")]
            Gountil,
            [Description("[h] Hold Time")]
            Holdtime,
            [Description("[H] Home")]
            Home,
            [Description("[I] Initialise")]
            Initialise,
            [Description("[j] Jump")]
            Jump,
            [Description("[J] Jump if")]
            Jumpif,
            [Description("[K] Kill")]
            Kill,
            [Description("[L] Loop")]
            Loop,
            [Description("[M] Ministep")]
            Ministep,
            [Description("[T] Slew")]
            Slew,
            [Description("[U] Until")]
            Until,
            [Description("[V] Verify")]
            Verify,
            [Description("[W] Wait")]
            Wait,
            [Description("[X] Acc Profile")]
            AccProfile,
            [Description("[Z] Smooth Stop")]
            SmoothStop,
            Comment
        }
        public enum Home
        {
            EOT_Positive,
            EOT_Negative
        }
        public enum InitOptions
        {
            /// <summary>
            /// Numbering starts at 1, so ClearCounter is 1, ClearUser 2 and ClearBoth 3.
            /// </summary>
            ClearCounter = 1,
            ClearUser,
            ClearBoth
        }
        public enum Move
        {
            Clockwise,
            Counteclockwise
        }
        public enum Motor
        {
            Motor1 = 1,
            Motor2
        }
        public enum Multiplier
        {
            /// <summary>
            /// Off is 0, so each xN member has the numeric value N; for example, x3 is 3.
            /// </summary>
            Off,
            x1,
            x2,
            x3,
            x4,
            x5,
            x6,
            x7
        }
        public enum Type
        {
            Start,
            End
        }
        public enum State
        {
            Low,
            High
        }
        public enum UserInput
        {
            Input_1 = 1,
            Input_2,
            Input_3
        }
        public enum VerifyOptions
        {
            /// <summary>
            /// Values start at 1, so Position_Counter is 1 and Dynamic_Parameters is 5.
            /// </summary>
            Position_Counter = 1,
            User,
            Temperature,
            Program_Version,
            Dynamic_Parameters
        }

        private Instructions instruction = Instructions.Comment;
        public Instructions Instruction
        {
            get => instruction;
            // Code is derived before Arguments is reset, so a line switched from Delay to Goto
            // ends with code "G" and empty arguments, and the old arguments never carry over to
            // the new instruction.
            set
            {
                instruction = value;
                InstructionCode();
                Arguments = "";
                OnPropertyChanged("Instruction");
            }
        }

        private string code = "";
        public string Code
        {
            get => code;
            set
            {
                code = value;
                OnPropertyChanged("Code");
            }
        }

        private string arguments = "";
        public string Arguments
        {
            get => arguments;
            set
            {
                arguments = value;
                OnPropertyChanged("Arguments");
            }
        }

        
        /// <summary>
        /// Unlike Code and Arguments, this raises no change notification when it is set.
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Instruction is assigned first because its setter overwrites Code and empties Arguments,
        /// and the code and parameters passed in then replace those values. For example, (1, Delay,
        /// "D", "500") leaves Code "D" and Arguments "500", while passing "" as the code gives an
        /// empty Code even though Delay maps to "D".
        /// </summary>
        public SMD210CodeLine(int id, Instructions instruction, string code, string parameters)
        {
            Id = id;
            Instruction = instruction;
            Code = code;
            Arguments = parameters;
        }

        /// <summary>
        /// Maps the current instruction to its command character. The mapping is case-sensitive, so
        /// g and G, h and H, and j and J stay distinct commands. Every member has a case; a value
        /// outside the enum matches none of them and leaves Code unchanged.
        /// </summary>
        private void InstructionCode()
        {
            switch (instruction)
            {
                case Instructions.MoveCW:
                    Code = "+";
                    break;
                case Instructions.MoveCCW:
                    Code = "-";
                    break;
                case Instructions.Activate:
                    Code = "A";
                    break;
                case Instructions.Motor:
                    Code = "B";
                    break;
                case Instructions.Clear:
                    Code = "C";
                    break;
                case Instructions.Delay:
                    Code = "D";
                    break;
                case Instructions.Force:
                    Code = "f";
                    break;
                case Instructions.Goto:
                    Code = "G";
                    break;
                case Instructions.Gountil:
                    Code = "g";
                    break;
                case Instructions.Holdtime:
                    Code = "h";
                    break;
                case Instructions.Home:
                    Code = "H";
                    break;
                case Instructions.Initialise:
                    Code = "I";
                    break;
                case Instructions.Jump:
                    Code = "j";
                    break;
                case Instructions.Jumpif:
                    Code = "J";
                    break;
                case Instructions.Kill:
                    Code = "K";
                    break;
                case Instructions.Loop:
                    Code = "L";
                    break;
                case Instructions.Ministep:
                    Code = "M";
                    break;
                case Instructions.Slew:
                    Code = "T";
                    break;
                case Instructions.Until:
                    Code = "U";
                    break;
                case Instructions.Verify:
                    Code = "V";
                    break;
                case Instructions.Wait:
                    Code = "W";
                    break;
                case Instructions.AccProfile:
                    Code = "X";
                    break;
                case Instructions.SmoothStop:
                    Code = "Z";
                    break;
                case Instructions.Comment:
                    Code = "";
                    break;
            }
        }
    }
}
