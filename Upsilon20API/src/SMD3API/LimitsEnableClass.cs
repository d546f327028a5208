using System;
using System.Globalization;

namespace SMD3API
{
    public class LimitsEnableClass
    {
        protected string Mnemonic { get => "L"; }
        public bool EmulatedValueDefault { get => false; }

        private readonly SendReceiveCallback _SendReceive;

        public LimitsEnableClass(

            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }

        /// <summary>
        /// At power up, enables or disables both limit switches.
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

            bool limitsEnabled = Convert.ToBoolean(Convert.ToInt32(reply[0],CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            return limitsEnabled;
        }

        /// <summary>
        /// Enables or disables both limit switches. Additional configuration can be set by
        /// <see cref="LimitNegativePolarity"/>,
        /// <see cref="LimitNegativeEnable"/>,
        /// <see cref="LimitPositivePolarity"/>, or 
        /// <see cref="LimitPositiveEnable"/> command.
        /// </summary>
        /// <param name="value"></param>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public void Write(bool value)
        {
            string[] reply = _SendReceive(Mnemonic, new[] { Convert.ToDouble(value,CultureInfo.InvariantCulture).ToString() });

            //if the count is zero then we are in dummy mode and do not need it ot be true.
            if (reply.Length != 0)
            {
                if (reply[0].Contains("ERR"))
                { 
                    throw new System.IO.InvalidDataException(string.Join(",", reply));
                } 
                if (Convert.ToDouble(reply[0], CultureInfo.InvariantCulture) != Convert.ToDouble(value, CultureInfo.InvariantCulture))
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
