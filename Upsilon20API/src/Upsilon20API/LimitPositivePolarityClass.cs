/*
 * Reads and writes the positive limit switch polarity as the SMD3API.Polarity enum, using either
 * the "LP+" text command or coil 16 over Modbus. A text read strips any parenthesised label from
 * the first reply line and casts the leading integer. A Modbus read turns the coil value into 0 or
 * 1 and casts that to the enum. Writes send the integer value of the polarity, and text error
 * replies become exceptions chosen by error code.
 */
using System;
using System.IO;

namespace Upsilon20API
{
    public class LimitPositivePolarityClass : BaseParameterClass
    {
        public LimitPositivePolarityClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback,
            WriteModbusCallback writeModbusCallback)
        {
            base._SendReceive = sendReceive;
            base._ReadModbusCallback = readModbusCallback;
            base._WriteModbusCallback = writeModbusCallback;
        }

        //per documentation, limit configuration is non-volatile, so able to write at EPROM or RAM
        protected string Mnemonic => "LP+";
        public SMD3API.Polarity EmulatedValueDefault => SMD3API.Polarity.Active_High;
        public int CoilDataAddress => 16;

        public int RegisterCount => 1;

        public override object ReadModbusProtocol()
        {
            try
            {
                // The coil value becomes 0 or 1 through Convert.ToInt32, and is then cast to
                // Polarity without checking that it names a member.
                return (SMD3API.Polarity)Convert.ToInt32(base._ReadModbusCallback(CoilDataAddress, ModbusTables.FC01, RegisterCount)[0]);
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the stack trace.
                throw;
            }
        }

        public override object ReadTextProtocol()
        {
            var response = base._SendReceive(Mnemonic);

            // Only the first reply line is checked. An empty reply array throws
            // IndexOutOfRangeException.
            if (response[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", response));
            }

            int _value;
            //Query retunrs the meaning of the value in parenthesis, so need to strip that off
            int index = response[0].IndexOf('(');
            // "0(label)" has its parenthesis at index 1, so Substring(0, 1) gives "0". A reply
            // with no parenthesis is parsed whole.
            if (index != -1)
            {
                _value = Convert.ToInt32(response[0].Substring(0, index));
            }
            else
            {
                _value = Convert.ToInt32(response[0]);
            }

            return (SMD3API.Polarity)_value;
        }

        public override void WriteModbusProtocol(object value)
        {
            int[] data = new int[1];

            // A Polarity member converts to its integer, which FC05 writes to coil 16.
            data[0] = Convert.ToInt32(value);
            base._WriteModbusCallback(CoilDataAddress, ModbusTables.FC05, data);
        }

        public override void WriteTextProtocol(object value)
        {
            // Sends the polarity as its integer string.
            var replies = base._SendReceive(Mnemonic, Convert.ToInt32(value).ToString());

            // No reply lines means success. The specific codes come before the bare "ERR" check so
            // that each keeps its own exception type.
            if (replies.Length != 0)
            {
                if (replies[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(string.Join(",", replies));
                }

                if (replies[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(string.Join(",", replies));
                }

                if (replies[0].Contains("ERR"))
                {
                    throw new Exception(string.Join(",", replies));
                }
            }
        }
    }
}
