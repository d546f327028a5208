/*
 * Reads and sets the joystick mode by sending the JSMODE mnemonic through a caller-supplied
 * send/receive callback and mapping the integer reply to the Jsmode enum. Read sends no arguments
 * and drops any text from the first '(' before parsing. Write sends the enum's integer value and
 * checks that the first reply element echoes it. An empty reply to Write is accepted without
 * checks, while Read always indexes the first element and so needs at least one.
 */
using System;

namespace SMD3API
{
    public class JoystickModeClass
    {
        protected string Mnemonic { get => "JSMODE"; }

        public Jsmode EmulatedValueDefault { get => Jsmode.Continuous; }

        private readonly SendReceiveCallback _SendReceive;

        public JoystickModeClass(
            
            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }

        /// <summary>
        /// Read the state of the Model JS joystick mode.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public Jsmode Read()
        {
            string[] reply = _SendReceive(Mnemonic, new string [0]);

            if (reply[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", reply));
            }

            int JSMode; 
            // A reply like "2(text)" gives iend 1, so only "2" is parsed; a bare "2" takes the
            // else branch instead.
            int iend = reply[0].IndexOf('(');
            if (iend != -1)
            {
                JSMode = Convert.ToInt32(reply[0].Substring(0, iend)); 
            }
            else
            {
                JSMode = Convert.ToInt32(reply[0]);
            }

            // The cast does not check that the number is a defined Jsmode member.
            return (Jsmode)JSMode;
        }

        /// <summary>
        /// Sets the Model JS joystick mode.
        /// </summary>
        /// <param name="value"></param>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public void Write(Jsmode value)
        {
            string[] reply = _SendReceive(Mnemonic, new[] { Convert.ToInt32(value).ToString() });

            //if the count is zero then we are in dummy mode and do not need it ot be true.
            if (reply.Length != 0)
            {
                // The specific codes are tested before the general "ERR" test, because every reply
                // containing "ERR -2" or "ERR -1" also contains "ERR".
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
                if (Convert.ToInt32(reply[0], System.Globalization.CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
