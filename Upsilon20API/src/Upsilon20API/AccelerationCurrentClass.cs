/*
 * Reads and writes the IA acceleration current in amps: as a double over the text protocol, or as
 * a float in two holding registers at address 5 over Modbus. Reads and text writes enforce the 0
 * to 1.044 range, throwing ArgumentOutOfRangeException outside it.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Management.Instrumentation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EasyModbus;
using static EasyModbus.ModbusClient;
namespace Upsilon20API
{
    /// <summary>
    /// <para>IA - Actual Acceleration Current Range: 0 to 1.044 Amps<para />
    /// Resolution: 16 steps<para />
    /// Factory Default: 1 Amp
    /// </summary>
    public class AccelerationCurrentClass : BaseParameterClass
    {

        public AccelerationCurrentClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "IA"; } }

        public double EmulatedValueDefault { get { return 1; } }
        public double EmulatedValue { get; set; }

        protected double MaximumValue { get { return 1.044; } }
        protected double MinimumValue { get { return 0; } }

        public int HoldingDataAddress { get { return 5; } }
        public int RegisterCount { get { return 2; } }

        public override object ReadTextProtocol()
        {

            // Only the first reply field is used. An "ERR" anywhere in it becomes an
            // InvalidDataException carrying all fields joined by commas.
            string[] txtResponse = _SendReceive.Invoke(Mnemonic);

            if (txtResponse[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", txtResponse));

            var currentVal = Convert.ToDouble(txtResponse[0], System.Globalization.CultureInfo.InvariantCulture);

            if (currentVal > MaximumValue || currentVal < MinimumValue)
                throw new ArgumentOutOfRangeException(String.Join(",", txtResponse));

            return currentVal;
        }

        public override object ReadModbusProtocol()
        {
            // The float decoded from the two registers is widened to double here.
            double currentVal_A = ModbusClient.ConvertRegistersToFloat(_ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount));

            // Rounding to three decimals strips the widening noise before the limit check. A
            // stored 1.044 widens to about 1.0440000295, which would exceed MaximumValue without
            // the rounding.
            currentVal_A = Math.Round(currentVal_A, 3);

            if (currentVal_A > MaximumValue || currentVal_A < MinimumValue)
                throw new ArgumentOutOfRangeException();


            return currentVal_A;
        }

        public override void WriteTextProtocol(object value)
        {
            // Requires a boxed double. The range is checked before sending, so an out-of-range
            // value such as 1.5 never reaches the device.
            double acceleration_Current = (double)value;

            if (acceleration_Current > MaximumValue || acceleration_Current < MinimumValue)
                throw new ArgumentOutOfRangeException();

            string[] retVal = _SendReceive.Invoke(Mnemonic, acceleration_Current.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // The length test means an empty reply counts as success.
            if (retVal.Length > 0 && retVal[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", retVal));
        }

        public override void WriteModbusProtocol(object value)
        {
            // Convert.ToSingle accepts any numeric. For example, 0.5 is encoded into two registers
            // and written to address 5 with FC16.
            float accelerationCurrent_A = Convert.ToSingle(value);
            _WriteModbusCallback(HoldingDataAddress, ModbusTables.FC16, ModbusClient.ConvertFloatToRegisters(accelerationCurrent_A));
        }
    }
}
