/*
 * Reads and writes the AMAX setting through a send/receive callback supplied by the owning SMD3
 * object. Read sends the bare mnemonic and returns the first two returned fields as a DualValues
 * pair, range-checking only the first. Write sends one number and, if the device echoes anything,
 * requires the echo to match it exactly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SMD3API
{
    public class AccelerationClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        /// <summary>
        /// Read fills this field and returns it. DualValues is a struct, so each caller gets its
        /// own copy and a later Read does not change it.
        /// </summary>
        private SMD3.DualValues accelerationValues;

        private readonly SendReceiveCallback _SendReceive;

        public AccelerationClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic
        {
            get
            {
                return "AMAX";
            }
        }

        public double EmulatedValueDefault
        {
            get
            {
                return 100;
            }
        }

        protected double MaximumValue
        {
            get
            {
                // This is 65535 × 65.48361853, about 4.29 million, and it is the upper bound for
                // the first (User) field in Read.
                return (Math.Pow(2, 16) - 1) * 65.48361853;
            }
        }

        protected double MinimumValue
        {
            get
            {
                return 0;
            }
        }

        public SMD3.DualValues Read()
        {
            String[] args = _SendReceive(Mnemonic, new string[0]);
            // Any first field containing ERR counts as a device error. The reply needs at least
            // one field to reach this test and two for the parsing below, or indexing throws.
            if (args[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", args));
            }
            // Invariant culture keeps the period as the decimal separator. A non-numeric field
            // throws FormatException.
            accelerationValues.User = double.Parse(args[0], CultureInfo.InvariantCulture);
            accelerationValues.Real = double.Parse(args[1], CultureInfo.InvariantCulture);

            if (accelerationValues.User > MaximumValue || accelerationValues.User < MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }
            return accelerationValues;
        }

        public void Write(Double arg)
        {
            // Invariant formatting stops a decimal comma from splitting the value into two
            // comma-joined fields. An empty reply is taken as acceptance. Otherwise the echo must
            // parse to exactly the same double, so 100.5 passes on an echo of 100.50 but fails on
            // 100.
            String[] args = _SendReceive(Mnemonic, new string[] {arg.ToString(CultureInfo.InvariantCulture)});

            if (args.Length != 0)
            {
                if (args[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", args));
                }
                else if (Convert.ToDouble(args[0], CultureInfo.InvariantCulture) != arg)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
