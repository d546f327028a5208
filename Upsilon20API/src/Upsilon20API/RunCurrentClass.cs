/*
 * Reads and sets the motor run current in amperes, limited to 0 to 1.044. Over Modbus the value is
 * a single-precision float in two holding registers at 0x03. Over text it is the IR mnemonic with
 * an invariant-culture number. Both reads and the text write check the range. The Modbus read
 * first rounds to three decimals, so float noise does not affect the check.
 */
using System;
using System.Globalization;


#region RunCurrent

#region Description

/// <summary>
/// IR 'X'
/// Read–Write Register Current
/// X: Run current (0 - 1.044) (A). Limited by ITRIM value.
/// e.g.: ‘IR 0.32’. OK
/// </summary>

#endregion Description

namespace Upsilon20API
{
    public class RunCurrentClass : BaseParameterClass
    {
        #region Constructor

        public RunCurrentClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = readModbusCallback;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "IR"; }
        }

        /// <summary>
        /// The upper bound is inclusive: 1.044 passes and 1.045 throws.
        /// </summary>
        protected double MaximumValue
        {
            get { return 1.044; }
        }

        protected double MinimumValue
        {
            get { return 0; }
        }

        public double EmulatedValueDefault
        {
            get { return 1.0; }
        }

        #endregion Variables

        #region Address map

        public int HoldingDataAddress
        {
            get { return 0x03; }
        }

        public int RegisterCount
        {
            get { return 2; }
        }

        #endregion Address map

        #region Read methods

        public override object ReadModbusProtocol()
        {
            try
            {
                double runCurrent = EasyModbus.ModbusClient.ConvertRegistersToFloat(_ReadModbusCallback(this.HoldingDataAddress, ModbusTables.FC03, this.RegisterCount));
                // Widening a float to double exposes its binary error; for example, 0.32f becomes
                // 0.31999999284744263. Rounding to three places gives back 0.32 and lets a value
                // stored as 1.044f compare as 1.044.
                runCurrent = Math.Round(runCurrent, 3);
                if (runCurrent > MaximumValue || runCurrent < MinimumValue)
                {
                    throw new ArgumentOutOfRangeException();
                }
                return runCurrent;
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
            // The text reply is parsed without rounding, so it is compared exactly as sent.
            double runCurrent = Convert.ToDouble(receivedData[0], CultureInfo.InvariantCulture);
            if (runCurrent > MaximumValue || runCurrent < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", receivedData));
            }
            return runCurrent;
        }

        #endregion Read methods

        #region Write methods

        public override void WriteModbusProtocol(object value)
        {
            // Convert.ToSingle accepts a boxed number or a numeric string such as "0.32", parsed
            // with invariant culture. This path makes no range check.
            float runCurrent = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            // ConvertFloatToRegisters yields the two registers, which are written in one FC16
            // request.
            _WriteModbusCallback(this.HoldingDataAddress, ModbusTables.FC16, EasyModbus.ModbusClient.ConvertFloatToRegisters(runCurrent));
        }

        public override void WriteTextProtocol(object value)
        {
            // The text write requires a boxed double; a boxed float or int throws
            // InvalidCastException.
            double runCurrent = (double)value;
            if (runCurrent > MaximumValue || runCurrent < MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }
            // 0.32 is sent as "0.32" regardless of locale.
            string[] receivedData = this._SendReceive(this.Mnemonic, runCurrent.ToString(CultureInfo.InvariantCulture));
            if (receivedData.Length != 0)
            {
                if (receivedData[0].Contains("ERR"))
                {
                    throw new System.IO.InvalidDataException(string.Join(",", receivedData));
                }
            }
        }

        #endregion Write methods
    }
}

#endregion RunCurrent
