/*
 * Reads and writes the microstep threshold from halt to motion through the THIGH mnemonic or as
 * Modbus floats. Each read fills both parts of the shared microstepTransitionValues field and then
 * returns that field: User comes from holding registers at 0x25 and Real from input registers at
 * 0x16. Writes send one value, and over Modbus it goes to the holding address. Only the Modbus
 * read enforces the 1 to 46875 range, and only on User.
 */
using System;
using System.Globalization;

#region MicrostepTransition

#region Description

/// <summary>
/// THIGH 'X'
/// Set microstep threshold from halt to motion
/// X: Microstep threshold from halt to motion (1 - 46875).
/// e.g.: ‘THIGH 10’. OK
/// </summary>

#endregion Description

namespace Upsilon20API
{
    public class MicrostepTransitionClass : BaseParameterClass
    {
        #region Constructor

        public MicrostepTransitionClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = readModbusCallback;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "THIGH"; }
        }

        public double EmulatedValueDefault
        {
            get { return 100.0; }
        }

        protected double MaximumValue
        {
            get { return 46875; }
        }

        protected double MinimumValue
        {
            get { return 1; }
        }

        /// <summary>
        /// Overwritten by every read; both read methods return this same field.
        /// </summary>
        private UPSILON20.DualValues microstepTransitionValues;

        #endregion Variables

        #region Address map

        public int HoldingDataAddress
        {
            get { return 0x25; }
        }

        public int InputDataAddress
        {
            get { return 0x16; }
        }

        /// <summary>
        /// Two 16-bit registers hold one 32-bit float, which is what the EasyModbus conversions
        /// take and produce.
        /// </summary>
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
                this.microstepTransitionValues.User = EasyModbus.ModbusClient.ConvertRegistersToFloat(_ReadModbusCallback(this.HoldingDataAddress, ModbusTables.FC03, this.RegisterCount));
                this.microstepTransitionValues.Real = EasyModbus.ModbusClient.ConvertRegistersToFloat(_ReadModbusCallback(this.InputDataAddress, ModbusTables.FC04, this.RegisterCount));
                // Runs after both reads have updated the field, so a User outside 1..46875 throws
                // ArgumentOutOfRangeException with the field already changed.
                if (this.microstepTransitionValues.User > MaximumValue || this.microstepTransitionValues.User < MinimumValue)
                {
                    throw new ArgumentOutOfRangeException();
                }
                return this.microstepTransitionValues;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override object ReadTextProtocol()
        {
            string[] receivedData = this._SendReceive(this.Mnemonic);
            // User comes from the first reply element and Real from the second; a shorter reply
            // throws IndexOutOfRangeException. Invariant culture keeps '.' as the decimal point.
            this.microstepTransitionValues.User = double.Parse(receivedData[0], CultureInfo.InvariantCulture);
            this.microstepTransitionValues.Real = double.Parse(receivedData[1], CultureInfo.InvariantCulture);
            return this.microstepTransitionValues;
        }

        #endregion Read methods

        #region Write methods

        public override void WriteModbusProtocol(object value)
        {
            // Convert.ToSingle accepts any convertible value, such as a boxed int, and FC16 writes
            // both registers in one request.
            float temperatureSensorSelect = Convert.ToSingle(value);
            _WriteModbusCallback(this.HoldingDataAddress, ModbusTables.FC16, EasyModbus.ModbusClient.ConvertFloatToRegisters(temperatureSensorSelect));
        }

        public override void WriteTextProtocol(object value)
        {
            // This unbox needs a boxed double; a boxed int or float throws InvalidCastException.
            double testVelocity = (double)value;
            string[] receivedData = this._SendReceive(this.Mnemonic, testVelocity.ToString(CultureInfo.InvariantCulture));
            // An empty reply counts as success; any ERR line throws InvalidDataException.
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

#endregion MicrostepTransition
