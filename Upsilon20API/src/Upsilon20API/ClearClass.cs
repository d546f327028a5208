using System.IO.Ports;
using System.Management.Instrumentation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EasyModbus;
using static EasyModbus.ModbusClient;
namespace Upsilon20API
{
    /// <summary>
    /// <para>The CLR function allows to clear driver faults.  <para />
    /// Sending the CLR command clears all bits from the 670AD register.  <para />
    /// Sending the CLR command re-initializes the encoders and the divider.        
    /// </summary>
    public class ClearClass
    {
        /// <summary>
        /// <para> Get the CLR Command string. <para />
        /// See CMD-CLR for more information.
        /// </summary>
        public string Mnemonic { get { return "CLR"; } }
        /// <summary>
        /// <para> Get the emulated value.
        /// </summary>
        public double EmulatedValueDefault { get { return 1; } }
        public int DataAddress { get { return  0; } }


    }
}
