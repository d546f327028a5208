/*
 * Reads and writes the gateway address as a string. It uses either the "GATEWAY" text command or a
 * block of 15 holding registers starting at address 50 over Modbus. The text protocol returns the
 * first reply line unparsed, and writes send value.ToString() unchanged, so no address format is
 * checked here. Packing and unpacking the Modbus text is left to the base helpers ReadModbusText
 * and WriteModbusText.
 */
using System;
using System.IO;

namespace Upsilon20API
{
    public class GatewayClass : BaseParameterClass
    {
        public string EmulatedValueDefault => "192.168.254.254"; //Default from documentation

        public GatewayClass(SendReceiveCallback sendReceive, ReadModbusCallback sendReceiveModbus, WriteModbusCallback writeModbusCallback)
        {
            base._SendReceive = sendReceive;
            base._ReadModbusCallback = sendReceiveModbus;
            base._WriteModbusCallback = writeModbusCallback;
        }

        //Command mnemonic = code
        protected string Mnemonic => "GATEWAY";

        //Modbus mapping
        public int HoldingDataAddress => 50;

        public int RegisterCount => 15;

        public override object ReadModbusProtocol()
        {
            try
            {
                // Passes the start address and the 15-register length to the base helper, which
                // returns the decoded text.
                return ReadModbusText(HoldingDataAddress, RegisterCount);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override object ReadTextProtocol()
        {
            var response = base._SendReceive(Mnemonic);

            // An empty reply array makes response[0] throw IndexOutOfRangeException before the
            // check.
            if (response[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", response));
            }

            // Returned verbatim, so any spacing the device includes stays in the string.
            return response[0];
        }

        public override void WriteModbusProtocol(object value)
        {
            // Convert.ToString turns null into an empty string rather than throwing.
            WriteModbusText(HoldingDataAddress, RegisterCount, Convert.ToString(value));
        }

        public override void WriteTextProtocol(object value)
        {
            // Unlike the Modbus path, value.ToString() throws NullReferenceException for a null
            // value.
            var replies = base._SendReceive(Mnemonic, value.ToString());

            // No reply lines means success. Codes are tested most specific first so that "ERR -2"
            // and "ERR -1" each get their own exception type.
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
