/*
 * Reads and writes the DHCP on/off setting. Over text the value is an int; over Modbus it is a
 * single coil at address 25, read with FC01 and written with FC05.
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
    /// <para>DHCP - Dynamic Host Configuration Protocol Enable/Disable, read/write<para />
    /// Range: ON/OFF
    /// </summary>
    public class DHCPClass : BaseParameterClass
    {

        public DHCPClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "DHCP"; } }
        public bool EmulatedValueDefault { get { return false; } }
        public int CoilDataAddress { get { return 25; } }
        public int RegisterCount { get { return 1; } }

        public override object ReadTextProtocol()
        {
            string[] txtResponse = _SendReceive.Invoke(Mnemonic);

            if (txtResponse[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", txtResponse));

            // The first field must be integer text such as "1"; other text throws FormatException.
            var response = Convert.ToInt32(txtResponse[0]);
            return response;
        }

        public override object ReadModbusProtocol()
        {
            try
            {
                // Only the first element of the returned array is used: nonzero becomes true and
                // zero becomes false.
                return Convert.ToBoolean(_ReadModbusCallback(CoilDataAddress, ModbusTables.FC01, RegisterCount)[0]);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void WriteTextProtocol(object value)
        {
            string[] retVal = _SendReceive.Invoke(Mnemonic, Convert.ToDouble(value).ToString());

            if (retVal.Length > 0 && retVal[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", retVal));
        }

        public override void WriteModbusProtocol(object value)
        {
            // The value is wrapped in a one-element array. Convert.ToInt32 turns true into 1 and
            // false into 0.
            int[] coils = { Convert.ToInt32(value) };
            _WriteModbusCallback(CoilDataAddress, ModbusTables.FC05, coils);
        }
    }
}
