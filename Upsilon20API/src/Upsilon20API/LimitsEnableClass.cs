/*
 * Reads and writes the overall limits enable flag as a bool, using either the "L" text command or
 * coil 12 over Modbus. A text read parses the first reply line as an integer, so 0 gives false and
 * any other number gives true. A Modbus read converts the first coil value. Writes send 1 or 0,
 * and any text reply containing "ERR" throws InvalidDataException.
 */
using System;
using System.IO;

namespace Upsilon20API
{
    public class LimitsEnableClass : BaseParameterClass
    {
        public LimitsEnableClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback,
            WriteModbusCallback writeModbusCallback)
        {
            base._SendReceive = sendReceive;
            base._ReadModbusCallback = readModbusCallback;
            base._WriteModbusCallback = writeModbusCallback;
        }

        //per documentation, limit switch is non-volatile, so able to write at EPROM or RAM
        protected string Mnemonic => "L";
        public bool EmulatedValueDefault => false;
        public int CoilDataAddress => 12;

        public int RegisterCount => 1;

        public override object ReadModbusProtocol()
        {
            try
            {
                // FC01 reads one coil at address 12, and element 0 is converted to bool.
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

            // An empty reply array makes response[0] throw IndexOutOfRangeException.
            if (response[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", response));
            }

            // "1" gives true and "0" gives false. A non-integer reply throws FormatException.
            _value = Convert.ToBoolean(Convert.ToInt32(response[0]));

            return _value;
        }

        public override void WriteModbusProtocol(object value)
        {
            int[] data = new int[1];

            // true becomes 1 and false becomes 0 for the FC05 coil write.
            data[0] = Convert.ToInt32(value);
            base._WriteModbusCallback(CoilDataAddress, ModbusTables.FC05, data);
        }

        public override void WriteTextProtocol(object value)
        {
            var replies = base._SendReceive(Mnemonic, Convert.ToDouble(value).ToString());

            if (replies.Length != 0)
            {
                if (replies[0].Contains("ERR"))
                {
                    throw new InvalidDataException(string.Join(",", replies));
                }
            }
        }
    }
}
