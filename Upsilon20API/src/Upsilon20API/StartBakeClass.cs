using System.IO.Ports;
using System.Management.Instrumentation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EasyModbus;
using static EasyModbus.ModbusClient;
namespace Upsilon20API
{
    public class StartBakeClass
    {
        /// <summary>
        /// <para> Get the RUNB Command string. <para />
        /// See CMD-RUNB for more information.
        /// </summary>
        public string Mnemonic { get { return "RUNB"; } }
        /// <summary>
        /// <para> Get the emulated value.
        /// </summary>
        public int EmulatedValueDefault { get { return 0; } }
        public int DataAddress { get { return 7; } }


    }
}
