/*
 * Reads a device's MAC address as text, either over Modbus from a block of input registers or
 * through the text protocol by sending the MAC mnemonic. Both write methods reject the call with
 * NotSupportedException. The constructor only stores the three caller-supplied callbacks, and
 * every read goes through them, so the class holds no state beyond fixed addresses and counts.
 */
using System;

namespace Upsilon20API
{
    #region Description

    /// <summary>
    /// MAC?
    /// 
    /// </summary>

    #endregion Description

    public class MACClass : BaseParameterClass
    {
        #region Constructor

        public MACClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = readModbusCallback;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "MAC"; }
        }

        public string EmulatedValueDefault
        {
            get { return "00-00-5E-00-53-01"; }
        }

        #endregion Variables

        #region Address map

        /// <summary>
        /// Start of the register block; with RegisterCount it spans 0x23 to 0x33 inclusive, 17
        /// registers.
        /// </summary>
        public int InputDataAddress
        {
            get { return 0x23; }
        }

        public int RegisterCount
        {
            get { return 0x11; }
        }

        #endregion Address map

        #region Read methods

        public override object ReadModbusProtocol()
        {
            // The string length is RegisterCount * 2, so 0x11 registers give 34 characters.
            // Trailing '\0' characters are removed so that zero-filled registers after the text
            // don't appear in the result.
            return EasyModbus.ModbusClient.ConvertRegistersToString(_ReadModbusCallback(this.InputDataAddress, ModbusTables.FC04, this.RegisterCount), 0, this.RegisterCount * 2).TrimEnd('\0');
        }

        public override object ReadTextProtocol()
        {
            // An empty reply array makes receivedData[0] throw IndexOutOfRangeException before any
            // error check.
            string[] receivedData = _SendReceive(this.Mnemonic);

            if (receivedData[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", receivedData));
            }
            string value;
            // Anything from the first '(' onward is dropped, so a reply "AB(cd)" yields "AB"; a
            // reply without '(' is returned whole.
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
