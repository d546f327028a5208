/*
 * Maps the freewheel setting (mnemonic "F") to the SMD3API.Freewheel enum. It is read and written
 * either as text or through holding register 13 over Modbus. A text read strips any parenthesised
 * label and casts the leading integer to the enum, while a Modbus read casts the first register.
 * Writes send the integer form of the value, and text error replies become exceptions chosen by
 * error code.
 */
using EasyModbus;
using System;
using System.IO;

namespace Upsilon20API
{
    public class FreewheelClass : BaseParameterClass
    {
        public FreewheelClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback,
            WriteModbusCallback writeModbusCallback)
        {
            base._SendReceive = sendReceive;
            base._ReadModbusCallback = readModbusCallback;
            base._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic => "F";
        public SMD3API.Freewheel EmulatedValueDefault => SMD3API.Freewheel.Normal_Operation;

        // Modbus mapping
        public int HoldingDataAddress => 13;
        public int RegisterCount => 1;

        public override object ReadTextProtocol()
        {
            Int32 value;
            var response = base._SendReceive(Mnemonic);

            if (response[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", response));
            }

            //Query retunrs the meaning of the value in parenthesis, so need to strip that off
            int index = response[0].IndexOf('(');
            // For a reply like "2(label)" the index is 1 and only "2" is parsed. Without a
            // parenthesis the whole reply must be an integer.
            if (index != -1)
            {
                value = Convert.ToInt32(response[0].Substring(0, index));
            }
            else
            {
                value = Convert.ToInt32(response[0]);
            }

            // The cast does not check that the number is a defined Freewheel member, so an unknown
            // code comes back as an unnamed enum value.
            return (SMD3API.Freewheel)value;
        }

        public override object ReadModbusProtocol()
        {
            // Reads one holding register with FC03 and casts element 0 straight to the enum, with
            // no range check.
            return (SMD3API.Freewheel)base._ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount)[0];
        }

        public override void WriteTextProtocol(object value)
        {
            // Convert.ToInt32 accepts an enum member as well as a number, so a Freewheel value is
            // sent as its underlying integer string.
            var replies = base._SendReceive(Mnemonic, Convert.ToInt32(value).ToString());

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

        public override void WriteModbusProtocol(object value)
        {
            // This is an unboxing cast rather than Convert.ToInt32, so a boxed double or string
            // throws InvalidCastException before anything is sent.
            int data = (int)value;

            // ConvertIntToRegisters splits the 32-bit integer into two 16-bit registers, which
            // FC16 writes together starting at address 13.
            base._WriteModbusCallback(HoldingDataAddress, ModbusTables.FC16, ModbusClient.ConvertIntToRegisters(data));
        }
    }
}
