/*
 * Reads the device serial number as a string; both write methods throw NotSupportedException. The
 * Modbus path reads ten input registers from address 0 and converts them to text. The text path
 * sends the SER mnemonic and strips any reply suffix starting at '('.
 */
using System;

namespace Upsilon20API
{
    #region Description

    /// <summary>
    /// SER?
    /// Reads serial number
    /// </summary>

    #endregion Description

    public class SerialNumberClass : BaseParameterClass
    {
        #region Constructor

        public SerialNumberClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = readModbusCallback;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "SER"; }
        }

        public string EmulatedValueDefault
        {
            get { return "00000-000"; }
        }

        #endregion Variables

        #region Address map

        public int InputDataAddress
        {
            get { return 0x00; }
        }

        public int RegisterCount
        {
            get { return 10; }
        }

        #endregion Address map

        #region Read methods

        public override object ReadModbusProtocol()
        {
            // ConvertRegistersToString is given offset 0 and a length of 10 characters. Trailing
            // '\0' characters are not trimmed here, unlike in the MAC read.
            return EasyModbus.ModbusClient.ConvertRegistersToString(_ReadModbusCallback(this.InputDataAddress, ModbusTables.FC04, this.RegisterCount), 0, 10);
        }

        public override object ReadTextProtocol()
        {
            // An empty reply array makes receivedData[0] throw IndexOutOfRangeException.
            string[] receivedData = _SendReceive(this.Mnemonic);

            // Any first line containing "ERR" is raised as InvalidDataException, with all reply
            // lines joined by commas.
            if (receivedData[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", receivedData));
            }
            string value;
            // A reply "12345-678(...)" becomes "12345-678". Without '(', the whole first line is
            // returned.
            int index = receivedData[0].IndexOf('(');
            if (index != -1)
            {
                value = receivedData[0].Substring(0, index);
            }
            else
            {
                value = receivedData[0];
            }
            return value;
        }

        #endregion Read methods

        #region Write methods

        public override void WriteModbusProtocol(object value)
        {
            throw new NotSupportedException();
        }

        public override void WriteTextProtocol(object value)
        {
            throw new NotSupportedException();
        }

        #endregion Write methods

    }

}
