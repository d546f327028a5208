using System.IO.Ports;
using System.Management.Instrumentation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EasyModbus;
using static EasyModbus.ModbusClient;
namespace Upsilon20API
{
    public class StartHomeClass
    {

        /// <summary>
        /// <para> Get the HOME Command string. <para />
        /// See CMD-HOME for more information.
        /// </summary>
        public string Mnemonic { get { return "Home"; } }

        public string EmulatedValueDefault { get { return "+"; } }
        public string EmulatedValue { get; set; }
        public int DataAddress { get { return 21; } }


    }
}
