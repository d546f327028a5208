/*
 * Reads the device serial number by sending SER with no arguments through the caller's delegate.
 * It returns the first reply element as text.
 */
using System;
using System.IO;

namespace SMD3API
{
    public class SerialNumberClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        public SerialNumberClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }
        protected string Mnemonic => "SER";

        public string EmulatedValueDefault => "00000-000";

        // R
        public string Read()
        {
            var response = _SendReceive(Mnemonic, new string[0]);
            // Any reply containing ERR throws InvalidDataException, with all reply elements joined
            // by commas; an empty reply throws IndexOutOfRangeException.
            if (response[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", response));
            }
            else
            {
                // Everything from the first '(' onward is dropped, so "12345-678(x)" yields
                // "12345-678"; the result is not trimmed or checked for format.
                int index = response[0].IndexOf('(');
                string value;
                if (index != -1)
                {                    
                    value = response[0].Substring(0, index);
                }
                else
                {
                    value = response[0];
                }
                return value;
            }
        }
    }
}
