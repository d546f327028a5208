/*
 * A generic SMD3 instruction entry whose T must be an enum for EnumValues to work, together with a
 * bag of settings fields that each hold one device configuration value or command argument. The
 * constructor fills only the descriptive fields and an empty comboboxValues dictionary. Every
 * other property keeps its default until a caller or binding sets it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Valberio.Lansatix.Core.Data
{
    public class SMD3CodeLine<T> : SMD3Code
    {
        private T _enumValue;
        /* CodeLine constructor for predefined instructions */
        public SMD3CodeLine(string title, int dataTemplateType, string description, string group)
        {
            comboboxValues = new Dictionary<int, string[]>();
            Title = title;
            DataTemplateType = dataTemplateType;
            Description = description;
            Group = group;

        }

        public T enumValue
        {
            get => _enumValue;
            set
            {
                _enumValue = value;
            }
        }
        /// <summary>
        /// Enum.GetValues throws ArgumentException when T is not an enum type, so reading this
        /// property fails for any other T.
        /// </summary>
        public IEnumerable<T> EnumValues => Enum.GetValues(typeof(T)).Cast<T>();
        /// <summary>
        /// Declares its own T, independent of the class's T. It reads DescriptionAttribute from
        /// every public member of that type, including inherited attributes, and returns their
        /// texts in GetMembers order. Members without the attribute add nothing, so for
        /// SMD210CodeLine.Instructions the Comment member contributes no string. ToList runs the
        /// reflection at once, while the final Select stays lazy.
        /// </summary>
        public static IEnumerable<string> GetDescriptions<T>() => typeof(T).GetMembers()
            .SelectMany(member =>
                member.GetCustomAttributes(typeof(DescriptionAttribute), true).Cast<DescriptionAttribute>())
            .ToList().Select(x => x.Description);

        /// <summary>
        /// Created empty in the constructor, so it is not null right after construction; the keys
        /// and arrays it holds are left to the caller.
        /// </summary>
        public Dictionary<int, string[]> comboboxValues { get; set; }

        /* Additional properties that items can have */
        public override string Title { get; set; }
        public override int DataTemplateType { get; set; }
        public override string Group { get; set; }
        public string Description { get; set; }
        public string TextBoxText { get; set; }
        public string InputText { get; set; }
        public string Unit { get; set; }

        public int Key { get; set; }
        public ICommand AddtoScriptCommand { get; }

        /* SMD3 GUI data*/
        /* General properties */
        public int Mode { get; set; }
        public int JsMode { get; set; }
        public bool AutoJoystick { get; set; }
        public bool External { get; set; }

        /* Motor settings */
        public double RunCurrent { get; set; }
        public double HoldCurrent { get; set; }
        public double AccelerationCurrent { get; set; }
        public double CurrentReductionDelay { get; set; }
        public double PowerDownDelay { get; set; }

        public int Freewheel { get; set; }
        public int TemperatureSensor { get; set; }

        /* Driver settings */
        public double StartFrequency { get; set; }
        public double Acceleration { get; set; }

        public double StepFrequency { get; set; }
        public double Deceleration { get; set; }
        public double StopFrequency { get; set; }

        public double WaitTime { get; set; }
        public double MicroStepTransition { get; set; }

        /* Limit switches and home reference */
        public bool GlobalLimits { get; set; }
        public bool LimitNegativeEnabled { get; set; }
        public bool LimitPositiveEnabled { get; set; }
        public int LimitNegativePolarity { get; set; }
        public int LimitPositivePolarity { get; set; }
        public int LimitsStopMode { get; set; }

        /* Options */
        public int Temperature { get; set; }
        public int Edge { get; set; }
        public int Interpolation { get; set; }
        public int BoostEnable { get; set; }
        public int RSMode { get; set; }

        public int USBCom { get; set; }
        public int SerCom { get; set; }
        public int EthCom { get; set; }
        public int SlaveAddress { get; set; }
        public int BaudRate { get; set; }

        public int DHCP { get; set; }
        public int IP { get; set; }
        public int Netmask { get; set; }
        public int Gateway { get; set; }


        /* Instructions */
        public string MoveVelocity { get; set; }
        public int MoveRelative { get; set; }
        public int MoveAbsolute { get; set; }


        public int DelaySeconds { get; set; }
    }
}
