/*
 * Reads and writes the BAUD serial rate over the text protocol. A read parses the number before
 * any '(' and returns it cast to BaudRate. A write sends the value as an integer string and maps
 * error replies to different exception types.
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
    /// BAUD - Serial Baud Rate, read/write<para />
    /// Range:9600, 19200, 38400, 57600, or 115200 decimal (default)
    /// </summary>
    public class BaudClass : BaseParameterClass
    {

        public BaudClass(SendReceiveCallback sendReceive, ReadModbusCallback sendReceiveModbus, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = sendReceiveModbus;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "BAUD"; } }

        public double EmulatedValueDefault { get { return 115200; } }

        public int HoldingDataAddress { get { return 48; } }

        public int RegisterCount { get { return 2; } }

        public override object ReadModbusProtocol()
        {
            throw new NotImplementedException();
        }

        

        public override object ReadTextProtocol()
        {
            string[] txtResponse = _SendReceive.Invoke(Mnemonic);

            if (txtResponse[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", txtResponse));

            int _baudRate;
            // Anything from the first '(' on is ignored, so "57600(x)" yields 57600 and a bare
            // "9600" is parsed whole.
            var indexOf = txtResponse[0].IndexOf('(');
            if (indexOf!=-1)
                _baudRate = Convert.ToInt32(txtResponse[0].Substring(0, indexOf));
            else
                _baudRate = Convert.ToInt32(txtResponse[0]);

            // An enum cast does not validate. A number with no matching BaudRate member is still
            // returned, carrying that numeric value.
            return (BaudRate)_baudRate;

        }

        public override void WriteModbusProtocol(object value)
        {
            throw new NotImplementedException();
        }

        public override void WriteTextProtocol(object value)
        {            
            // Convert.ToInt32 accepts an int, a BaudRate value or a whole double, so 19200.0 is
            // sent as "19200".
            string[] txtResponse = _SendReceive.Invoke(Mnemonic, Convert.ToInt32(value).ToString());

            if (txtResponse.Length > 0)
            {
                // The specific codes are tested before the generic "ERR" check because both also
                // contain "ERR". Reordering would send every error to the plain Exception branch.
                if (txtResponse[0].Contains("ERR -2"))
                    throw new InvalidDataException(String.Join(",", txtResponse));

                if (txtResponse[0].Contains("ERR -1"))
                    throw new InvalidOperationException(String.Join(",", txtResponse));

                if (txtResponse[0].Contains("ERR"))
                    throw new Exception(String.Join(",", txtResponse));
            }
        }
    }
}
