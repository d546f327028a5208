using System.IO.Ports;
using System.Management.Instrumentation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EasyModbus;
using static EasyModbus.ModbusClient;
namespace Upsilon20API
{
    public class MoveVelocityClass
    {
        /// <summary>
        /// <para> Get the RUNV Command string. <para />
        /// See CMD-RUNV for more information.
        /// </summary>
        public string Mnemonic
        {
            get { return "RUNV";}
        }

        public string EmulatedValueDefault { get { return "+" ; } }
        public string EmulatedValue { get; set; }
        public int DataAddress { get { return 20; } }


    }
}
