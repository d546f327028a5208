/*
 * Reads and writes a single time value from 0 to 2796, as text with the TZW command or as a 32-bit
 * float in holding registers 35-36. Unlike the frequency parameters, it returns one double, not a
 * User/Real pair. The range is enforced in both directions, so an out-of-range value fails on read
 * and never reaches the device on write.
 */
using System;
using System.Globalization;
using System.IO;

namespace Upsilon20API
{
    public class ZeroWaitTimeClass : BaseParameterClass
    {
        public ZeroWaitTimeClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "TZW"; } }
        public double EmulatedValueDefault { get { return 100; } }
        protected double MaximumValue { get { return 2796; } }
        protected double MinimumValue { get { return 0; } }

        public int HoldingDataAddress { get { return 35; } }
        public int RegisterCount { get { return 2; } }

        public override object ReadTextProtocol()
        {
            double result;
            string []rx;
            rx = _SendReceive(Mnemonic);
            // An empty reply also throws here, so rx[0] is only read once it exists.
            if (rx.Length == 0 || rx[0].Contains("ERR")) throw new InvalidDataException(string.Join(",", rx));
            result = Convert.ToDouble(rx[0], CultureInfo.InvariantCulture);
            // The non-short-circuit | gives the same result as || here, because both sides are
            // plain comparisons.
            if (result > this.MaximumValue | result < this.MinimumValue) throw new ArgumentOutOfRangeException(string.Join(",", rx));
            return result;
        }

        public override object ReadModbusProtocol()
        {
            try
            {
                // Only the holding block is read, since this parameter has no read-back input
                // register.
                double response = EasyModbus.ModbusClient.ConvertRegistersToFloat(this._ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount));
                // A float such as 100.1 widens to about 100.0999984741211 as a double, and
                // rounding to three places returns 100.1.
                response = Math.Round(response, 3);
                if (response > this.MaximumValue | response < this.MinimumValue) throw new ArgumentOutOfRangeException();
                return response;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void WriteTextProtocol(object value)
        {
            string[] rx;
            double valueDouble = (double)value;
            // Writing 3000 throws before any command is sent, so the device is never asked.
            if (valueDouble >this.MaximumValue || valueDouble < this.MinimumValue) throw new ArgumentOutOfRangeException();
            rx = _SendReceive(Mnemonic, (valueDouble).ToString(CultureInfo.InvariantCulture));
            if (rx.Length != 0 && rx[0].Contains("ERR")) throw new InvalidDataException(string.Join(",", rx));
        }

        public override void WriteModbusProtocol(object value)
        {
            double valueDouble = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (valueDouble > this.MaximumValue || valueDouble < this.MinimumValue) throw new ArgumentOutOfRangeException();
            // The range check runs on the double before narrowing to float, so 2796 passes and is
            // written to registers 35-36 with FC16.
            float float32value = (float)valueDouble;
            this._WriteModbusCallback(HoldingDataAddress, ModbusTables.FC16, EasyModbus.ModbusClient.ConvertFloatToRegisters(float32value));
        }
    }
}
