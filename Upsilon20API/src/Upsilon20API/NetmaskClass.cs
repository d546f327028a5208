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
                var registers = this._ReadModbusCallback(this.HoldingDataAddress, ModbusTables.FC03, this.RegisterCount);
                string netmask = string.Empty;
                foreach (var register in registers)
                {
                    if (register == 0)
                    {
                        break;
                    }
                    netmask += (char)register;
                }
                return netmask;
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
            return receivedData[0];
        }

        #endregion Read methods

        #region Write methods

        public override void WriteModbusProtocol(object value)
        {
            string netmask = value.ToString();
            for (int i = 0; i < this.RegisterCount; i++)
            {
                int character = i < netmask.Length ? netmask[i] : 0;
                _WriteModbusCallback(this.HoldingDataAddress + i, ModbusTables.FC06, new int[] { character });
            }
        }

        public override void WriteTextProtocol(object value)
        {
            string[] receivedData = this._SendReceive(this.Mnemonic, value.ToString());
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
