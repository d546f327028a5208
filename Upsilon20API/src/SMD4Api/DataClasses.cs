using System;
using System.Globalization;

namespace Valberio.Equipment.SMD4Api
{
    /// <summary>
    /// Status and error words of the last reply.
    /// </summary>
    public class DeviceFlags
    {
        public DeviceErrorFlag Error { get; set; }

        public DeviceStatusFlag Status { get; set; }
    }

    /// <summary>
    /// Encoder readout: its flags and the displacements it measures (user units).
    /// </summary>
    public class EncoderData
    {
        public class Displacement
        {
            public double Position { get; set; }
            public double Speed { get; set; }
        }

        public class DisplacementSet
        {
            public Displacement Absolute { get; set; } = new Displacement();
            public Displacement Relative { get; set; } = new Displacement();
        }

        public EncoderFlag Flags { get; set; }

        public DisplacementSet Displacements { get; set; } = new DisplacementSet();

        /// <summary>
        /// Fields: flags, absolute position, absolute speed, relative position.
        /// </summary>
        internal static EncoderData Parse(string[] fields)
        {
            EncoderData data = new EncoderData();
            data.Flags = (EncoderFlag)Convert.ToInt32(fields[0], 16);
            data.Displacements.Absolute.Position = double.Parse(fields[1], CultureInfo.InvariantCulture);
            data.Displacements.Absolute.Speed = double.Parse(fields[2], CultureInfo.InvariantCulture);
            data.Displacements.Relative.Position = double.Parse(fields[3], CultureInfo.InvariantCulture);
            return data;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1} ({2}/s), relative {3}",
                Flags, Displacements.Absolute.Position, Displacements.Absolute.Speed, Displacements.Relative.Position);
        }
    }

    /// <summary>
    /// Firmware version "build.revision", e.g. 24064.17; ToString gives a number that parses as a double.
    /// </summary>
    public class FirmwareVersion
    {
        public uint Build { get; set; }

        public uint Revision { get; set; }

        internal static FirmwareVersion Parse(string text)
        {
            string[] parts = text.Trim().Split('.');
            return new FirmwareVersion
            {
                Build = uint.Parse(parts[0], CultureInfo.InvariantCulture),
                Revision = parts.Length > 1 ? uint.Parse(parts[1], CultureInfo.InvariantCulture) : 0
            };
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1:D2}", Build, Revision);
        }
    }

    /// <summary>
    /// Serial number of a board (e.g. the encoder module); empty when none is fitted.
    /// </summary>
    public class BoardSerialNumber
    {
        public string Value { get; set; } = "";

        public override string ToString()
        {
            return Value.Length == 0 ? "-" : Value;
        }
    }
}
