/*
 * Reads and writes the IHD setting as a number from 0 to 327 through SMD3's send/receive callback.
 * It checks the range before sending and after reading. Any echo from the device must match the
 * written value exactly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SMD3API
{
    public class CurrentReductionDelayClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public CurrentReductionDelayClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic
        {
            get
            {
                return "IHD";
            }
        }

        public double EmulatedValueDefault
        {
            get
            {
                return 10;
            }
        }

        protected double MaximumValue
        {
            get
            {
                return 327;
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
            // Parsed as a double, so a fractional reply inside 0 to 327 is accepted. A reply of
            // 400 throws ArgumentOutOfRangeException with the raw reply.
            response = Convert.ToDouble(args[0], CultureInfo.InvariantCulture);
            if (response > MaximumValue || response < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(String.Join(",", args));
            }
            return response;
        }

        public void Write(double value)
        {
            // Values such as 328 or -1 are rejected here before the device is contacted.
            if (value > MaximumValue || value < MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }
            // Invariant formatting keeps 2.5 as one field. An empty reply counts as acceptance and
            // an ERR reply throws InvalidDataException. An echo that parses to any other double
            // throws DataMissmatchException.
            String[] args = _SendReceive(Mnemonic, new string[]{value.ToString(CultureInfo.InvariantCulture)});

            if (args.Length != 0)
            {
                if (args[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", args));
                }
                else if (Convert.ToDouble(args[0], CultureInfo.InvariantCulture) != value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
