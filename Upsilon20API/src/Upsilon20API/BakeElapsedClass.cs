/*
 * Returns the BAKEELAPSED value as a string. Over Modbus it is decoded from eight input registers
 * at address 27. Over text it is the first reply field with everything from the first '(' onward
 * removed.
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
    /// BAKEELAPSED - Bake Elapsed Time<para />
    /// Get the Elapsed time of Baking process.
    /// </summary>
    public class BakeElapsedClass : BaseParameterClass
    {

        public BakeElapsedClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "BAKEELAPSED"; } }

        public string EmulatedValueDefault { get { return "0"; } }
        

        public int InputDataAddress { get { return 27; } }
        

        public int RegisterCount { get { return 8; } }

        public override object ReadModbusProtocol()
        {

            // ConvertRegistersToString decodes two characters per register. It starts at offset 0
            // and yields a 10-character string, even though eight registers are read.
            return ModbusClient.ConvertRegistersToString(_ReadModbusCallback(InputDataAddress, ModbusTables.FC04, RegisterCount), 0, 10);

        }

        public override object ReadTextProtocol()
        {
            
            // An "ERR" in the first field is turned into InvalidDataException before any trimming.
            string[] txtResponse = _SendReceive.Invoke(Mnemonic);

            if (txtResponse[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", txtResponse));

            string bakeElapsedTime;
            // For example, "12(abc)" becomes "12". With no '(' the whole field is returned
            // unchanged, and a field that starts with '(' gives an empty string.
            var indexOf = txtResponse[0].IndexOf('(');
            if (indexOf != -1)
                bakeElapsedTime = txtResponse[0].Substring(0, indexOf);
            else
                bakeElapsedTime = txtResponse[0];

            return bakeElapsedTime;
        }

        public override void WriteModbusProtocol(object value)
        {
            throw new NotImplementedException();
        }

        public override void WriteTextProtocol(object value)
        {
            throw new NotImplementedException();
        }
    }
}
