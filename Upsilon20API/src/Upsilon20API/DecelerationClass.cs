/*
 * Reads and writes the DMAX deceleration in the same shape as acceleration. Reads return a
 * UPSILON20.DualValues pair of user and real values, and writes send only the user value. Each
 * read builds a new pair, so separate calls do not share an instance.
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
    public class DecelerationClass : BaseParameterClass
    {
        public DecelerationClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "DMAX"; } }

        public double EmulatedValueDefault { get { return 10; } }

        /// <summary>
        /// 65535 × 65.48361853 ≈ 4,291,469. Only the user value is checked against this limit and
        /// against zero.
        /// </summary>
        protected double MaximumValue { get { return (Math.Pow(2, 16)-1) * 65.48361853; } }
        protected double MinimumValue { get { return 0; } }

        public int HoldingDataAddress { get { return 19; } }
        public int InputDataAddress { get { return 14; } }
        public int RegisterCount { get { return 2; } }



        public override object ReadTextProtocol()
        {
            UPSILON20.DualValues decelerationValues = new UPSILON20.DualValues();

            // Index 0 is read as the user value and index 1 as the real value, so the reply needs
            // at least two fields.
            string[] txtResponse = _SendReceive.Invoke(Mnemonic);

            if (txtResponse[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", txtResponse));

            // Invariant culture keeps "10.25" parsing as 10.25 whatever the locale.
            decelerationValues.User = double.Parse(txtResponse[0], System.Globalization.CultureInfo.InvariantCulture);
            decelerationValues.Real = double.Parse(txtResponse[1], System.Globalization.CultureInfo.InvariantCulture);


            if (decelerationValues.User > MaximumValue || decelerationValues.User < MinimumValue)
                throw new ArgumentOutOfRangeException();

            return decelerationValues;

        }

        public override object ReadModbusProtocol()
        {
            UPSILON20.DualValues decelerationValues = new UPSILON20.DualValues();
            try
            {
                // The user value comes from holding address 19 (FC03) and the real value from
                // input address 14 (FC04), each a float in two registers.
                decelerationValues.User = ModbusClient.ConvertRegistersToFloat(_ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount));
                decelerationValues.Real = ModbusClient.ConvertRegistersToFloat(_ReadModbusCallback(InputDataAddress, ModbusTables.FC04, RegisterCount));


                if (decelerationValues.User > MaximumValue || decelerationValues.User < MinimumValue)
                    throw new ArgumentOutOfRangeException();


                return decelerationValues;
            }
            catch (System.Exception)
            {
                throw;
            }

        }
        public override void WriteTextProtocol(object value)
        {
            // The unboxing cast needs a boxed double; a boxed int throws InvalidCastException
            // before sending.
            double decelVal = (double)value;
            string[] retVal = _SendReceive.Invoke(Mnemonic, decelVal.ToString(System.Globalization.CultureInfo.InvariantCulture));

            if (retVal.Length > 0 && retVal[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", retVal));
        }

        public override void WriteModbusProtocol(object value)
        {
            // Convert.ToSingle accepts any numeric. The float is written as two registers to
            // holding address 19 with FC16.
            float decelVal = Convert.ToSingle(value);
            _WriteModbusCallback(HoldingDataAddress, ModbusTables.FC16, ModbusClient.ConvertFloatToRegisters(decelVal));
        }
    }
}
