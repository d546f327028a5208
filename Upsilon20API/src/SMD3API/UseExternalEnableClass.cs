/*
 * Reads and writes the EXTEN external-enable flag as a bool through the text callback, with false
 * as the emulated default. The flag travels as a number. Read turns the first reply field into an
 * integer and then into a bool, and Write sends the bool as a number and checks that the drive
 * echoes the same value.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SMD3API
{
    public class UseExternalEnableClass //EXTEN
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;
        public UseExternalEnableClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic //EXTEN
        {
            get
            {
                return "EXTEN";
            }
        }

        public bool EmulatedValueDefault
        {
            get
            {
                return false;
            }
        }

        public bool Read()
        {
            string[] receivedData = _SendReceive(Mnemonic, new string[] { });
            if (receivedData[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", receivedData));
            }
            // Any nonzero integer reads as true, so "2" gives true, while a fractional reply such
            // as "1.0" makes Convert.ToInt32 throw FormatException.
            return Convert.ToBoolean(Convert.ToInt32(receivedData[0], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public void Write(bool value)
        {
            // true becomes 1.0 and prints as "1", and false prints as "0"; the echo is compared as
            // a double, so a reply of "1.0" also matches true.
            string doubleValue = Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString();
            string[] receivedData = _SendReceive(Mnemonic, new string[] { doubleValue });
            if (receivedData.Length > 0)
            {
                if (receivedData[0].Contains("ERR"))
                {
                    throw new InvalidDataException(String.Join(",", receivedData));
                }
                if (Convert.ToDouble(receivedData[0], CultureInfo.InvariantCulture) != Convert.ToDouble(value, CultureInfo.InvariantCulture))
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
