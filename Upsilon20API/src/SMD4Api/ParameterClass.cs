using System;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;

using SMD3API;//DataMissmatchException, the desynchronisation the core handles

namespace Valberio.Equipment.SMD4Api
{
    public delegate string[] SendReceiveCallback(string mnemonic, params string[] arguments);

    /// <summary>
    /// One device parameter: a mnemonic that is queried without arguments and set with one,
    /// the device answering the value it holds; values are converted to and from their text form.
    /// </summary>
    /// <typeparam name="T">type of the parameter</typeparam>
    public class ParameterClass<T>
    {
        private readonly SendReceiveCallback _SendReceive;
        private readonly Func<string, T> _parse;
        private readonly Func<T, string> _format;

        public string Mnemonic { get; }
        protected double MaximumValue { get; }
        protected double MinimumValue { get; }

        public ParameterClass(SendReceiveCallback sendReceive, string mnemonic, Func<string, T> parse, Func<T, string> format,
            double minimumValue = double.MinValue, double maximumValue = double.MaxValue)
        {
            _SendReceive = sendReceive;
            Mnemonic = mnemonic;
            _parse = parse;
            _format = format;
            MinimumValue = minimumValue;
            MaximumValue = maximumValue;
        }

        /// <summary>
        /// Retrieves the value the device holds.
        /// </summary>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public T Read()
        {
            string[] reply = CheckReply(_SendReceive(Mnemonic));
            if (reply.Length == 0)
                throw new System.IO.InvalidDataException(Mnemonic + ": no value");
            return _parse(reply[0]);
        }

        /// <summary>
        /// Sets the value; the device answers the value it now holds, which must be the one sent.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        /// <exception cref="SMD3API.DataMissmatchException"></exception>
        public void Write(T value)
        {
            string text = _format(value);
            if (MinimumValue != double.MinValue || MaximumValue != double.MaxValue)
            {
                double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (number > MaximumValue || number < MinimumValue)
                    throw new ArgumentOutOfRangeException(Mnemonic, value, $"{MinimumValue}..{MaximumValue}");
            }

            string[] reply = CheckReply(_SendReceive(Mnemonic, text));
            if (reply.Length == 0 || _format(_parse(reply[0])) != text)
                throw new DataMissmatchException();
        }

        /// <summary>
        /// Throws for an ERR reply: ERR -1 not possible now, ERR -2 invalid value, any other ERR.
        /// </summary>
        internal static string[] CheckReply(string[] reply)
        {
            if (reply.Length > 0 && reply[0].StartsWith("ERR"))
            {
                if (reply[0].StartsWith("ERR -2"))
                    throw new System.IO.InvalidDataException(string.Join(",", reply));
                if (reply[0].StartsWith("ERR -1"))
                    throw new InvalidOperationException(string.Join(",", reply));
                throw new Exception(string.Join(",", reply));
            }
            return reply;
        }
    }

    /// <summary>
    /// Builds the parameter classes for the value types the device uses.
    /// </summary>
    internal static class Parameter
    {
        public static ParameterClass<double> Double(SendReceiveCallback s, string mnemonic, double min = double.MinValue, double max = double.MaxValue)
            => new ParameterClass<double>(s, mnemonic, x => double.Parse(x, CultureInfo.InvariantCulture), x => x.ToString("R", CultureInfo.InvariantCulture), min, max);

        public static ParameterClass<bool> Bool(SendReceiveCallback s, string mnemonic)
            => new ParameterClass<bool>(s, mnemonic, x => x.Trim() != "0", x => x ? "1" : "0");

        public static ParameterClass<T> Enum<T>(SendReceiveCallback s, string mnemonic) where T : struct
            => new ParameterClass<T>(s, mnemonic, x => (T)System.Enum.ToObject(typeof(T), int.Parse(x, CultureInfo.InvariantCulture)),
                x => System.Enum.IsDefined(typeof(T), x) ? Convert.ToInt32(x, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)
                    : throw new ArgumentOutOfRangeException(mnemonic, x, null));

        public static ParameterClass<T> Integer<T>(SendReceiveCallback s, string mnemonic, double min = double.MinValue, double max = double.MaxValue) where T : IConvertible
            => new ParameterClass<T>(s, mnemonic, x => (T)Convert.ChangeType(long.Parse(x, CultureInfo.InvariantCulture), typeof(T), CultureInfo.InvariantCulture),
                x => x.ToString(CultureInfo.InvariantCulture), min, max);

        public static ParameterClass<string> Text(SendReceiveCallback s, string mnemonic)
            => new ParameterClass<string>(s, mnemonic, x => x, x => x.IndexOfAny(new[] { ',', '\r', '\n' }) < 0 ? x : throw new ArgumentException("no commas or line ends", mnemonic));

        public static ParameterClass<IPAddress> Address(SendReceiveCallback s, string mnemonic)
            => new ParameterClass<IPAddress>(s, mnemonic, IPAddress.Parse, x => x.ToString());

        public static ParameterClass<PhysicalAddress> Mac(SendReceiveCallback s, string mnemonic)
            => new ParameterClass<PhysicalAddress>(s, mnemonic, x => PhysicalAddress.Parse(x.Replace(':', '-').ToUpperInvariant()), x => x.ToString());
    }

    /// <summary>
    /// A command: a mnemonic with optional arguments that the device acknowledges with an empty reply or ERR.
    /// </summary>
    public class CommandClass
    {
        private readonly SendReceiveCallback _SendReceive;

        public string Mnemonic { get; }

        public CommandClass(SendReceiveCallback sendReceive, string mnemonic)
        {
            _SendReceive = sendReceive;
            Mnemonic = mnemonic;
        }

        /// <exception cref="System.IO.InvalidDataException"></exception>
        /// <exception cref="System.InvalidOperationException"></exception>
        public string[] Execute(params string[] arguments)
        {
            return ParameterClass<string>.CheckReply(_SendReceive(Mnemonic, arguments));
        }
    }
}
