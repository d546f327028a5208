/*
 * Reads and writes the IHD idle current hold delay, limited to 0 through 327. It goes over the
 * text protocol as a double, or over Modbus as a float in two holding registers at address 11.
 * Reads check the range after decoding, and text writes check it before sending.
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
    /// <para>IHD - Idle current Hold Delay<para />
    /// Range: 0 to 327 decimal<para />
    /// Factory Default: 10
    /// </summary>
    public class CurrentReductionDelayClass : BaseParameterClass
    {

        public CurrentReductionDelayClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "IHD"; } }

        public double EmulatedValueDefault { get { return 10.0; } }

        protected double MaximumValue { get { return 327; } }
        protected double MinimumValue { get { return 0; } }

        /// <summary>
        /// The float occupies two consecutive holding registers starting at 11, which is why
        /// RegisterCount is 2.
        /// </summary>
        public int HoldingDataAddress { get { return 11; } }
        public int RegisterCount { get { return 2; } }

        public void Write(SMD3API.ConectionType conection, SMD3API.Protocol protocol, double value)
        {
            switch (conection)
            {
                case SMD3API.ConectionType.COM:
                    {
                        if (protocol == SMD3API.Protocol.Text)
                        {
                        }
                        else if (protocol == SMD3API.Protocol.MODBUS)
                        {
                        }
                        break;
                    }


                case SMD3API.ConectionType.Ethernet:
                    {

                        if (protocol == SMD3API.Protocol.Text)
                        {
                        }
                        else if (protocol == SMD3API.Protocol.MODBUS)
                        {
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

        }

        public override object ReadTextProtocol()
        {

            // The mnemonic alone is sent as a query. Only the first reply field is used, and an
            // "ERR" in it becomes InvalidDataException.
            string[] txtResponse = _SendReceive.Invoke(Mnemonic);

            if (txtResponse[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", txtResponse));

            // Invariant culture keeps "10.5" parsing as 10.5 on any locale.
            var currentVal = Convert.ToDouble(txtResponse[0], System.Globalization.CultureInfo.InvariantCulture);

            if (currentVal > MaximumValue || currentVal < MinimumValue)
                throw new ArgumentOutOfRangeException(String.Join(",", txtResponse));

            return currentVal;
        }

        public override object ReadModbusProtocol()
        {
            try
            {
                // The float decoded from the registers is widened to double.
                double currentVal_A = ModbusClient.ConvertRegistersToFloat(_ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount));

                // Rounding to three decimals removes widening noise: 10.1 stored as a float widens
                // to about 10.1000004 and is returned as 10.1.
                currentVal_A = Math.Round(currentVal_A, 3);

                if (currentVal_A > MaximumValue || currentVal_A < MinimumValue)
                    throw new ArgumentOutOfRangeException();

                return currentVal_A;
            }
            catch (System.Exception)
            {
                throw;
            }

        }
        public override void WriteTextProtocol(object value)
        {

            // The unboxing cast needs a boxed double; a boxed int such as 10 throws
            // InvalidCastException.
            double currentVal = (double)value;

            if (currentVal > MaximumValue || currentVal < MinimumValue)
                throw new ArgumentOutOfRangeException();

            // For example, 12.5 is sent as "12.5" regardless of the machine's decimal separator.
            string[] retVal = _SendReceive.Invoke(Mnemonic, currentVal.ToString(System.Globalization.CultureInfo.InvariantCulture));

            if (retVal.Length > 0 && retVal[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", retVal));
        }

        public override void WriteModbusProtocol(object value)
        {
            // The invariant culture only matters when the value is a string: "10.5" converts to
            // 10.5f on any locale, while numeric values ignore the culture.
            float currentVal = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
            _WriteModbusCallback(HoldingDataAddress, ModbusTables.FC16, ModbusClient.ConvertFloatToRegisters(currentVal));
        }


    }
}
