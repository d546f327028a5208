using System;

namespace SMD3API
{
    public class JoystickAutoSelectClass
    {
        protected string Mnemonic { get => "AUTOJS"; }

        public bool EmulatedValueDefault { get => false; }

        private readonly SendReceiveCallback _SendReceive;

        public JoystickAutoSelectClass(
            
            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }

        /// <summary>
        /// Return whether the controller remotely senses the presence of the Model JS joystick.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public bool Read()
        {
            string[] reply = _SendReceive(Mnemonic, new string[0]);

            if (reply[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", reply));
            }

            bool joystickAutoSelect = Convert.ToBoolean(Convert.ToInt32(reply[0]));

            return joystickAutoSelect;
        }


        /// <summary>
        /// Enables or disables the SMD-3 controller to remotely sense the presence of the Model JS joystick.
        /// </summary>
        /// <param name="value"></param>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public void Write(bool value)
        {
            string[] reply = _SendReceive(Mnemonic, new[] { Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture).ToString() });

            //if the count is zero then we are in dummy mode and do not need it ot be true.
            if (reply.Length != 0)
            {
                if (reply[0].Contains("ERR"))
                { 
                    throw new System.IO.InvalidDataException(string.Join(",", reply));
                } 
                if (Convert.ToDouble(reply[0], System.Globalization.CultureInfo.InvariantCulture) != Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture))
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
