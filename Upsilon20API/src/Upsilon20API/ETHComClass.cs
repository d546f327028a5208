/*
 * Reads and writes the ETHCOM integer parameter, either by its text mnemonic or through holding
 * register 46 over Modbus. The constructor stores the three transport callbacks on the base class,
 * and every protocol method sends its request through them. Text replies that contain "ERR" are
 * turned into exceptions. A Modbus read returns the first register element as it comes back, with
 * no conversion.
 */
using System;
using System.IO;

namespace Upsilon20API
{
    public class ETHComClass : BaseParameterClass
    {
        public ETHComClass(SendReceiveCallback sendReceive, ReadModbusCallback sendReceiveModbus, WriteModbusCallback writeModbusCallback)
        {
            // All reads and writes use these base fields, so the callbacks passed here decide
            // where each request goes.
            base._SendReceive = sendReceive;
            base._ReadModbusCallback = sendReceiveModbus;
            base._WriteModbusCallback = writeModbusCallback;
        }

        protected string Mnemonic => "ETHCOM";
        public double EmulatedValueDefault => 100; //100 is default in UP3 documentation

        public int HoldingDataAddress => 46;

        public int RegisterCount => 1;

        public override object ReadModbusProtocol()
        {
            try
            {
                // FC03 reads RegisterCount (one) holding register, and element 0 of the callback's
                // result is returned as is.
                return base._ReadModbusCallback(HoldingDataAddress, ModbusTables.FC03, RegisterCount)[0];
            }
            catch (Exception)
            {
                // Rethrows unchanged, so the caller sees the original exception and stack trace.
                throw;
            }
        }

        public override object ReadTextProtocol()
        {
            var response = base._SendReceive(Mnemonic);

            // Only the first reply line is checked. An empty reply array makes response[0] throw
            // IndexOutOfRangeException.
            if (response[0].Contains("ERR"))
            {
                throw new InvalidDataException(string.Join(",", response));
            }

            int value;
            //Query retunrs the meaning of the value in parenthesis, so need to strip that off
            int index = response[0].IndexOf('(');
            // A reply such as "5(text)" gives index 1, so Substring(0, 1) yields "5" and the value
            // 5. A reply without a parenthesis is parsed whole, and non-numeric text makes
            // Convert.ToInt32 throw FormatException.
            if (index != -1)
            {
                value = Convert.ToInt32(response[0].Substring(0, index));
            }
            else
            {
                value = Convert.ToInt32(response[0]);
            }

            return value;
        }

        public override void WriteModbusProtocol(object value)
        {
            int[] data = new int[1];

            // Convert.ToInt32 rounds a fractional input to the nearest integer, with halves going
            // to even, so 2.5 is written as 2.
            data[0] = Convert.ToInt32(value);
            base._WriteModbusCallback(HoldingDataAddress, ModbusTables.FC06, data); //Do as an fc06 since it's a single register
        }

        public override void WriteTextProtocol(object value)
        {
            var replies = base._SendReceive(Mnemonic, Convert.ToInt32(value).ToString());

            // An empty reply counts as success. "ERR -2" and "ERR -1" are tested before the bare
            // "ERR", which would otherwise match them first and hide the specific exception type.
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
