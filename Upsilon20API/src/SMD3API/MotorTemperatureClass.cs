/*
 * Reads the motor temperature by sending TMOT with no arguments through the constructor's
 * callback. The first reply element is parsed as a double with the invariant culture, and values
 * outside -270 to 1260 are rejected. There is no Write.
 */
using System;

namespace SMD3API
{
    public class MotorTemperatureClass
    {
        protected string Mnemonic { get => "TMOT"; }

        public double EmulatedValueDefault { get => 70; }

        private readonly SendReceiveCallback _SendReceive;
        protected double MaximumValue { get => 1260; }
        protected double MinimumValue { get => -270; }

        public MotorTemperatureClass(

            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }

        /// <summary>
        /// Retrieves the internal temperature of the internal motor controller.
        /// </summary>
        /// <returns>measured in deg C</returns>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        public double Read()
        {
            string[] reply = _SendReceive(Mnemonic, new string[0]);

            if (reply[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", reply));
            }

            double mTemp = Convert.ToDouble(reply[0], System.Globalization.CultureInfo.InvariantCulture);

            // A reply of "1300" parses to 1300, exceeds 1260 and throws
            // ArgumentOutOfRangeException carrying the joined reply text. Both bounds themselves
            // are accepted.
            if (mTemp > MaximumValue || mTemp < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", reply));
            }

            return mTemp;
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
