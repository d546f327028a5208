using System.IO.Ports;
using System.Management.Instrumentation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EasyModbus;
using static EasyModbus.ModbusClient;
namespace Upsilon20API
{
    /// <summary>
    /// <para>The LOAD function operates on NV RAM, non-volatile registers storage. <para />
    /// The LOAD command forces all the saved parameters to be transferred from the NV RAM to the 663AD registers.  <para />
    /// This function takes about 2 seconds to execute. Once done, WARNING-NOT-LOADED bit will clear in the PROTECTIONMODE register.  <para />
    /// Note : The SHIELDKEY must be unlock to execute the command.             
    /// </summary>
    public class LoadClass
    {
        /// <summary>
        /// <para> Get the LOAD Command string. <para />
        /// See CMD-LOAD for more information.
        /// </summary>
        public string Mnemonic { get { return "LOAD"; } }
        /// <summary>
        /// <para> Get the emulated value.
        /// </summary>
        public int EmulatedValueDefault { get { return 1 ; } }
        public int DataAddress { get { return 1; } }

    }
}
