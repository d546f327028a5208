/*
 * Reads and selects the serial interface mode as an RS value. Over Modbus the mode is a single
 * coil at 0x12, read with FC01 and written with FC05. Over the text protocol it is the RSMODE
 * mnemonic with an optional integer argument. Reads map the raw number to RS by an unchecked enum
 * cast. Writes convert any input with Convert.ToInt32, so an RS member, a number or a numeric
 * string are all accepted.
 */
using System;

#region RSMode

#region Description

/// <summary>
/// RSMODE 'X'
/// Sets serial interface mode
/// X: Serial interface mode (0, 1) 0 = RS232 1 = RS485.
/// e.g.: ‘RSMODE 0’. OK
/// </summary>

#endregion Description

namespace Upsilon20API
{
    public class RSModeClass : BaseParameterClass
    {
        #region Constructor

        public RSModeClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = readModbusCallback;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "RSMODE"; }
        }

        public RS EmulatedValueDefault
        {
            get { return RS.Rs232; }
        }

        #endregion Variables

        #region Address map

        public int CoilDataAddress
        {
            get { return 0x12; }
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
                // Convert.ToInt32 normalises the first element before the enum cast; for example,
                // a bool true gives 1. Only that first element is used.
                return (RS)Convert.ToInt32(_ReadModbusCallback(this.CoilDataAddress, ModbusTables.FC01, this.RegisterCount)[0]);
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
            int remoteSelect;
            // Text from the first '(' is dropped, so "1(...)" gives 1. Without '(', the whole line
            // must be an integer, or Convert.ToInt32 throws FormatException.
            int index = receivedData[0].IndexOf('(');
            if (index != -1)
            {
                remoteSelect = Convert.ToInt32(receivedData[0].Substring(0, index));
            }
            else
            {
                remoteSelect = Convert.ToInt32(receivedData[0]);
            }
            return (RS)remoteSelect;
        }

        #endregion Read methods

        #region Write methods

        public override void WriteModbusProtocol(object value)
        {
            int remoteSelect = Convert.ToInt32(value);
            // FC05 carries one coil value, so the array has exactly one element built from value.
            _WriteModbusCallback(this.CoilDataAddress, ModbusTables.FC05, new int[] { remoteSelect });
        }

        public override void WriteTextProtocol(object value)
        {
            // An RS member is sent as its integer text, for example "0".
            string[] receivedData = this._SendReceive(this.Mnemonic, Convert.ToInt32(value).ToString());
            // An empty reply means success. Otherwise the codes are tested from most to least
            // specific, because the plain "ERR" test would also match "ERR -2" and "ERR -1".
            if (receivedData.Length != 0)
            {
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

#endregion RSMode
