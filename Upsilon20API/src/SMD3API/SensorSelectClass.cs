/*
 * Reads and writes the sensor selection through a send/receive delegate that the caller supplies.
 * A read sends TSEL with no arguments; a write sends TSEL with the selection's integer value. The
 * first element of the reply holds either an ERR marker or the number.
 */
using System;
using System.Globalization;
using System.IO;

namespace SMD3API
{
    public class SensorSelectClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        public SensorSelectClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }
        protected string Mnemonic => "TSEL";

        public Tsel EmulatedValueDefault => Tsel.Thermocouple;

        // R
        public Tsel Read()
        {
            // Assumes the reply has at least one element; an empty array makes response[0] throw
            // IndexOutOfRangeException.
            var response = _SendReceive(Mnemonic, new string[0]);
            if (response[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", response));
            }
            else
            {
                // A reply such as "2(...)" is cut at the parenthesis so only "2" is parsed;
                // without one, the whole element must be an integer or Convert throws
                // FormatException.
                int index = response[0].IndexOf('(');
                int value;
                if (index != -1)
                {
                    value = Convert.ToInt32(response[0].Substring(0, index), CultureInfo.InvariantCulture);
                }
                else
                {
                    value = Convert.ToInt32(response[0], CultureInfo.InvariantCulture);
                }
                // The cast checks nothing, so an integer with no matching member is still
                // returned.
                return (Tsel) value;
            }
        }

        // W
        public void Write(Tsel value)
        {
            var response = _SendReceive(Mnemonic, new[] { Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString() });
            // An empty reply is accepted as success, with no echo check.
            if (response.Length > 0)
            {
                // The specific codes are tested before the generic check because "ERR" also
                // matches them.
                if (response[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", response));
                }
                else if (response[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", response));
                }
                else if (response[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", response));
                }
                else if (Convert.ToInt32(response[0], CultureInfo.InvariantCulture) != (int) value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
