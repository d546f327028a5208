/*
 * Reads and writes the IP subnet mask as a dotted string. The Modbus path hands a 15-register
 * holding block at 0x32 to the inherited ReadModbusText and WriteModbusText helpers. The text path
 * sends the NETMASK mnemonic, with the mask as argument when writing. Neither side checks the
 * format: values go out as value.ToString(), and replies come back as the raw first line.
 */
using System;

namespace Upsilon20API
{
    #region Description

    /// <summary>
    /// NETMASK
    /// Sets the IP subnet mask.
    /// </summary>

    #endregion Description

    public class NetmaskClass : BaseParameterClass
    {
        #region Constructor

        public NetmaskClass(SendReceiveCallback sendReceive, ReadModbusCallback sendReceiveModbus, WriteModbusCallback writeModbusCallback)
        {
            _SendReceive = sendReceive;
            _ReadModbusCallback = sendReceiveModbus;
            _WriteModbusCallback = writeModbusCallback;
        }

        #endregion Constructor

        #region Variables

        protected string Mnemonic
        {
            get { return "NETMASK"; }
        }

        public string EmulatedValueDefault
        {
            get { return "192.168.254.254"; }
        }

        #endregion Variables

        #region Address map

        public int HoldingDataAddress
        {
            get { return 0x32; }
        }

        /// <summary>
        /// The same count is passed to both the read and write helpers, so they cover the same
        /// block, 0x32 to 0x40.
        /// </summary>
        public int RegisterCount
        {
            get { return 15; }
        }

        #endregion Address map

        #region Read methods

        public override object ReadModbusProtocol()
        {
            try
            {
                return this.ReadModbusText(this.HoldingDataAddress, this.RegisterCount);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override object ReadTextProtocol()
        {
            string[] receivedData = this._SendReceive(this.Mnemonic);
            if (receivedData[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", receivedData));
            }
            // The first line is returned as-is, with no '(' suffix stripped. An empty reply array
            // throws IndexOutOfRangeException at the check above.
            return receivedData[0];
        }

        #endregion Read methods

        #region Write methods

        public override void WriteModbusProtocol(object value)
        {
            // Because value.ToString() is called, a null value throws NullReferenceException
            // before any I/O.
            this.WriteModbusText(this.HoldingDataAddress, this.RegisterCount, value.ToString());
        }

        public override void WriteTextProtocol(object value)
        {
            string[] receivedData = this._SendReceive(this.Mnemonic, value.ToString());
            if (receivedData.Length != 0)
            {
                // Codes are checked most specific first, since "ERR -2" and "ERR -1" both contain
                // "ERR"; an empty reply counts as success.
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
