/*
 * Gets and sets an integer parameter with the USBCOM text command or through Modbus holding
 * register 44. It uses a single 16-bit register, so there is no float conversion. Text reads keep
 * the number before any '(' in the reply. Text writes map each kind of error reply to its own
 * exception type.
 */
using System;
using System.IO;

using SMD3API;

namespace Upsilon20API
{
    public class USBComClass : BaseParameterClass
    {
        public USBComClass(SendReceiveCallback sendReceive, ReadModbusCallback sendReceiveModbus, WriteModbusCallback writeModbusCallback)
        {
            this._SendReceive = sendReceive;
            this._ReadModbusCallback = sendReceiveModbus;
            this._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic { get { return "USBCOM"; } }
        public double EmulatedValueDefault { get { return 100; } }
        public int HoldingDataAddress { get { return 44; } }
        public int RegisterCount { get { return 1; } }

        public override object ReadModbusProtocol()
        {
            try
            {
                // FC03 reads one holding register, and the first element is returned as the
                // callback supplies it, with no range check.
                return this._ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount)[0];
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override object ReadTextProtocol()
        {
            string[] rx;
            rx = _SendReceive(Mnemonic);
            if (rx[0].Contains("ERR")) throw new InvalidDataException(string.Join(",", rx));

            int response;
            // A reply of "2(text)" parses to 2 by cutting at '('. A reply with no '(' must be a
            // whole integer, or Convert.ToInt32 throws FormatException.
            int openParenthesesIndex = rx[0].IndexOf('(');
            if (openParenthesesIndex != -1)
            {
                response = Convert.ToInt32(rx[0].Substring(0, openParenthesesIndex));
            }
            else
            {
                response = Convert.ToInt32(rx[0]);
            }
            return response;
        }

        public override void WriteModbusProtocol(object value)
        {
            // FC06 writes a single register, unlike the float parameters, which use FC16 for two.
            this._WriteModbusCallback(HoldingDataAddress, ModbusTables.FC06, new int[] { Convert.ToInt32(value) });
        }

        public override void WriteTextProtocol(object value)
        {
            string[] rx;
            // The value is converted to int first, so a double such as 99.6 is sent as "100"
            // because Convert rounds.
            rx = _SendReceive(Mnemonic, Convert.ToInt32(value).ToString());
            if (rx.Length != 0)
            {
                // The specific codes must come before the bare ERR test, which would otherwise
                // catch them all.
                if (rx[0].Contains("ERR -2")) throw new InvalidDataException(string.Join(",", rx));
                if (rx[0].Contains("ERR -1")) throw new InvalidOperationException(string.Join(",", rx));
                if (rx[0].Contains("ERR")) throw new Exception(string.Join(",", rx));
            }
        }
    }
}
