/*
 * Handles the LP+ polarity the same way as the LP- handling. A callback passed to the constructor
 * carries each command. Read turns the first reply element into a Polarity, and Write sends the
 * enum's integer and requires the device to echo it back. Error text in a reply becomes an
 * exception, and an empty reply to Write counts as success.
 */
using System;

namespace SMD3API
{
    public class LimitPositivePolarityClass
    {
        protected string Mnemonic { get => "LP+"; }
        public Polarity EmulatedValueDefault { get => Polarity.Active_High; }

        private readonly SendReceiveCallback _SendReceive;

        public LimitPositivePolarityClass(

            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }

        /// <summary>
        /// Gets the polarity of limit+ (end of travel) switch.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public Polarity Read()
        {
            string[] reply = _SendReceive(Mnemonic, new string[0]);

            if (reply[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", reply));
            }

            int polarity;
            // A suffix starting at '(' is dropped before parsing: "0(text)" gives iend 1 and
            // parses "0". Without a '(', the whole element must be an integer or Convert.ToInt32
            // throws FormatException.
            int iend = reply[0].IndexOf('(');
            if (iend != -1)
            {
                polarity = Convert.ToInt32(reply[0].Substring(0, iend), System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                polarity = Convert.ToInt32(reply[0], System.Globalization.CultureInfo.InvariantCulture);
            }

            return (Polarity)polarity;
        }

        /// <summary>
        /// Sets the polarity of limit+ (end of travel) switch.
        /// </summary>
        /// <param name="value"></param>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public void Write(Polarity value)
        {
            string[] reply = _SendReceive(Mnemonic, new[] { Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture).ToString() });

            //if the count is zero then we are in dummy mode and do not need it ot be true.
            if (reply.Length != 0)
            {
                if (reply[0].Contains("ERR -2"))
                { 
                    throw new System.IO.InvalidDataException(string.Join(",", reply));
                } 
                if (reply[0].Contains("ERR -1"))
                { 
                    throw new System.InvalidOperationException(string.Join(",", reply));
                } 
                if (reply[0].Contains("ERR"))
                { 
                    throw new System.Exception(string.Join(",", reply));
                } 
                // Integers are compared rather than strings, so a reply of "01" still matches a
                // value of 1. No '(' suffix is stripped here, so trailing text makes the parse
                // throw.
                if (Convert.ToInt32(reply[0], System.Globalization.CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        /// <summary>
        /// Each class nests its own delegate type, so one delegate instance can't be passed across
        /// classes, though the same method group can.
        /// </summary>
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
