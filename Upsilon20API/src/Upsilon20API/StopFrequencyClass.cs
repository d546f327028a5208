/*
 * Reads and writes the VSTOP frequency parameter, allowed from 1 to 15000 with a default of 10 in
 * emulation. Reads produce a pair of values: User from the first text field or holding registers
 * 23-24, and Real from the second field or input registers 18-19. Out-of-range User values make
 * the read throw. Writes send one value and check its range only on the device side, through an
 * ERR reply.
 */
using System;
using System.Globalization;
using System.IO;

using static Upsilon20API.UPSILON20;

namespace Upsilon20API
{
    public class StopFrequencyClass : BaseParameterClass
    {
        public StopFrequencyClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "VSTOP"; } }
        public double EmulatedValueDefault { get { return 10; } }
        protected double MaximumValue { get { return (double)15000; } }
        protected double MinimumValue { get { return (double)1; } }
        /// <summary>
        /// Reused by both reads; each call replaces both parts before the field is returned.
        /// </summary>
        private DualValues stopFrequencyValues;

        public int HoldingDataAddress { get { return 23; } }
        public int InputDataAddress { get { return 18; } }
        public int RegisterCount { get { return 2; } }

        public override object ReadTextProtocol()
        {
            string[] rx;
            rx = _SendReceive(Mnemonic);
            if (rx[0].Contains("ERR")) throw new InvalidDataException(string.Join(",", rx));
            // Invariant-culture parsing keeps a reply such as "12.5" independent of the host
            // locale. The reply must have two fields.
            this.stopFrequencyValues.User = double.Parse(rx[0], CultureInfo.InvariantCulture);
            this.stopFrequencyValues.Real = double.Parse(rx[1], CultureInfo.InvariantCulture);
            // Only User is checked against 1..15000; a User reply of 0 throws
            // ArgumentOutOfRangeException.
            if (this.stopFrequencyValues.User > MaximumValue || this.stopFrequencyValues.User < MinimumValue) throw new ArgumentOutOfRangeException();
            return stopFrequencyValues;
        }

        public override object ReadModbusProtocol()
        {
            try
            {
                // The holding block (FC03) holds the value that writes set, and the input block
                // (FC04) is read-only. Each pair of registers decodes to a float.
                stopFrequencyValues.User = EasyModbus.ModbusClient.ConvertRegistersToFloat(this._ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount));
                stopFrequencyValues.Real = EasyModbus.ModbusClient.ConvertRegistersToFloat(this._ReadModbusCallback(InputDataAddress, ModbusTables.FC04, RegisterCount));
                if (this.stopFrequencyValues.User > MaximumValue || this.stopFrequencyValues.User < MinimumValue) throw new ArgumentOutOfRangeException();
                return stopFrequencyValues;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void WriteTextProtocol(object value)
        {
            // Only a boxed double gets through this cast; a boxed float or int throws
            // InvalidCastException.
            double valueDouble = (double)value;
            string []rx = _SendReceive(Mnemonic, valueDouble.ToString(CultureInfo.InvariantCulture));
            if (rx.Length != 0 && rx[0].Contains("ERR")) throw new InvalidDataException(string.Join(",", rx));
        }

        public override void WriteModbusProtocol(object value)
        {
            // The value is narrowed to a 32-bit float before FC16 writes the two holding registers
            // at 23.
            float float32value = Convert.ToSingle(value);
            this._WriteModbusCallback(HoldingDataAddress, ModbusTables.FC16, EasyModbus.ModbusClient.ConvertFloatToRegisters(float32value));
        }
    }
}
