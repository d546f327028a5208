/*
 * Reads and writes the joystick mode as the SMD3API.Jsmode enum, using either the "JSMODE" text
 * command or holding registers starting at address 1 over Modbus. A text read strips the
 * parenthesised label from the reply and casts the leading integer. A Modbus read joins two
 * registers into one 32-bit integer before the cast. Writes send the integer value of the mode,
 * and text error replies are mapped to exception types by code.
 */
using EasyModbus;
using System;
using System.IO;

namespace Upsilon20API
{
    public class JoystickModeClass : BaseParameterClass
    {
        public JoystickModeClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback,
            WriteModbusCallback writeModbusCallback)
        {
            base._SendReceive = sendReceive;
            base._ReadModbusCallback = readModbusCallback;
            base._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic => "JSMODE";
        public SMD3API.Jsmode EmulatedValueDefault => SMD3API.Jsmode.Continuous;
        public int HoldingDataAddress => 1;
        /// <summary>
        /// Two registers, because a Modbus read decodes a 32-bit integer from them.
        /// </summary>
        public int RegisterCount => 2;

        public override object ReadTextProtocol()
        {
            Int32 mode;
            var response = base._SendReceive(Mnemonic);

            if (response[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", response));
            }

            //Query retunrs the meaning of the value in parenthesis, so need to strip that off
            int index = response[0].IndexOf('(');
            // For a reply like "1(label)" the index is 1 and "1" is parsed. A reply with no
            // parenthesis is parsed whole.
            if (index != -1)
            {
                mode = Convert.ToInt32(response[0].Substring(0, index));
            }
            else
            {
                mode = Convert.ToInt32(response[0]);
            }

            // The cast does not check that the number names a Jsmode member.
            return (SMD3API.Jsmode)mode;
        }

        public override object ReadModbusProtocol()
        {
            try
            {
                // ConvertRegistersToInt joins the two registers from the FC03 read into one 32-bit
                // integer.
                return (SMD3API.Jsmode)ModbusClient.ConvertRegistersToInt(base._ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void WriteTextProtocol(object value)
        {
            // Convert.ToInt32 sends an enum member as its underlying number.
            var replies = base._SendReceive(Mnemonic, Convert.ToInt32(value).ToString());

            if (replies.Length != 0)
            {
                // "ERR -2" and "ERR -1" must be tested before the bare "ERR" so they reach their
                // specific exception types. An empty reply means success.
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

        public override void WriteModbusProtocol(object value)
        {
            int[] data = new int[1];

            data[0] = Convert.ToInt32(value);
            // Builds a one-element register array and sends it with FC16 to address 1.
            base._WriteModbusCallback(HoldingDataAddress, ModbusTables.FC16, data); //fc16 since it's a multiple register word
        }
    }
}
