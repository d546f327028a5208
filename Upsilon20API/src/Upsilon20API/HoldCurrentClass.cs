/*
 * Reads and writes the hold current as a double limited to 0.0 to 1.044. It uses either the "IH"
 * text command or a 32-bit float held in two holding registers starting at address 7. Both read
 * paths and the text write reject out-of-range values with ArgumentOutOfRangeException, while the
 * Modbus write sends the value without a range check. Text is parsed and formatted with the
 * invariant culture, so the decimal separator is always a dot.
 */
using EasyModbus;
using System;
using System.Globalization;
using System.IO;

namespace Upsilon20API
{
    public class HoldCurrentClass : BaseParameterClass
    {
        public HoldCurrentClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback,
            WriteModbusCallback writeModbusCallback)
        {
            base._SendReceive = sendReceive;
            base._ReadModbusCallback = readModbusCallback;
            base._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get => "IH"; }
        public double EmulatedValueDefault { get => 1.044; }
        /// <summary>
        /// Upper bound shared by every range check, equal to the emulated default, so the default
        /// sits exactly at the limit.
        /// </summary>
        protected double MaximumValue { get => 1.044; }
        protected double MinimumValue { get => 0.0; }

        public int HoldingDataAddress => 7;
        public int RegisterCount => 2;

        public override object ReadTextProtocol()
        {
            double currentHold;
            var response = base._SendReceive(Mnemonic);

            if (response[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", response));
            }

            // With the invariant culture, "0.5" parses as 0.5 even on a machine whose culture uses
            // a comma separator.
            currentHold = Convert.ToDouble(response[0], CultureInfo.InvariantCulture);

            // The check runs after parsing, so a reply of "1.1" parses successfully and is then
            // rejected, with the raw reply as the exception's parameter name.
            if (currentHold > MaximumValue || currentHold < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", response));
            }

            return currentHold;
        }

        public override object ReadModbusProtocol()
        {
            try
            {
                // The two registers are combined into one single-precision float, which is then
                // widened to double.
                double ihold = ModbusClient.ConvertRegistersToFloat(base._ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount));
                ihold = Math.Round(ihold, 3); //holding current resolution is only to 0.001A

                // Rounding first matters here. The float 1.044 widens to about 1.0440000296, which
                // would fail the MaximumValue test, but rounded to 1.044 it passes.
                if (ihold > MaximumValue || ihold < MinimumValue)
                {
                    throw new ArgumentOutOfRangeException();
                }

                return ihold;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void WriteTextProtocol(object value)
        {
            // An unboxing cast, so value must be a boxed double. A boxed float or int throws
            // InvalidCastException.
            double holdCurrent = (double)value;

            if (holdCurrent > MaximumValue || holdCurrent < MinimumValue)
                throw new ArgumentOutOfRangeException();

            // Only the bare "ERR" check is made, so every device error becomes
            // InvalidDataException.
            var replies = base._SendReceive(Mnemonic, holdCurrent.ToString(CultureInfo.InvariantCulture));

            if (replies.Length != 0)
            {
                if (replies[0].Contains("ERR"))
                {
                    throw new InvalidDataException(string.Join(",", replies));
                }
            }
        }

        public override void WriteModbusProtocol(object value)
        {
            // Convert.ToSingle narrows to float precision, and no range check is made on this
            // path.
            float data = Convert.ToSingle(value);

            base._WriteModbusCallback(HoldingDataAddress, ModbusTables.FC16, ModbusClient.ConvertFloatToRegisters(data));
        }
    }
}
