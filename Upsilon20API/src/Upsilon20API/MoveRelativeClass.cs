using System;
using System.IO.Ports;
using System.Management.Instrumentation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EasyModbus;
using static EasyModbus.ModbusClient;
namespace Upsilon20API
{
    public class MoveRelativeClass
    {
        /// <summary>
        /// <para> Get the RUNR Command string. <para />
        /// See CMD-RUNR for more information.
        /// </summary>
        public string Mnemonic { get { return "RUNR"; } }

        public int MaximumValue { get { return Convert.ToInt32(Math.Pow(2, 23) - 1); } }
        public int MinimumValue { get { return -Convert.ToInt32(Math.Pow(2, 23) - 1); } }
        /// <summary>
        /// <para> Get the emulated value.
        /// </summary>
        public int EmulatedValueDefault { get { return 1; } }
        public int EmulatedValue { get; set; }

        public int DataAddress { get { return 23; } }


    }
}
