using System.IO.Ports;
using System.Management.Instrumentation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EasyModbus;
using static EasyModbus.ModbusClient;
namespace Upsilon20API
{
    /// <summary>
    /// <para>The LOADFD function transfers all the factory settings from the memory into 663AD RAM. <para />
    /// <para>It is used to force the controller into standalone mode.  <para />
    /// Note : The SHIELDKEY must be unlock to execute the command.          
    /// </summary>
    public class FactoryResetClass
    {
        /// <summary>
        /// <para> Get the LOADFD Command string. <para />
        /// See CMD-LOADFD for more information.
        /// </summary>
        public string Mnemonic { get { return "LOADFD"; } }
        /// <summary>
        /// <para> Get the emulated value.
        /// </summary>
        public int EmulatedValueDefault { get { return 1; } }
        public int DataAddress { get { return  3; } }


    }
}
