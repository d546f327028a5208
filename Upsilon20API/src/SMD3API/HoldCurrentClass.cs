using System;

namespace SMD3API
{
    public class HoldCurrentClass
    {
        protected string Mnemonic { get => "IH"; }

        //Value range from 0 to 1.044    
        public double EmulatedValueDefault { get => 1.044; }

        private readonly SendReceiveCallback _SendReceive;
        protected double MaximumValue { get => 1.044; }
        protected double MinimumValue { get => 0; }

        public HoldCurrentClass(

            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }

        /// <summary>
        /// Get the current hold value.
        /// </summary>
        /// <returns>value in amps</returns>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        public double Read()
        {
            string[] reply = _SendReceive(Mnemonic, new string[0]);

            if (reply[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", reply));
            }

            double holdCurrent = Convert.ToDouble(reply[0], System.Globalization.CultureInfo.InvariantCulture);

            if (holdCurrent > MaximumValue || holdCurrent < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", reply));
            }

            return holdCurrent;
        }

        /// <summary>
        /// Write the current hold value.
        /// Care must be taken that this can be read back as less than or greater than (rarely equal) precision is maintained
        /// </summary>
        /// <param name="value">Current in amps.</param>
        /// <returns></returns>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        public void Write(double value)
        {
            if (value > MaximumValue || value < MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }

            string[] reply = _SendReceive(Mnemonic, new[] { value.ToString(System.Globalization.CultureInfo.InvariantCulture) });

            //if the count is zero then we are in dummy mode and do not need it ot be true.
            if (reply.Length != 0)
            {
                if (reply[0].Contains("ERR"))
                { 
                    throw new System.IO.InvalidDataException(string.Join(",", reply));
                } 
                if (Convert.ToDouble(reply[0], System.Globalization.CultureInfo.InvariantCulture) != value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
