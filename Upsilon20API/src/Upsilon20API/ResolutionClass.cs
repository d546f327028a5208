/*
 * Reads and sets the microstep resolution as an SMD3API.Res value. The Modbus path uses a single
 * holding register at 0x0E, and the text path uses the RES mnemonic. Reads cast the number to Res
 * without checking that it is a defined member. Writes accept anything Convert.ToInt32 can handle.
 * Text writes map the device's error replies to three exception types, tested from the most
 * specific code down.
 */
using System;

#region Resolution

#region Description

/// <summary>
/// RES 'X'
/// Set resolution
/// X: Resolution code (0 - 5) 0 = 256, 1 = 128, 2 = 64, 3 = 32, 4 = 16, 5 = 8.
/// e.g.: ‘RES 2’. OK
/// </summary>

#endregion Description

namespace Upsilon20API
{
    public class ResolutionClass : BaseParameterClass
    {
        #region Constructor

        public ResolutionClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = readModbusCallback;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "RES"; }
        }

        public SMD3API.Res EmulatedValueDefault
        {
            get { return SMD3API.Res.MicroStep_256; }
        }

        #endregion Variables

        #region Address map

        public int HoldingDataAddress
        {
            get { return 0x0E; }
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
                // ConvertRegistersToInt receives the register array read from 0x0E, and the result
                // is cast straight to Res.
                return (SMD3API.Res)EasyModbus.ModbusClient.ConvertRegistersToInt(_ReadModbusCallback(this.HoldingDataAddress, ModbusTables.FC03, this.RegisterCount));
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
            int resolution;
            // '(' marks the end of the numeric code, so a reply "2(...)" yields 2.
            int index = receivedData[0].IndexOf('(');
            if (index != -1)
            {
                resolution = Convert.ToInt32(receivedData[0].Substring(0, index));
            }
            else
            {
                resolution = Convert.ToInt32(receivedData[0]);
            }
            // An out-of-range code such as 9 still casts to Res and is returned.
            return (SMD3API.Res)resolution;
        }

        #endregion Read methods

        #region Write methods

        public override void WriteModbusProtocol(object value)
        {
            int resolution = Convert.ToInt32(value);
            // The value is written as one register with FC16; for example, the integer 2 writes a
            // register holding 2.
            _WriteModbusCallback(this.HoldingDataAddress, ModbusTables.FC16, new int[] { resolution });
        }

        public override void WriteTextProtocol(object value)
        {
            // Convert.ToInt32 on a Res member gives its underlying integer, which is sent as
            // decimal text.
            string[] receivedData = this._SendReceive(this.Mnemonic, Convert.ToInt32(value).ToString());
            if (receivedData.Length != 0)
            {
                // ERR -2 and ERR -1 are tested before plain ERR, since both contain it. An empty
                // reply counts as success.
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

#endregion Resolution
