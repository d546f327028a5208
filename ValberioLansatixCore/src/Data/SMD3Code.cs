/*
 * Base type for entries in the SMD3 instruction list, giving each entry a title, a data template
 * number and a group, plus enumerations of enum values for combo boxes to bind to. Each Values
 * property calls Enum.GetValues on every read, so it yields the members in value order afresh each
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valberio.Lansatix.Core.Data
{
    public abstract class SMD3Code
    {
        public virtual string Title { get; set; }
        public virtual int DataTemplateType { get; set; }
        public virtual string Group { get; set; }
        public IEnumerable<Instructions> InstructionsValues => Enum.GetValues(typeof(Instructions)).Cast<Instructions>();

        /// <summary>
        /// Members take values from 0 upward in declared order, so ActualPosition is 17,
        /// IsMovingFlag 18 and None 19; inserting a member earlier shifts every later number.
        /// </summary>
        public enum Instructions
        {
            RunCurrent,
            HoldCurrent,
            AccelerationCurrent,
            CurrentReductionDelay,
            PowerDownDelay,
            Freewheel,
            StartFrequency,
            Acceleration,
            StepFrequency,
            Deceleration,
            StopFrequency,
            WaitTime,
            FullStepTransition,
            MicroStepResolution,
            Temperature,
            StepEdge,
            Interpolation,

            /* Axis 0 Values */
            ActualPosition,
            IsMovingFlag,

            None,
        }

        /* Genreral combobox values. Has to be here cbecause of data binding dependecies. */
        public IEnumerable<BoolValue> BooleanValues => Enum.GetValues(typeof(BoolValue)).Cast<BoolValue>();
        public IEnumerable<SMD3API.Mode> ModeValues => Enum.GetValues(typeof(SMD3API.Mode)).Cast<SMD3API.Mode>();
        public IEnumerable<SMD3API.Jsmode> JsmodeValues => Enum.GetValues(typeof(SMD3API.Jsmode)).Cast<SMD3API.Jsmode>();
        public IEnumerable<SMD3API.Freewheel> FreewheelValues => Enum.GetValues(typeof(SMD3API.Freewheel)).Cast<SMD3API.Freewheel>();
        public IEnumerable<SMD3API.Tsel> TselValues => Enum.GetValues(typeof(SMD3API.Tsel)).Cast<SMD3API.Tsel>();
        public IEnumerable<SMD3API.Res> ResValues => Enum.GetValues(typeof(SMD3API.Res)).Cast<SMD3API.Res>();
        public IEnumerable<SMD3API.Polarity> PolarityValues => Enum.GetValues(typeof(SMD3API.Polarity)).Cast<SMD3API.Polarity>();
        public IEnumerable<SMD3API.StopMode> StopModeValues => Enum.GetValues(typeof(SMD3API.StopMode)).Cast<SMD3API.StopMode>();
        public IEnumerable<SMD3API.Edge> EdgeValues => Enum.GetValues(typeof(SMD3API.Edge)).Cast<SMD3API.Edge>();
        public IEnumerable<SMD3API.Interp> InterpValues => Enum.GetValues(typeof(SMD3API.Interp)).Cast<SMD3API.Interp>();

        /// <summary>
        /// No is 0 and Yes is 1, so a member's position in BooleanValues equals its numeric value.
        /// </summary>
        public enum BoolValue
        {
            No,
            Yes
        }



    }
}
