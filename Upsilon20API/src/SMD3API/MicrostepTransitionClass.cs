/*
 * Reads and writes one numeric controller setting under the THIGH mnemonic, through a
 * send-and-receive delegate supplied by its owner. Read parses the first two reply lines into the
 * User and Real fields of a DualValues value. Write sends the number in invariant-culture form and
 * checks the echoed first line against it.
 */
using System;
using System.Globalization;
using static SMD3API.SMD3;

namespace SMD3API
{
    public class MicrostepTransitionClass
    {
        private SMD3.DualValues microstepTransitionValues;
        protected string Mnemonic { get => "THIGH"; }

        public double EmulatedValueDefault { get => 100; }
        protected double MaximumValue { get => 46875; }
        protected double MinimumValue { get => 1; }

        private readonly SendReceiveCallback _SendReceive;

        public MicrostepTransitionClass(

            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }
        /// <summary>
        /// Sends the raw string and ignores the reply, with no range or echo check.
        /// </summary>
        public void SetValue(string arg)
        {
            string[] sendMessage = new[] { arg };

            _SendReceive(Mnemonic, sendMessage);
        }

        /// <summary>
        /// Gets the microstep transition speed value.
        /// </summary>
        /// <returns></returns>
        public DualValues Read()
        {
            string[] reply = _SendReceive(Mnemonic, new string[0]);
            // Both values are parsed with the invariant culture, so the reply must use a dot as
            // the decimal separator; a reply with fewer than two lines makes the array index
            // throw.
            microstepTransitionValues.User = double.Parse(reply[0], CultureInfo.InvariantCulture);
            microstepTransitionValues.Real = double.Parse(reply[1], CultureInfo.InvariantCulture);

            return microstepTransitionValues;
        }

        /// <summary>
        /// Sets the microstep transition speed value.
        /// </summary>
        /// <param name="arg"></param>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public void Write(double arg)
        {
            // Invariant formatting keeps the dot: 1.5 is sent as "1.5" even on a machine whose
            // culture writes "1,5".
            string[] reply = _SendReceive(Mnemonic, new[] { arg.ToString(CultureInfo.InvariantCulture) });

            //if the count is zero then we are in dummy mode and do not need it ot be true.
            if (reply.Length != 0)
            {
                if (reply[0].Contains("ERR"))
                { 
                    throw new System.IO.InvalidDataException(string.Join(",", reply));
                } 
                // The echo must equal arg exactly as a double; any difference, such as "1.50001"
                // for 1.5, raises DataMissmatchException.
                if (Convert.ToDouble(reply[0], CultureInfo.InvariantCulture) != arg)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
