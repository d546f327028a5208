using System;

namespace SMD3API
{
    public class RunCurrentClass
    {
        private readonly SendReceiveCallback _SendReceive;
        protected string Mnemonic { get => "IR"; }
        protected double MaximumValue { get => 1.044; }
        protected double MinimumValue { get => 0; }


        public double EmulatedValueDefault { get => 1; }

        public RunCurrentClass(

            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }

        /// <summary>
        /// Retrieves the run current. (value range is from 0 to 1.044)
        /// </summary>
        /// <returns>value in amps</returns>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public double Read()
        {
            string[] reply = _SendReceive(Mnemonic, new string[0]);

            if (reply[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", reply));
            }

            double runCurrent = Convert.ToDouble(reply[0], System.Globalization.CultureInfo.InvariantCulture);

            if (runCurrent > MaximumValue || runCurrent < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", reply));
            }


            return runCurrent;
        }

        /// <summary>
        /// Sets the run current. (Value range is from 0 to 1.044)
        /// Care must be taken that this can be read back as less than or greater than (rarely equal) precision is maintained.
        /// </summary>
        /// <param name="value">Current in amps</param>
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
