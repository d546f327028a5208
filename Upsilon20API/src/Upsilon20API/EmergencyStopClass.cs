using System.IO.Ports;
using System.Management.Instrumentation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EasyModbus;
using static EasyModbus.ModbusClient;
namespace Upsilon20API
{
    /// <summary>
    /// <para>The ESTOP function can stop the move at a defined emergency deceleration rate (10 time the DMAX). <para />
    /// Executing the ESTOP command clears the value of the DESIREDPOSITION register.  <para />
    /// Note : To be effective, a software operation must be perform; SET BOOST=ON.        
    /// </summary>
    public class EmergencyStopClass
    {
        /// <summary>
        /// <para> Get the ESTOP Command string. <para />
        /// See CMD-ESTOP for more information.
        /// </summary>
        public string Mnemonic { get { return "ESTOP"; } }
        /// <summary>
        /// <para> Get the emulated value.
        /// </summary>
        public int EmulatedValueDefault { get { return 0; } }
        public int DataAddress { get { return  5; } }


    }
}
