/*
 * Reads the VACT actual step frequency, either from the first text reply field or from a float in
 * two input registers at address 24 read with FC04. Values outside ±(2^23 − 1) × 0.7152557373 are
 * rejected with ArgumentOutOfRangeException.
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
    public class ActualStepFrequencyClass : BaseParameterClass
    {
        public ActualStepFrequencyClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "VACT"; } }

        public double EmulatedValueDefault { get { return 0; } }

        /// <summary>
        /// (2^23 − 1) × 0.7152557373 ≈ 5,999,999.28, so the accepted band is about ±6,000,000 and
        /// symmetric about zero.
        /// </summary>
        protected double MaximumValue { get { return ((Math.Pow(2, 23) - 1) * 0.7152557373); } }
        protected double MinimumValue { get { return -((Math.Pow(2, 23) - 1) * 0.7152557373); } }

        public int InputDataAddress { get { return 24; } }

        public int RegisterCount { get { return 2; } }

        public override object ReadTextProtocol()
        {
            // The mnemonic alone is sent as a query. A first field containing "ERR" becomes
            // InvalidDataException with all fields joined by commas.
            string[] txtResponse = _SendReceive.Invoke(Mnemonic);

            if (txtResponse[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", txtResponse));

            // Invariant culture keeps "1234.5" parsing as 1234.5 on any locale.
            var actualStepFrequency = Convert.ToDouble(txtResponse[0], System.Globalization.CultureInfo.InvariantCulture);

            if (actualStepFrequency > MaximumValue || actualStepFrequency < MinimumValue)
                throw new ArgumentOutOfRangeException(String.Join(",", txtResponse));

            return actualStepFrequency;
        }

        /// <summary>
        /// This method is used to realize a Modbus command to indicate the actual speed.
        /// </summary>
        public override object ReadModbusProtocol()
        {

            try {

                // The value comes from input registers (FC04) rather than holding registers. The
                // decoded float is widened to double before the range check.
                double actualStepFrequency = ModbusClient.ConvertRegistersToFloat(_ReadModbusCallback(InputDataAddress, ModbusTables.FC04, RegisterCount));

                if (actualStepFrequency > MaximumValue || actualStepFrequency < MinimumValue)
                    throw new ArgumentOutOfRangeException();

                return actualStepFrequency;
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        public override void WriteTextProtocol(object value)
        {
            throw new NotImplementedException();
        }

        public override void WriteModbusProtocol(object value)
        {
            throw new NotImplementedException();
        }
    }
}
