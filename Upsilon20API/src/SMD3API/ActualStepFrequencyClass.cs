/*
 * Gives read-only access to the VACT value through SMD3's send/receive callback. The first
 * returned field is parsed as a double and must lie in a symmetric range around zero. Otherwise
 * ArgumentOutOfRangeException carries the raw reply.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SMD3API
{
    public class ActualStepFrequencyClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public ActualStepFrequencyClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic
        {
            get
            {
                return "VACT";
            }
        }

        public double EmulatedValueDefault
        {
            get
            {
                return 0;
            }
        }

        protected double MaximumValue
        {
            get
            {
                // This is 8,388,607 × 0.7152557373, just under 6,000,000. MinimumValue is the same
                // magnitude negated, so unlike ActualPositionClass the range is symmetric.
                return (Math.Pow(2, 23) - 1) * 0.7152557373;
            }
        }

        protected double MinimumValue
        {
            get
            {
                return -(Math.Pow(2, 23) - 1) * 0.7152557373;
            }
        }

        public double Read()
        {
			double response;
            String[] args = _SendReceive(Mnemonic, new string[0]);
            if (args[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", args));
            }
            response = Convert.ToDouble(args[0], CultureInfo.InvariantCulture);
            if (response > MaximumValue || response < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(String.Join(",", args));
            }
            return response;
        }
    }
}
