/*
 * Reads and writes the joystick auto-select flag as a bool, using either the "AUTOJS" text command
 * or coil 10 over Modbus. A text read parses the first reply line as an integer and turns it into
 * a bool. A Modbus read converts the first coil value. Writes send 1 or 0, and any text reply
 * containing "ERR" throws InvalidDataException.
 */
using System;
using System.IO;

namespace Upsilon20API
{
    public class JoystickAutoSelectClass : BaseParameterClass
    {
        public JoystickAutoSelectClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            base._SendReceive = sendReceive;
            base._ReadModbusCallback = readModbusCallback;
            base._WriteModbusCallback = writeModbusCallback;
        }

        //per documentation, Auto Joystick Selection feature is non-volatile. So, we can set
        //both the EPROM and RAM with both protocols
        protected string Mnemonic => "AUTOJS";
        public bool EmulatedValueDefault => false;
        public int CoilDataAddress => 10;

        public int RegisterCount => 1;

        public override object ReadTextProtocol()
        {
            bool AutoSelectValue;
            // An empty reply array makes response[0] throw IndexOutOfRangeException.
            var response = base._SendReceive(Mnemonic);

            if (response[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", response));
            }

            // "0" gives false and any other integer, such as "2", gives true. Non-numeric text
            // throws FormatException.
            AutoSelectValue = Convert.ToBoolean(Convert.ToInt32(response[0]));

            return AutoSelectValue;
        }

        public override object ReadModbusProtocol()
        {
            try
            {
                // FC01 reads a single coil at address 10, and element 0 becomes the bool result.
                return Convert.ToBoolean(base._ReadModbusCallback(CoilDataAddress, ModbusTables.FC01, RegisterCount)[0]);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void WriteTextProtocol(object value)
        {
            var replies = base._SendReceive(Mnemonic, Convert.ToDouble(value).ToString());

            if (replies.Length != 0)
            {
                // Every device error, whatever its code, becomes InvalidDataException.
                if (replies[0].Contains("ERR"))
                {
                    throw new InvalidDataException(string.Join(",", replies));
                }
            }
        }

        public override void WriteModbusProtocol(object value)
        {
            int[] data = new int[1];

            // true becomes 1 and false becomes 0 for the FC05 coil write.
            data[0] = Convert.ToInt32(value);
            base._WriteModbusCallback(CoilDataAddress, ModbusTables.FC05, data);//fc05 since it's coil
        }
    }
}
