/*
 * Reads and writes the TZW zero wait time as a single number through the text callback, with 100
 * as the emulated default. The range of 0 to 2796 is checked in both directions. Write refuses
 * out-of-range input before sending, and Read refuses an out-of-range reply and puts the reply
 * text in the exception message.
 */
using System;
using System.Globalization;
using System.IO;

namespace SMD3API
{
    public class ZeroWaitTimeClass //TZW
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
        private readonly SendReceiveCallback _SendReceive;

        public ZeroWaitTimeClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic //TZW
        {
            get
            {
                return "TZW";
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
                return 2796;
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
            string[] receivedData = _SendReceive(Mnemonic, new string[] { });
            if (receivedData[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", receivedData));
            }
            double responce = Convert.ToDouble(receivedData[0], CultureInfo.InvariantCulture);
            if ((responce > MaximumValue) || (responce < MinimumValue))
            {
                throw new ArgumentOutOfRangeException(String.Join(",", receivedData));
            }
            return responce;
        }

        public void Write(double value)
        {
            // Because the check comes first, a value such as 3000 throws
            // ArgumentOutOfRangeException and no command reaches the drive, while 0 and 2796
            // themselves pass.
            if ((value > MaximumValue) || (value < MinimumValue))
            {
                throw new ArgumentOutOfRangeException();
            }
            string[] receivedData = _SendReceive(Mnemonic, new string[] { value.ToString(CultureInfo.InvariantCulture) });
            if (receivedData.Length > 0)
            {
                if (receivedData[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", receivedData));
                }
                // The comparison is exact on the parsed double, so an echo of "100.0" matches 100
                // but "100.5" raises DataMissmatchException.
                if (Convert.ToDouble(receivedData[0], CultureInfo.InvariantCulture) != value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
