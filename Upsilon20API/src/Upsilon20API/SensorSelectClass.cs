/*
 * Reads and selects the temperature sensor type as an SMD3API.Tsel value. Over Modbus it is a
 * single coil at 0x0B, read with FC01 and written with FC05. Over text it is the TSEL mnemonic
 * with an optional integer argument. Reads cast the raw number to Tsel without validating it, and
 * writes pass value through Convert.ToInt32. Text writes turn device error replies into three
 * exception types.
 */
using System;

#region SensorSelect

#region Description

/// <summary>
/// TSEL 'X'
/// Sensor selection
/// X: Sensor type (0, 1) 0 = Thermocouple 1 = Thermistor.
/// e.g.: ‘TSEL 1’. OK
/// </summary>

#endregion Description

namespace Upsilon20API
{
    public class SensorSelectClass : BaseParameterClass
    {
        #region Constructor

        public SensorSelectClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = readModbusCallback;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "TSEL"; }
        }

        public SMD3API.Tsel EmulatedValueDefault
        {
            get { return SMD3API.Tsel.Thermocouple; }
        }

        #endregion Variables

        #region Address map

        public int CoilDataAddress
        {
            get { return 0x0B; }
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
                // Only the first element of the coil read is used. Convert.ToInt32 maps a bool
                // true to 1 and false to 0 before the enum cast.
                return (SMD3API.Tsel)Convert.ToInt32(_ReadModbusCallback(this.CoilDataAddress, ModbusTables.FC01, this.RegisterCount)[0]);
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
            int temperatureSelect;
            // Reply text from the first '(' is cut off, so "1(...)" reads as 1.
            int index = receivedData[0].IndexOf('(');
            if (index != -1)
            {
                temperatureSelect = Convert.ToInt32(receivedData[0].Substring(0, index));
            }
            else
            {
                // A line that is not an integer makes Convert.ToInt32 throw FormatException. An
                // undefined number still casts to Tsel.
                temperatureSelect = Convert.ToInt32(receivedData[0]);
            }
            return (SMD3API.Tsel)temperatureSelect;
        }

        #endregion Read methods

        #region Write methods

        public override void WriteModbusProtocol(object value)
        {
            int temperatureSensorSelect = Convert.ToInt32(value);
            // One coil value is sent with FC05; a Tsel member is written as its underlying
            // integer.
            _WriteModbusCallback(this.CoilDataAddress, ModbusTables.FC05, new int[] { temperatureSensorSelect });
        }

        public override void WriteTextProtocol(object value)
        {
            // value goes through Convert.ToInt32 first, so a Tsel member is sent as its underlying
            // integer and a numeric string as that number.
            string[] receivedData = this._SendReceive(this.Mnemonic, Convert.ToInt32(value).ToString());
            if (receivedData.Length != 0)
            {
                // An empty reply counts as success. The specific codes must come before the plain
                // "ERR" test, which would match them as well.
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

#endregion SensorSelect
