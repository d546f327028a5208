/*
 * Reads the FW value as a double through SMD3's send/receive callback. It uses only the first
 * returned field and accepts only values from 0 to 1,000,000.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SMD3API
{
    public class FirmwareVersionClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public FirmwareVersionClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic
        {
            get
            {
                return "FW";
            }
        }

        public double EmulatedValueDefault
        {
            get
            {
                return 100.1;
            }
        }

        protected double MaximumValue
        {
            get
            {
                return 1e6;
            }
        }

        protected double MinimumValue
        {
            get
            {
                return 0;
            }
        }

        public double Read()
        {
			double response;
            String[] args = _SendReceive(Mnemonic, new string[0]);
            if (args[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", args));
            }
            // A reply of 2.15 parses to 2.15, but a string with two periods such as 1.2.3 throws
            // FormatException. Invariant culture keeps the period as the decimal separator.
            response = Convert.ToDouble(args[0], CultureInfo.InvariantCulture);
            if (response > MaximumValue || response < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(String.Join(",", args));
            }
            return response;
        }
    }
}
