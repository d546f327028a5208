/*
 * Reads and writes the INTERP interpolation mode as an Interp value through the supplied text
 * callback, with Normal as the emulated default. Both directions carry the enum's integer. Read
 * accepts text in parentheses after the number, and Write sorts error replies by code before it
 * compares the echo.
 */
using System;
using System.Globalization;
using System.IO;

namespace SMD3API
{
    public class StepInterpolationClass //INTERP
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
        private readonly SendReceiveCallback _SendReceive;

        public StepInterpolationClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic //INTERP
        {
            get
            {
                return "INTERP";
            }
        }

        public Interp EmulatedValueDefault
        {
            get
            {
                return Interp.Normal;
            }
        }

        public Interp Read()
        {
            string[] receivedData = _SendReceive(Mnemonic, new string[] { });
            if (receivedData[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", receivedData));
            }
            // Only the part before the first '(' is parsed, so "0(...)" gives 0; if no digits come
            // before the parenthesis, Convert.ToInt32 gets an empty string and throws
            // FormatException.
            int index = receivedData[0].IndexOf('(');
            int value;
            if (index != -1)
            {
                value = Convert.ToInt32(receivedData[0].Substring(0, index), CultureInfo.InvariantCulture);
            }
            else
            {
                value = Convert.ToInt32(receivedData[0], CultureInfo.InvariantCulture);
            }
            return (Interp)value;
        }

        public void Write(Interp value)
        {
            string intValue = Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString();
            string[] receivedData = _SendReceive(Mnemonic, new string[] { intValue });
            // An empty reply skips every check, so the write counts as done when nothing comes
            // back.
            if (receivedData.Length > 0)
            {
                // If the bare ERR test came first, the -2 and -1 codes would lose their own
                // exception types.
                if (receivedData[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(String.Join(",", receivedData));
                }
                if (receivedData[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(String.Join(",", receivedData));
                }
                if (receivedData[0].Contains("ERR"))
                {
                    throw new Exception(String.Join(",", receivedData));
                }
                // The echo is compared as an integer, so "1" and "01" both match member 1.
                if (Convert.ToInt32(receivedData[0], CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
