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

            _value = Convert.ToBoolean(Convert.ToInt32(response[0]));


            return _value;
        }
    }
}
