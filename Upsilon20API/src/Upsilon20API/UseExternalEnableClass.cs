/*
 * Gets and sets an on/off flag, 0 or 1 on the EXTEN text command and Modbus coil 9, and returns it
 * as a bool. It defaults to false when emulated.
 */
using System;
using System.IO;

using SMD3API;

namespace Upsilon20API
{
    public class UseExternalEnableClass : BaseParameterClass
    {
        public UseExternalEnableClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = readModbusCallback;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "EXTEN"; } }
        public bool EmulatedValueDefault { get { return false; } }
        public int CoilDataAddress { get { return 9; } }
        public int RegisterCount { get { return 1; } }

        public override object ReadTextProtocol()
        {
            bool result;
            string[] rx;
            rx = _SendReceive(Mnemonic);
            if (rx[0].Contains("ERR")) throw new InvalidDataException(string.Join(",", rx));
            // A reply of "0" gives false and any other integer gives true; a non-integer reply
            // throws FormatException.
            result = Convert.ToBoolean(Convert.ToInt32(rx[0]));
            return result;
        }

        public override object ReadModbusProtocol()
        {
            try
            {
                // FC01 reads one coil, and any nonzero first element becomes true.
                return Convert.ToBoolean(this._ReadModbusCallback(CoilDataAddress, ModbusTables.FC01, RegisterCount)[0]);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void WriteTextProtocol(object value)
        {
            string[] rx;
            rx = _SendReceive(Mnemonic, Convert.ToDouble(value).ToString());
            if (rx.Length != 0 && rx[0].Contains("ERR")) throw new InvalidDataException(string.Join(",", rx));
        }

        public override void WriteModbusProtocol(object value)
        {
            // FC05 writes coil 9 with 1 for true or 0 for false.
            this._WriteModbusCallback(CoilDataAddress, ModbusTables.FC05, new int[] { Convert.ToInt32(value) });
        }
    }
}
