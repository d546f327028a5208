/*
 * Reads and writes the VMAX step frequency through the supplied text callback, with 500 as the
 * emulated default. Read takes a user value and a real value from the reply and requires the user
 * value to lie between 1 and 15000. Write sends the value as invariant text and requires the drive
 * to echo the same number.
 */
using System;
using System.Globalization;
using System.IO;

namespace SMD3API
{
    public class StepFrequencyClass //VMAX
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private SMD3.DualValues stepFrequencyValues;
        private readonly SendReceiveCallback _SendReceive;
        public StepFrequencyClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic //VMAX
        {
            get 
            {
                return "VMAX";
            }
        }

        public double EmulatedValueDefault
        {
            get
            {
                return 500;
            }
        }

        protected double MaximumValue//15000.00
        {
            get
            {
                return 15000;
            }
        }

        protected double MinimumValue//1.00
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
            stepFrequencyValues.User = double.Parse(receivedData[0], CultureInfo.InvariantCulture);
            stepFrequencyValues.Real = double.Parse(receivedData[1], CultureInfo.InvariantCulture);
            if((stepFrequencyValues.User>MaximumValue) || (stepFrequencyValues.User < MinimumValue))
            {
                throw new ArgumentOutOfRangeException();
            }
            return stepFrequencyValues;
        }

        public void Write(double arg)
        {
            // Invariant culture fixes the dot as the decimal separator, so 1500.5 goes out as
            // "1500.5" even where the local culture uses a comma.
            string[] receivedData = _SendReceive(Mnemonic, new string[] { arg.ToString(CultureInfo.InvariantCulture) });
            if (receivedData.Length > 0)
            {
                if (receivedData[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", receivedData));
                }
                // The echo is compared as a parsed double, so "500.0" matches 500, but any
                // rounding by the drive, such as 1500.25 coming back as 1500.3, raises
                // DataMissmatchException.
                if (Convert.ToDouble(receivedData[0], CultureInfo.InvariantCulture) != arg)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
