/*
 * Reads and writes the VSTOP stop frequency through the text callback passed in, with 10 as the
 * emulated default. Read returns the user and real values as a pair after checking the user value
 * against 1 to 15000. Write sends one number and verifies the echo in the first reply field.
 */
using System;
using System.Globalization;
using System.IO;

namespace SMD3API
{
    public class StopFrequencyClass //VSTOP
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private SMD3.DualValues stopFrequencyValues;
        private readonly SendReceiveCallback _SendReceive;
        public StopFrequencyClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic //VSTOP
        {
            get 
            {
                return "VSTOP";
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
                return 15000;
            }
        }

        protected double MinimumValue
        {
            get
            {
                return 1;
            }
        }

        public SMD3.DualValues Read()
        {
            string[] receivedData = _SendReceive(Mnemonic, new string[] { });
            if (receivedData[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", receivedData));
            }
            // The reply needs two numeric fields: non-numeric text makes double.Parse throw
            // FormatException, and a single field makes the second index throw
            // IndexOutOfRangeException, both before the range check runs.
            stopFrequencyValues.User = double.Parse(receivedData[0], CultureInfo.InvariantCulture);
            stopFrequencyValues.Real = double.Parse(receivedData[1], CultureInfo.InvariantCulture);
            if ((stopFrequencyValues.User > MaximumValue) || (stopFrequencyValues.User < MinimumValue))
            {
                throw new ArgumentOutOfRangeException();
            }
            return stopFrequencyValues;
        }

        public void Write(double arg)
        {
            string[] receivedData = _SendReceive(Mnemonic, new string[] { arg.ToString(CultureInfo.InvariantCulture) });
            // With an empty reply the write returns without any check; otherwise an ERR field
            // throws before the echo is parsed.
            if (receivedData.Length > 0)
            {
                if (receivedData[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", receivedData));
                }
                if (Convert.ToDouble(receivedData[0], CultureInfo.InvariantCulture) != arg)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
