/*
 * Reads the motor housing temperature as a double and rejects values outside -270 to 1260. Both
 * write methods throw NotSupportedException. The Modbus path decodes two input registers starting
 * at 0x0A as one 32-bit float. The text path parses the reply to the TMOT mnemonic with invariant
 * culture. Both paths apply the same MinimumValue and MaximumValue check before returning.
 */
using System;
using System.Globalization;

#region MotorTemperature

#region Description

/// <summary>
/// TMOT?
/// Get temperature of the motor housing in the system of units specified by TUNIT
/// </summary>

#endregion Description

namespace Upsilon20API
{
    public class MotorTemperatureClass : BaseParameterClass
    {
        #region Constructor

        public MotorTemperatureClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = readModbusCallback;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "TMOT"; }
        }

        public double EmulatedValueDefault
        {
            get { return 70.0; }
        }

        /// <summary>
        /// The bounds are inclusive: exactly 1260 or -270 passes, while 1260.1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected double MaximumValue
        {
            get { return 1260; }
        }

        protected double MinimumValue
        {
            get { return -270; }
        }

        #endregion Variables

        #region Address map

        public int InputDataAddress
        {
            get { return 0x0A; }
        }

        public int RegisterCount
        {
            get { return 2; }
        }

        #endregion Address map

        #region Read methods

        public override object ReadTextProtocol()
        {
            string[] receivedData = _SendReceive(this.Mnemonic);
            // Any reply whose first line contains "ERR" anywhere is treated as a device error
            // before parsing is attempted.
            if (receivedData[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", receivedData));
            }
            // Invariant culture makes "70.5" parse as 70.5 even on machines whose locale uses a
            // comma separator. The whole first line is parsed, so a '(' suffix here would cause
            // FormatException.
            double motorTemperature = Convert.ToDouble(receivedData[0], CultureInfo.InvariantCulture);
            if (motorTemperature > MaximumValue || motorTemperature < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", receivedData));
            }
            return motorTemperature;
        }

        public override object ReadModbusProtocol()
        {
            try
            {
                // ConvertRegistersToFloat joins the two registers into one single-precision value,
                // which widens to double here.
                double motorTemperature = EasyModbus.ModbusClient.ConvertRegistersToFloat(_ReadModbusCallback(this.InputDataAddress, ModbusTables.FC04, this.RegisterCount));
                if (motorTemperature > MaximumValue || motorTemperature < MinimumValue)
                {
                    // This is thrown inside the try, and the catch rethrows it without changing
                    // its stack trace.
                    throw new ArgumentOutOfRangeException();
                }
                return motorTemperature;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Read methods

        #region Write methods

        public override void WriteTextProtocol(object value)
        {
            throw new NotSupportedException();
        }

        public override void WriteModbusProtocol(object value)
        {
            throw new NotSupportedException();
        }

        #endregion Write methods
    }
}

#endregion MotorTemperature
