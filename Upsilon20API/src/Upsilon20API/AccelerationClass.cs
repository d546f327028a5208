/*
 * Reads and writes the AMAX acceleration parameter through three callbacks supplied by the owner:
 * one for the text protocol and one each for Modbus reads and writes. A text read sends the
 * mnemonic alone and parses a user value and a real value from the first two reply fields. A
 * Modbus read takes the user value from holding registers and the real value from input registers.
 * Both reads range-check only the user value and return the pair. Writes send only the user value.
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
    public class AccelerationClass : BaseParameterClass
    {
        /// <summary>
        /// Both Read methods fill this field and return it, so it holds the latest pair read, even
        /// one whose user value then failed the range check.
        /// </summary>
        private UPSILON20.DualValues accelerationValues;
        public AccelerationClass(SendReceiveCallback sendReceive, ReadModbusCallback sendReceiveModbus, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = sendReceiveModbus;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "AMAX"; } }
        public double EmulatedValueDefault { get { return 100; } }

        /// <summary>
        /// 65535 × 65.48361853 ≈ 4,291,469. A user value above this, or below zero, makes either
        /// read throw ArgumentOutOfRangeException.
        /// </summary>
        protected double MaximumValue { get { return (Math.Pow(2, 16)-1) * 65.48361853; } }
        protected double MinimumValue { get { return 0; } }


        public int InputDataAddress { get { return 12; } }
        public int HoldingDataAddress { get { return 17; } }

        public int RegisterCount { get { return 2; } }

        public override object ReadTextProtocol()
        {
            
            // Index 0 is taken as the user value and index 1 as the real value. A reply with only
            // one field therefore fails with IndexOutOfRangeException at the second parse.
            string[] responseValues = _SendReceive.Invoke(Mnemonic);

            if (responseValues[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", responseValues));

            // Invariant culture fixes the decimal separator, so "100.5" parses as 100.5 whatever
            // the machine's locale.
            accelerationValues.User = double.Parse(responseValues[0], System.Globalization.CultureInfo.InvariantCulture);
            accelerationValues.Real = double.Parse(responseValues[1], System.Globalization.CultureInfo.InvariantCulture);

            if (accelerationValues.User > MaximumValue || accelerationValues.User < MinimumValue)
                throw new ArgumentOutOfRangeException();

            return accelerationValues;
        }

        public override object ReadModbusProtocol()
        {
            try
            {
                // Each value spans two 16-bit registers that ConvertRegistersToFloat joins into
                // one 32-bit float. The user value comes from holding address 17 (FC03) and the
                // real value from input address 12 (FC04).
                float acceleratetion_U_Value = ModbusClient.ConvertRegistersToFloat(_ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount));
                float acceleratetion_R_Value = ModbusClient.ConvertRegistersToFloat(_ReadModbusCallback(InputDataAddress, ModbusTables.FC04, RegisterCount));

                accelerationValues.User = acceleratetion_U_Value;
                accelerationValues.Real = acceleratetion_R_Value;

                if (accelerationValues.User > MaximumValue || accelerationValues.User < MinimumValue)
                    throw new ArgumentOutOfRangeException();

                return accelerationValues;
            }
            catch (System.Exception)
            {
                throw;
            }

        }
        public override void WriteTextProtocol(object value)
        {
            // The unboxing cast needs a boxed double; a boxed int or float throws
            // InvalidCastException before anything is sent.
            double acceleration = (double)value;
            string[] retVal = _SendReceive.Invoke(Mnemonic, acceleration.ToString(System.Globalization.CultureInfo.InvariantCulture));

            if (retVal.Length > 0 && retVal[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", retVal));
        }

        public override void WriteModbusProtocol(object value)
        {
            // Convert.ToSingle accepts any convertible numeric. The float is split into two
            // registers and written to holding address 17 with FC16.
            float acceleration = Convert.ToSingle(value);
            _WriteModbusCallback(HoldingDataAddress, ModbusTables.FC16, ModbusClient.ConvertFloatToRegisters(acceleration));
        }
    }
}
