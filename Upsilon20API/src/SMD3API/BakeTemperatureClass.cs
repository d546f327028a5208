/*
 * Reads and writes the BAKET setting as a whole number from 0 to 200 through SMD3's send/receive
 * callback. The range is checked before sending and after reading, and the default value equals
 * the maximum.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SMD3API
{
    public class BakeTemperatureClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public BakeTemperatureClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic
        {
            get
            {
                return "BAKET";
            }
        }

        public int EmulatedValueDefault
        {
            get
            {
                return 200;
            }
        }

        protected int MaximumValue
        {
            get
            {
                return 200;
            }
        }

        protected int MinimumValue
        {
            get
            {
                return 0;
            }
        }

        public int Read()
        {
			int response;
            String[] args = _SendReceive(Mnemonic, new string[0]);
            if (args[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", args));
            }
            // Convert.ToInt32 needs an integer string. A reply of 150.0 throws FormatException
            // instead of rounding, and 250 parses but then fails the range check.
            response = Convert.ToInt32(args[0], CultureInfo.InvariantCulture);
            if (response > MaximumValue || response < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(String.Join(",", args));
            }
            return response;
        }

        public void Write(int value)
        {
            // Values such as 201 or -1 are rejected here before any I/O.
            if (value > MaximumValue || value < MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }
            // An empty reply is taken as acceptance. Otherwise the first field must be free of ERR
            // and parse to the same integer, so an echo of 180 for a request of 150 throws
            // DataMissmatchException.
            String[] args = _SendReceive(Mnemonic, new string[]{value.ToString(CultureInfo.InvariantCulture)});

            if (args.Length != 0)
            {
                if (args[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", args));
                }
                else if (Convert.ToInt32(args[0], CultureInfo.InvariantCulture) != value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
