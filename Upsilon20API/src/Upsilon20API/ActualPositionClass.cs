/*
 * Reads and writes the PACT actual position in steps, over the text protocol or over Modbus. Reads
 * and text writes both check the signed 24-bit range, -8388608 to 8388607. Over Modbus the value
 * is a 64-bit double held in four holding registers starting at address 27.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Management.Instrumentation;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EasyModbus;
using static EasyModbus.ModbusClient;
namespace Upsilon20API
{
    /// <summary>
    /// PACT - Actual Position Range: -8388608 to 8388607 steps
    /// It depends on the encoder resolution, the position is limited  to 4 turns => -8000 to +7999 steps.
    /// </summary>
    public class ActualPositionClass : BaseParameterClass
    {


        public ActualPositionClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "PACT"; } }

        public double EmulatedValueDefault { get { return 0; } }

        /// <summary>
        /// 2^23 − 1 = 8,388,607 and −2^23 = −8,388,608.
        /// </summary>
        protected double MaximumValue { get { return Math.Pow(2,23)-1; } }
        protected double MinimumValue { get { return -Math.Pow(2,23); } }

        public int HoldingDataAddress { get { return 27; } }
        public int RegisterCount { get { return 4; } }



        public override object ReadTextProtocol()
        {
            string[] txtResponse = _SendReceive.Invoke(Mnemonic);

            if (txtResponse[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", txtResponse));

            // Parsed as a double with the invariant culture, so "-1200" becomes -1200.0 on any
            // locale.
            var actualPositionValue = Convert.ToDouble(txtResponse[0], System.Globalization.CultureInfo.InvariantCulture);

            if (actualPositionValue > MaximumValue || actualPositionValue < MinimumValue)
                throw new ArgumentOutOfRangeException(String.Join(",", txtResponse));

            return actualPositionValue;


        }

        public override object ReadModbusProtocol()
        {

            try
            {
                // ConvertRegistersToDouble joins four 16-bit registers into one 64-bit double, so
                // RegisterCount must stay 4 for the decode to line up.
                double actualPositionValue = ModbusClient.ConvertRegistersToDouble(_ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount));

                if (actualPositionValue > MaximumValue || actualPositionValue < MinimumValue)
                    throw new ArgumentOutOfRangeException();

                return actualPositionValue;
            }
            catch (System.Exception)
            {
                throw;
            }

            
        }
        public override void WriteTextProtocol(object value)
        {
            // The unboxing cast needs a boxed double; a boxed int throws InvalidCastException.
            double actualPosition = (double)value;

            if (actualPosition > MaximumValue || actualPosition < MinimumValue)
                throw new ArgumentOutOfRangeException();

             
            // A value of 4000.0 is sent as "4000" with the mnemonic.
            string[] retVal = _SendReceive.Invoke(Mnemonic, actualPosition.ToString(System.Globalization.CultureInfo.InvariantCulture));

            if (retVal.Length > 0 && retVal[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", retVal));
        }

        public override void WriteModbusProtocol(object value)
        {
            // The value must be a boxed double. It is encoded into four registers and written to
            // address 27 with FC16.
            _WriteModbusCallback(HoldingDataAddress, ModbusTables.FC16, ModbusClient.ConvertDoubleToRegisters((double)value));
        }
    }
}
