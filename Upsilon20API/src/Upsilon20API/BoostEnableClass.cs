/*
 * Reads and writes the BOOST mode setting over the text protocol as a number. A read returns the
 * first reply field as an int, and a write sends the value converted to a number.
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
    public class BoostEnableClass : BaseParameterClass
    {
        /// <summary>
        /// <para>BOOST - Boost Mode (software disable), read/write<para />
        /// ON, OFF
        /// SET BOOST=ON
        /// </summary>
        public BoostEnableClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "BOOST"; } }

        public bool EmulatedValueDefault { get { return false; } }


        public int CoilDataAddress { get { return 12; } }

        public int RegisterCount { get { return 1; } }

        public override object ReadModbusProtocol()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The mnemonic alone is sent as a query. An "ERR" in the first field becomes
        /// InvalidDataException.
        /// </summary>
        public override object ReadTextProtocol()
        {
            string[] txtResponse = _SendReceive.Invoke(Mnemonic);

            if (txtResponse[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", txtResponse));

            // The first field must be integer text such as "1"; other text makes Convert.ToInt32
            // throw FormatException.
            var response = Convert.ToInt32(txtResponse[0]);
            return response;
        }

        public override void WriteModbusProtocol(object value)
        {
            throw new NotImplementedException();
        }

        public override void WriteTextProtocol(object value)
        {
            string[] retVal = _SendReceive.Invoke(Mnemonic, Convert.ToDouble(value).ToString());

            // An empty reply is treated as success; only a first field containing "ERR" raises.
            if (retVal.Length > 0 && retVal[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", retVal));
        }
    }
}
