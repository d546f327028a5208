/*
 * Reads and writes the BAKET bake temperature as an int: over text, or as a 32-bit int in two
 * holding registers at address 15 over Modbus. Reads and text writes reject values outside 0 to
 * 392 with ArgumentOutOfRangeException.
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
    /// BAKET - Bake Temperature<para />
    /// Range:0 to 200 Celsius degrees or 32 to 392 Fahrenheit degrees<para />
    /// Factory Default: 200 C for with High temperature Bake<para />
    /// Factory Default: 50 C for Lower temperature Bake
    /// </summary>
    public class BakeTemperatureClass : BaseParameterClass
    {

        public BakeTemperatureClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "BAKET"; } }

        public int EmulatedValueDefault { get { return 200; } }


        /// <summary>
        /// 392 is the top of the Fahrenheit range in the summary and 0 the bottom of the Celsius
        /// one. The check therefore accepts either unit but cannot tell them apart; for example,
        /// 300 passes whichever unit it is in.
        /// </summary>
        protected int MaximumValue { get { return 392; } }
        protected int MinimumValue { get { return 0; } }


        public int HoldingDataAddress { get { return 15; } }
        public int RegisterCount { get { return 2; } }

        public override object ReadTextProtocol()
        {

            string[] txtResponse = _SendReceive.Invoke(Mnemonic);

            if (txtResponse[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", txtResponse));

            // Convert.ToInt32 on a string accepts only integer text: "200" parses, while "200.0"
            // throws FormatException.
            var bakeTempVal = Convert.ToInt32(txtResponse[0], System.Globalization.CultureInfo.InvariantCulture);

            if (bakeTempVal > MaximumValue || bakeTempVal < MinimumValue)
                throw new ArgumentOutOfRangeException(String.Join(",", txtResponse));

            return bakeTempVal;
        }

        public override object ReadModbusProtocol()
        {
            try
            {
                // ConvertRegistersToInt joins the two registers into one signed 32-bit int.
                int bakeTempVal = ModbusClient.ConvertRegistersToInt(_ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount));

                if (bakeTempVal > MaximumValue || bakeTempVal < MinimumValue)
                    throw new ArgumentOutOfRangeException();


                return bakeTempVal;
            }
            catch (System.Exception)
            {
                throw;
            }

        }
        public override void WriteTextProtocol(object value)
        {
            // The unboxing cast needs a boxed int; a boxed double such as 200.0 throws
            // InvalidCastException.
            int bakeTime = (int)value;

            if (bakeTime > MaximumValue || bakeTime < MinimumValue)
                throw new ArgumentOutOfRangeException();

            string[] retVal = _SendReceive.Invoke(Mnemonic, bakeTime.ToString(System.Globalization.CultureInfo.InvariantCulture));

            if (retVal.Length > 0 && retVal[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", retVal));
        }

        public override void WriteModbusProtocol(object value)
        {
            // Requires a boxed int. It is encoded into two registers and written to address 15
            // with FC16.
            _WriteModbusCallback(HoldingDataAddress, ModbusTables.FC16, ModbusClient.ConvertIntToRegisters((int)value));
        }
    }
}
