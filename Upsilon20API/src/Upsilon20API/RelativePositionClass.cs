/*
 * Reads and sets the relative move distance as a double limited to the signed 24-bit step range.
 * Over Modbus the value occupies four holding registers from 0x1F, converted to and from a 64-bit
 * double with the EasyModbus helpers. Over text it is the PREL mnemonic with an invariant-culture
 * number. Both reads and the text write check the range; the Modbus write does not.
 */
using System;
using System.Globalization;

#region RelativePosition

#region Description

/// <summary>
/// PREL 'X'
/// Set relative (incremental) position
/// X: Incremental move (–8388608 – 8388607) steps.
/// e.g.: ‘PREL -614400’. OK
/// </summary>

#endregion Description

namespace Upsilon20API
{
    public class RelativePositionClass : BaseParameterClass
    {
        #region Constructor

        public RelativePositionClass(SendReceiveCallback sendReceive, ReadModbusCallback readModbusCallback, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = readModbusCallback;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "PREL"; }
        }

        public double EmulatedValueDefault
        {
            get { return 0.0; }
        }

        /// <summary>
        /// 2^23 - 1 = 8388607 and -2^23 = -8388608, the bounds of a signed 24-bit count; both
        /// bounds are inclusive.
        /// </summary>
        protected double MaximumValue
        {
            get { return Math.Pow(2, 23) - 1.0; }
        }

        protected double MinimumValue
        {
            get { return -Math.Pow(2, 23); }
        }

        #endregion Variables

        #region Address map

        public int HoldingDataAddress
        {
            get { return 0x1F; }
        }

        public int RegisterCount
        {
            get { return 4; }
        }

        #endregion Address map

        #region Read methods

        public override object ReadModbusProtocol()
        {
            try
            {
                // Four 16-bit registers supply the 64 bits that ConvertRegistersToDouble needs.
                double relativePosition = EasyModbus.ModbusClient.ConvertRegistersToDouble(_ReadModbusCallback(this.HoldingDataAddress, ModbusTables.FC03, this.RegisterCount));
                if (relativePosition > MaximumValue || relativePosition < MinimumValue)
                {
                    // The range failure is thrown inside the try and passes through the catch's
                    // rethrow unchanged.
                    throw new ArgumentOutOfRangeException();
                }
                return relativePosition;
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
            // Invariant culture makes "-614400" and decimal points parse the same on any locale.
            // No '(' suffix is stripped here.
            double relativePosition = Convert.ToDouble(receivedData[0], CultureInfo.InvariantCulture);
            if (relativePosition > MaximumValue || relativePosition < MinimumValue)
            {
                throw new ArgumentOutOfRangeException(string.Join(",", receivedData));
            }
            return relativePosition;
        }

        #endregion Read methods

        #region Write methods

        public override void WriteModbusProtocol(object value)
        {
            // (double)value unboxes, so value must already be a boxed double.
            // ConvertDoubleToRegisters produces four registers, which go out in one FC16 write.
            _WriteModbusCallback(this.HoldingDataAddress, ModbusTables.FC16, EasyModbus.ModbusClient.ConvertDoubleToRegisters((double)value));
        }

        public override void WriteTextProtocol(object value)
        {
            double relativePosition = (double)value;
            // For example, -614400 passes, while 8388608 throws before anything is sent.
            if (relativePosition > MaximumValue || relativePosition < MinimumValue)
            {
                throw new ArgumentOutOfRangeException();
            }
            string[] receivedData = this._SendReceive(this.Mnemonic, relativePosition.ToString(CultureInfo.InvariantCulture));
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

#endregion RelativePosition
