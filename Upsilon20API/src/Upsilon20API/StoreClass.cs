using System.IO.Ports;
using System.Management.Instrumentation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EasyModbus;
using static EasyModbus.ModbusClient;
namespace Upsilon20API
{
    /// <summary>
    /// <para>The STORE function operates on NV RAM, non-volatile registers storage. <para />
    /// The STORE command forces all 663AD registers to be saved to the NV RAM. This ensures that the NV RAM is updated with all the programmed parameters.  <para />
    /// This function takes about 2 seconds to execute. Once done, WARNING-NOT-SAVED bit will clear in the PROTECTIONMODE register.  <para />
    /// Note : The SHIELDKEY must be unlock to execute the command.             
    /// </summary>
    public class StoreClass
    {
        /// <summary>
        /// <para> Get the STORE Command string. <para />
        /// See CMD-STORE for more information.
        /// </summary>
        public string Mnemonic { get { return "STORE"; } }
        /// <summary>
        /// <para> Get the emulated value.
        /// </summary>
        public int EmulatedValueDefault { get { return 1; } }
        public int DataAddress { get { return 2; } }


    }
}
