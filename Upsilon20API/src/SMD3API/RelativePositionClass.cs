using System;

namespace SMD3API
{
    public class RelativePositionClass
    {
        protected string Mnemonic { get => "PREL"; }

        public double EmulatedValueDefault { get => 0; }

        private readonly SendReceiveCallback _SendReceive;
        protected double MaximumValue { get => Math.Pow(2, 23) - 1; }
        protected double MinimumValue { get => -Math.Pow(2, 23); }

        public RelativePositionClass(
            
            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }

        /// <summary>
        /// Gets the relative position for the last move.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        public double Read()
        {
            string[] reply = _SendReceive(Mnemonic, new string[0]);

            if (reply[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", reply));
            }

            double relPos = Convert.ToDouble(reply[0], System.Globalization.CultureInfo.InvariantCulture);

            if (relPos > MaximumValue || relPos < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", reply));
            }

            return relPos;
        }

        /// <summary>
        /// Sets the relative position for the last move.
        /// </summary>
        /// <param name="value"></param>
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
