/*
 * Reads and writes the EDGE step-edge setting as an Edge value through the text callback, with
 * Rising as the emulated default. The value travels as its integer: Read takes the leading integer
 * of the first reply field, and Write sends the integer and expects it echoed back. Write maps
 * error codes to separate exception types.
 */
using System;
using System.Globalization;
using System.IO;

namespace SMD3API
{
    public class StepEdgeClass //EDGE
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
        private readonly SendReceiveCallback _SendReceive;

        public StepEdgeClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic //EDGE
        {
            get
            {
                return "EDGE";
            }
        }

        public Edge EmulatedValueDefault
        {
            get
            {
                return Edge.Rising;
            }
        }

        public Edge Read()
        {
            string[] receivedData = _SendReceive(Mnemonic, new string[] { });
            if (receivedData[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", receivedData));
            }
            // For a reply such as "1(text)", the digits before the parenthesis are parsed, which
            // gives 1; a bare "1" is parsed whole.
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
            return (Edge)value;
        }

        public void Write(Edge value)
        {
            // Converts the enum to its underlying integer, so the member goes out as a digit
            // string and not as its name.
            string intValue = Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString();
            string[] receivedData = _SendReceive(Mnemonic, new string[] { intValue });
            if (receivedData.Length > 0)
            {
                // The specific codes are tested before the bare ERR test because each of them also
                // contains ERR: "ERR -2" gives InvalidDataException, "ERR -1" gives
                // InvalidOperationException, and any other ERR gives a plain Exception.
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
                if (Convert.ToInt32(receivedData[0],CultureInfo.InvariantCulture)!=(int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
