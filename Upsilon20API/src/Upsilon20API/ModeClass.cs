/*
 * Reads and sets the operating mode as a Mode value over either transport. Modbus uses a single
 * holding register at address 0, and the text protocol sends the MODE mnemonic with or without a
 * numeric argument. Reads turn the raw number into Mode by a plain enum cast. Writes turn any
 * input into an int with Convert.ToInt32, so callers may pass a Mode member, a number or a numeric
 * string. The stored callbacks do all I/O, and the class keeps no other state.
 */
using System;

#region MODE

#region Description

/// <summary>
/// MODE 'X'
/// Sets operating mode
/// X: Operating mode (0, 1, 2) 0 = Local 1 = Remote 2 = Local+serial.
/// e.g.: ‘MODE 0’. OK
/// </summary>

#endregion Description

namespace Upsilon20API
{
    public class ModeClass : BaseParameterClass
    {
        #region Constructor

        public ModeClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = readModbusCallback;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "MODE"; }
        }

        public Mode EmulatedValueDefault
        {
            get { return Mode.Remote; }
        }

        #endregion Variables

        #region Address map

        public int HoldingDataAddress
        {
            get { return 0x00; }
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
                // The cast does not check the value, so a register holding a number outside the
                // Mode members still returns an undefined Mode value. Exceptions from the callback
                // pass through the catch unchanged.
                return (Mode)_ReadModbusCallback(this.HoldingDataAddress, ModbusTables.FC03, this.RegisterCount)[0];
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
            int mode;
            // The number ends at the first '(' if there is one, so a reply "2(...)" parses as 2.
            // Convert.ToInt32 throws FormatException on a non-numeric prefix.
            int index = receivedData[0].IndexOf('(');
            if (index != -1)
            {
                mode = Convert.ToInt32(receivedData[0].Substring(0, index));
            }
            else
            {
                mode = Convert.ToInt32(receivedData[0]);
            }
            return (Mode)mode;
        }

        #endregion Read methods

        #region Write methods

        public override void WriteModbusProtocol(object value)
        {
            int mode = Convert.ToInt32(value);
            // A one-element array is written with FC16 at the same holding address the read uses.
            _WriteModbusCallback(this.HoldingDataAddress, ModbusTables.FC16, new int[] { mode });
        }

        public override void WriteTextProtocol(object value)
        {
            // A Mode member becomes its integer text; for example, the integer 1 is sent as "1".
            string[] receivedData = this._SendReceive(this.Mnemonic, Convert.ToInt32(value).ToString());
            // An empty reply is treated as success.
            if (receivedData.Length != 0)
            {
                // The specific codes are tested before the generic "ERR" because "ERR -2" and "ERR
                // -1" also contain "ERR". Swapping the order would turn every error into a plain
                // Exception.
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

#endregion MODE
