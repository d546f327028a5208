/*
 * Gets and sets a two-state step edge setting as an SMD3API.Edge value, either with the EDGE text
 * command or through a single Modbus coil. Text reads accept a bare number or a number followed by
 * parenthesised text. Text writes turn different error replies into different exception types.
 */
using System;
using System.IO;

using SMD3API;

namespace Upsilon20API
{
    public class StepEdgeClass : BaseParameterClass
    {
        public StepEdgeClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "EDGE"; } }
        public SMD3API.Edge EmulatedValueDefault { get { return SMD3API.Edge.Rising; } }
        public int CoilDataAddress { get { return 18; } }
        public int RegisterCount { get { return 1; } }

        public override object ReadModbusProtocol()
        {
            try
            {
                // FC01 reads one coil at address 18, and its first element is turned into an int
                // and cast directly to Edge.
                return (Edge)Convert.ToInt32(this._ReadModbusCallback(CoilDataAddress, ModbusTables.FC01, RegisterCount)[0]);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override object ReadTextProtocol()
        {
            string[] rx;
            rx = _SendReceive(Mnemonic);
            if (rx[0].Contains("ERR")) throw new InvalidDataException(string.Join(",", rx));

            int response;
            // Only the characters before '(' are parsed, so a reply of "1(text)" gives 1. A reply
            // with no '(' is parsed whole.
            int openParenthesesIndex = rx[0].IndexOf('(');
            if (openParenthesesIndex != -1)
            {
                response = Convert.ToInt32(rx[0].Substring(0, openParenthesesIndex));
            }
            else
            {
                response = Convert.ToInt32(rx[0]);
            }
            return (Edge)response;
        }

        public override void WriteModbusProtocol(object value)
        {
            // FC05 writes the single coil; an Edge argument converts to its underlying integer
            // first.
            this._WriteModbusCallback(CoilDataAddress, ModbusTables.FC05, new int[] { Convert.ToInt32(value) });
        }

        public override void WriteTextProtocol(object value)
        {
            string[] rx;
            rx = _SendReceive(Mnemonic, Convert.ToInt32(value).ToString());
            if (rx.Length != 0)
            {
                // The checks run from most to least specific. The plain ERR test matches every
                // error reply, so moving it up would hide the -2 and -1 cases.
                if (rx[0].Contains("ERR -2")) throw new InvalidDataException(string.Join(",", rx));
                if (rx[0].Contains("ERR -1")) throw new InvalidOperationException(string.Join(",", rx));
                if (rx[0].Contains("ERR")) throw new Exception(string.Join(",", rx));
            }
        }
    }
}
