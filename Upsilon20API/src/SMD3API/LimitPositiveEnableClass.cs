using System;

namespace SMD3API
{
    public class LimitPositiveEnableClass
    {
        protected string Mnemonic { get => "L+"; }
        protected bool EmulatedValueDefault { get => false; }

        private readonly SendReceiveCallback _SendReceive;

        public LimitPositiveEnableClass(

            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }

        /// <summary>
        /// Enables or disables the limit+ (end of travel) switch.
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

            bool limitPositiveEnable = Convert.ToBoolean(Convert.ToInt32(reply[0]));
            return limitPositiveEnable;
        }

        /// <summary>
        /// Enables or disables the limit+ (end of travel) switch.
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
