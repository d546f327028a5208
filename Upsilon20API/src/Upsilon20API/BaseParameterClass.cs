/*
 * Defines the base for parameters that can be read and written over either the text protocol or
 * Modbus. A subclass supplies the four protocol-specific methods, and the caller fills the three
 * public callback fields those methods use. Read or Write then picks the method by the Protocol
 * value.
 */
using SMD3API;

namespace Upsilon20API
{
    public abstract class BaseParameterClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, params string[] arguments);
        public delegate int[] ReadModbusCallback(int DataAddress, ModbusTables table, int RegisterCount);
        public delegate string[] WriteModbusCallback(int DataAddress, ModbusTables table, int[] data);
        public SendReceiveCallback _SendReceive;
        public ReadModbusCallback _ReadModbusCallback;
        public WriteModbusCallback _WriteModbusCallback;

        public abstract object ReadTextProtocol();
        public abstract object ReadModbusProtocol();
        public abstract void WriteTextProtocol(object value);
        public abstract void WriteModbusProtocol(object value);

        public virtual object Read(Protocol protocol)
        {
            switch (protocol)
            {
                case Protocol.Text:
                    return ReadTextProtocol();
                case Protocol.MODBUS:
                    return ReadModbusProtocol();
                // Any Protocol value other than Text or MODBUS reads as null, and Write ignores
                // it, so callers get no exception for an unmatched protocol.
                default:
                    return null;
            }
        }

        public virtual void Write(Protocol protocol, object value)
        {
            switch (protocol)
            {
                case Protocol.Text:
                    WriteTextProtocol(value);
                    break;
                case Protocol.MODBUS:
                    WriteModbusProtocol(value);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads text held one character per register, up to the first zero register.
        /// </summary>
        protected string ReadModbusText(int dataAddress, int registerCount)
        {
            string text = string.Empty;
            foreach (var register in _ReadModbusCallback(dataAddress, ModbusTables.FC03, registerCount))
            {
                if (register == 0)
                {
                    break;
                }
                text += (char)register;
            }
            return text;
        }

        /// <summary>
        /// Writes text one character per register (one fc06 write each), zeros after its end.
        /// </summary>
        protected void WriteModbusText(int dataAddress, int registerCount, string text)
        {
            for (int i = 0; i < registerCount; i++)
            {
                _WriteModbusCallback(dataAddress + i, ModbusTables.FC06, new int[] { i < text.Length ? text[i] : 0 });
            }
        }
    }
}
