/*
 * Reads and writes the VSTART start frequency through a send-and-receive callback given at
 * construction, which takes a mnemonic and argument strings and returns the reply fields. Read
 * parses a user value and a real value from the first two fields, and Write sends one value and
 * expects the drive to echo it. When the first field contains ERR, either method throws
 * InvalidDataException carrying all the fields joined by commas.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SMD3API
{
    public class StartFrequencyClass //VSTART
    {
        /// <summary>
        /// Each class declares its own nested delegate type, so a delegate instance built for
        /// another class's callback type cannot be passed here, while a method group or lambda can.
        /// </summary>
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private SMD3.DualValues startFrequencyValues;
        private readonly SendReceiveCallback _SendReceive;
        public StartFrequencyClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic //VSTART
        {
            get 
            {
                return "VSTART";
            }
        }

        public double EmulatedValueDefault
        {
            get
            {
                return default;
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
                return 0;
            }
        }

        public SMD3.DualValues Read()
        {
            string[] receivedData = _SendReceive(Mnemonic, new string[] { });
            if (receivedData[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", receivedData));
            }
            startFrequencyValues.User = double.Parse(receivedData[0], CultureInfo.InvariantCulture);
            startFrequencyValues.Real = double.Parse(receivedData[1], CultureInfo.InvariantCulture);
            // Only User is range-checked, from 0 to 15000 inclusive, so a reply of 15000.5 throws
            // after parsing; Real is returned without a check.
            if ((startFrequencyValues.User > MaximumValue) || (startFrequencyValues.User < MinimumValue))
            {
                throw new ArgumentOutOfRangeException();
            }
            return startFrequencyValues;
        }

        public void Write(double arg)
        {
            string[] receivedData = _SendReceive(Mnemonic, new string[] { arg.ToString(CultureInfo.InvariantCulture) });
            if (receivedData.Length>0)
            {
                if (receivedData[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", receivedData));
                }
                if (Convert.ToDouble(receivedData[0],CultureInfo.InvariantCulture) != arg)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
