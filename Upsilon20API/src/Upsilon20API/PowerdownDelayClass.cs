/*
 * Reads and writes the motor bridge power-down delay as a double within 0 to 5570. The Modbus read
 * joins two holding registers at 0x09 into a 32-bit integer and widens it to double. The Modbus
 * write sends a single integer register. The text path sends or parses the PDDEL mnemonic with
 * invariant-culture numbers. Range checks guard the text read and text write; the Modbus paths
 * apply no range check.
 */
using System;
using System.Globalization;

#region PowerdownDelay

#region Description

/// <summary>
/// PDDEL 'X'
/// Set power-down delay of motor bridges
/// X: Power-down delay (0, 20 - 5570) msec.
/// e.g.: ‘PDDEL 2000’. OK
/// </summary>

#endregion Description

namespace Upsilon20API
{
    public class PowerdownDelayClass : BaseParameterClass
    {
        #region Constructor

        public PowerdownDelayClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = readModbusCallback;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "PDDEL"; }
        }

        public double EmulatedValueDefault
        {
            get { return 10.0; }
        }

        /// <summary>
        /// Both text methods use these inclusive bounds, so 5570 passes and 5571 throws.
        /// </summary>
        protected double MaximumValue
        {
            get { return 5570.0; }
        }

        protected double MinimumValue
        {
            get { return 0; }
        }

        #endregion Variables

        #region Address map

        public int HoldingDataAddress
        {
            get { return 0x09; }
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
                // ConvertRegistersToInt combines the two registers into one int, and the double
                // cast gives the same return type as the text read.
                return (double)EasyModbus.ModbusClient.ConvertRegistersToInt(_ReadModbusCallback(this.HoldingDataAddress, ModbusTables.FC03, this.RegisterCount));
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
            // Invariant culture makes "2000" and "2000.0" read the same on any locale.
            double powerdownDelay = Convert.ToDouble(receivedData[0], CultureInfo.InvariantCulture);
            if (powerdownDelay > MaximumValue || powerdownDelay < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", receivedData));
            }
            return powerdownDelay;
        }

        #endregion Read methods

        #region Write methods

        public override void WriteModbusProtocol(object value)
        {
            // Convert.ToInt32 rounds a fractional double to the nearest integer with ties to even,
            // so 2000.5 becomes 2000 and 2001.5 becomes 2002.
            int powerdownDelay = Convert.ToInt32(value);
            _WriteModbusCallback(this.HoldingDataAddress, ModbusTables.FC16, new int[] { powerdownDelay });
        }

        public override void WriteTextProtocol(object value)
        {
            // Unboxing requires value to be a boxed double; a boxed int such as 2000 throws
            // InvalidCastException instead of converting.
            double powerdownDelay = (double)value;
            // Out-of-range values throw before anything is sent, so the device never receives
            // them.
            if (powerdownDelay > MaximumValue || powerdownDelay < MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }
            // Invariant formatting writes 2000.5 as "2000.5", never "2000,5". Only a generic ERR
            // check follows, so error codes are not told apart.
            string[] receivedData = this._SendReceive(this.Mnemonic, powerdownDelay.ToString(CultureInfo.InvariantCulture));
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

#endregion PowerdownDelay
