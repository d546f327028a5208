using System.IO.Ports;
using System.Management.Instrumentation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EasyModbus;
using static EasyModbus.ModbusClient;
namespace Upsilon20API
{
    /// <summary>
    /// <para>The STOP function stops any move and clears the value of the DESIREDPOSITION register.<para />
    /// Note: To be effective, a software operation must be perform; SET BOOST=ON.
    /// </summary>
    public class StopClass
        {
        /// <summary>
        /// <para> Get the STOP Command string. <para />
        /// See CMD-STOP for more information.
        /// </summary>
        public string Mnemonic { get { return "STOP"; } }
        /// <summary>
        /// <para> Get the emulated value.
        /// </summary>
        public int EmulatedValueDefault { get { return 0; } }
        public int DataAddress { get { return  4; } }


    }
}
