/*
 * Reads and writes the link flag as a bool, using either the "LINK" text command or coil 24 over
 * Modbus. A text read parses the first reply line as an integer and converts it to bool, and a
 * Modbus read converts the first coil value. Writes send the value as an integer, and any text
 * reply containing "ERR" throws InvalidDataException.
 */
using System;
using System.IO;

namespace Upsilon20API
{
    public class LinkClass : BaseParameterClass
    {
        public LinkClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback,
            WriteModbusCallback writeModbusCallback)
        {
            base._SendReceive = sendReceive;
            base._ReadModbusCallback = readModbusCallback;
            base._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic => "LINK";
        public bool EmulatedValueDefault => false;
        public int CoilDataAddress => 24;
        public int RegisterCount => 1;

        public override object ReadModbusProtocol()
        {
            try
            {
                // FC01 reads a single coil at address 24.
                return Convert.ToBoolean(base._ReadModbusCallback(CoilDataAddress, ModbusTables.FC01, RegisterCount)[0]);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override object ReadTextProtocol()
        {
            bool _value;
            var response = base._SendReceive(Mnemonic);

            if (response[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", response));
            }

            // "0" gives false and any other integer gives true. Non-numeric text throws
            // FormatException.
            _value = Convert.ToBoolean(Convert.ToInt32(response[0]));


            return _value;
        }

        public override void WriteTextProtocol(object value)
        {
            // Convert.ToInt32 turns true into "1" and false into "0".
            string[] retVal = _SendReceive(Mnemonic, Convert.ToInt32(value).ToString());

            // The length test comes first, so an empty reply counts as success instead of throwing
            // on retVal[0].
            if (retVal.Length > 0 && retVal[0].Contains("ERR"))
                throw new InvalidDataException(String.Join(",", retVal));
        }

        public override void WriteModbusProtocol(object value)
        {
            // The value goes as a one-element array to a single-coil FC05 write, with true sent as
            // 1.
            _WriteModbusCallback(CoilDataAddress, ModbusTables.FC05, new[] { Convert.ToInt32(value) });
        }
    }
}
