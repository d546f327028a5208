using System;
using System.IO;

namespace Upsilon20API
{
    public class IPClass : BaseParameterClass
    {
        public IPClass(SendReceiveCallback sendReceive, ReadModbusCallback sendReceiveModbus, WriteModbusCallback writeModbusCallback)
        {
            base._SendReceive = sendReceive;
            base._ReadModbusCallback = sendReceiveModbus;
            base._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic => "IP";
        public string EmulatedValueDefault => "192.168.254.254"; //Default from documentation

        public int HoldingDataAddress => 50;

        public int RegisterCount => 15;

        public override object ReadModbusProtocol()
        {
            try
            {
                var registers = base._ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount);
                string address = "";
                foreach (var register in registers)
                {
                    if (register == 0)
                    {
                        break;
                    }
                    address += (char)register;
                }
                return address;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override object ReadTextProtocol()
        {
            var response = base._SendReceive(Mnemonic);

            if (response[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", response));
            }

            return response[0];
        }

        public override void WriteModbusProtocol(object value)
        {
            string text = Convert.ToString(value);
            for (int i = 0; i < RegisterCount; i++)
            {
                int[] data = new int[1];

                data[0] = i < text.Length ? text[i] : 0;
                base._WriteModbusCallback(HoldingDataAddress + i, ModbusTables.FC06, data); //Do as fc06 writes, one register per character
            }
        }

        public override void WriteTextProtocol(object value)
        {
            var replies = base._SendReceive(Mnemonic, value.ToString());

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
