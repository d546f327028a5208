/*
 * Reads and sets the serial interface rate setting as an integer. Over Modbus it is one holding
 * register at 0x2C, read with FC03 and written with FC06. Over text it is the SERCOM mnemonic with
 * an optional integer argument. No range is enforced on any path, so the device decides which
 * values it accepts. Text writes report its refusals as exceptions keyed by the error code.
 */
using System;

namespace Upsilon20API
{
    #region Description

    /// <summary>
    /// SERCOM 
    /// Set serial interface symbol rate
    /// </summary>

    #endregion Description

    public class SERComClass : BaseParameterClass
    {
        #region Constructor

        public SERComClass(SendReceiveCallback sendReceive, ReadModbusCallback sendReceiveModbus, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = sendReceiveModbus;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "SERCOM"; }
        }

        public double EmulatedValueDefault
        {
            get { return 100.0; }
        }

        #endregion Variables

        #region Address map

        public int HoldingDataAddress
        {
            get { return 0x2C; }
        }

        public int RegisterCount
        {
            get { return 1; }
        }

        #endregion Address map

        #region Read methods

        public override object ReadModbusProtocol()
        {
            try
            {
                // The first register element is returned as read, without conversion.
                return _ReadModbusCallback(this.HoldingDataAddress, ModbusTables.FC03, this.RegisterCount)[0];
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override object ReadTextProtocol()
        {
            string[] receivedData = _SendReceive(this.Mnemonic);
            if (receivedData[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", receivedData));
            }
            int value;
            // Characters from the first '(' onward are ignored, so "3(...)" gives 3.
            int index = receivedData[0].IndexOf('(');
            if (index != -1)
            {
                value = Convert.ToInt32(receivedData[0].Substring(0, index));
            }
            else
            {
                // Convert.ToInt32 throws FormatException if the line is not a plain integer.
                value = Convert.ToInt32(receivedData[0]);
            }
            return value;
        }

        #endregion Read methods

        #region Write methods

        public override void WriteModbusProtocol(object value)
        {
            // Convert.ToInt32 accepts numeric strings and rounds doubles to the nearest integer,
            // with ties to even.
            int serComm = Convert.ToInt32(value);
            _WriteModbusCallback(this.HoldingDataAddress, ModbusTables.FC06, new int[] { serComm });
        }

        public override void WriteTextProtocol(object value)
        {
            // The same integer conversion as the Modbus write is used, and the result is sent as
            // decimal text.
            string[] receivedData = this._SendReceive(this.Mnemonic, Convert.ToInt32(value).ToString());
            if (receivedData.Length != 0)
            {
                // ERR -2 becomes InvalidDataException and ERR -1 becomes
                // InvalidOperationException. Both are tested before plain ERR, which would
                // otherwise match them first.
                if (receivedData[0].Contains("ERR -2"))
                {
                    throw new System.IO.InvalidDataException(string.Join(",", receivedData));
                }
                if (receivedData[0].Contains("ERR -1"))
                {
                    throw new System.InvalidOperationException(string.Join(",", receivedData));
                }
                if (receivedData[0].Contains("ERR"))
                {
                    throw new System.Exception(string.Join(",", receivedData));
                }
            }
        }

        #endregion Write methods

    }

}
