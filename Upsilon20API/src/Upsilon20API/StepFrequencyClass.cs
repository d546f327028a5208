/*
 * Reads and writes the frequency parameter sent under the VMAX command, allowed from 1 to 15000
 * with 500 as the emulated default. A read returns a pair: the User value from the first text
 * field or holding registers 25-26, and the Real value from the second field or input registers
 * 20-21. A write sends one value, as text or as a 32-bit float to the holding registers.
 */
using System;
using System.Globalization;
using System.IO;

using static Upsilon20API.UPSILON20;

namespace Upsilon20API
{
    public class StepFrequencyClass : BaseParameterClass
    {
        public StepFrequencyClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "VMAX"; } }
        public double EmulatedValueDefault { get { return 500; } }

        protected double MaximumValue { get {return 15000; } }
        protected double MinimumValue { get { return 1; } }
        /// <summary>
        /// Both reads overwrite this same field, so its parts always come from the latest read.
        /// </summary>
        private DualValues stepFrequencyValues;

        public int HoldingDataAddress { get { return 25; } }
        public int InputDataAddress { get { return 20; } }
        public int RegisterCount { get { return 2; } }

        public override object ReadTextProtocol()
        {
            string[] rx;
            rx = _SendReceive(Mnemonic);
            if (rx[0].Contains("ERR")) throw new InvalidDataException(string.Join(",", rx));
            // Both fields use invariant-culture parsing, so a decimal point is expected whatever
            // the local settings. The reply must supply a second field for Real.
            this.stepFrequencyValues.User = double.Parse(rx[0], CultureInfo.InvariantCulture);
            this.stepFrequencyValues.Real = double.Parse(rx[1], CultureInfo.InvariantCulture);
            // The lower bound is 1, not 0, so a User reply of 0 throws. Real is not range-checked.
            if (this.stepFrequencyValues.User > MaximumValue || this.stepFrequencyValues.User < MinimumValue) throw new ArgumentOutOfRangeException();
            return stepFrequencyValues;
        }

        public override object ReadModbusProtocol()
        {
            try
            {
                // User comes from the writable holding block via FC03 and Real from the input
                // block via FC04. Each block is two registers that EasyModbus turns into one
                // float.
                stepFrequencyValues.User = EasyModbus.ModbusClient.ConvertRegistersToFloat(this._ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount));
                stepFrequencyValues.Real = EasyModbus.ModbusClient.ConvertRegistersToFloat(this._ReadModbusCallback(InputDataAddress, ModbusTables.FC04, RegisterCount));
                if (this.stepFrequencyValues.User > MaximumValue || this.stepFrequencyValues.User < MinimumValue) throw new ArgumentOutOfRangeException();
                return stepFrequencyValues;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void WriteTextProtocol(object value)
        {
            // The unboxing cast accepts only a boxed double. Nothing is range-checked here, so the
            // device's ERR reply is the only rejection.
            double valueDouble = (double)value;
            string[] rx = _SendReceive(Mnemonic, valueDouble.ToString(CultureInfo.InvariantCulture));
            if (rx.Length != 0 && rx[0].Contains("ERR")) throw new InvalidDataException(string.Join(",", rx));
        }

        public override void WriteModbusProtocol(object value)
        {
            // The invariant culture matters only when the value is a string: "1500.5" converts to
            // 1500.5 with any locale.
            float float32value = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            this._WriteModbusCallback(HoldingDataAddress, ModbusTables.FC16, EasyModbus.ModbusClient.ConvertFloatToRegisters(float32value));
        }
    }
}
