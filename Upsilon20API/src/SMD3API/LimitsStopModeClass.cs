using System;

namespace SMD3API
{
    public class LimitsStopModeClass
    {
        protected string Mnemonic { get => "LSM"; }

        public StopMode EmulatedValueDefault { get => StopMode.Soft_Stop; }

        private readonly SendReceiveCallback _SendReceive;

        public LimitsStopModeClass(

            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }

        /// <summary>
        /// Gets how the controller should stop the motor when a limit switch activates.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public StopMode Read()
        {
            string[] reply = _SendReceive(Mnemonic, new string[0]);

            if (reply[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", reply));
            }

            int stopmode;
            int iend = reply[0].IndexOf('(');
            if(iend != -1)
            {
                stopmode = System.Convert.ToInt32(reply[0].Substring(0,iend), System.Globalization.CultureInfo.InvariantCulture);

            }
            else
            {
                stopmode = System.Convert.ToInt32(reply[0], System.Globalization.CultureInfo.InvariantCulture);
            }

            return (StopMode)stopmode;
        }

        /// <summary>
        /// Sets how the controller should stop the motor when a limit switch activates.
        /// </summary>
        /// <param name="value"></param>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public void Write(StopMode value)
        {
            string[] reply = _SendReceive(Mnemonic, new[] { System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture).ToString() });

            //if the count is zero then we are in dummy mode and do not need it ot be true.
            if (reply.Length != 0)
            {
                if (reply[0].Contains("ERR -2"))
                { 
                    throw new System.IO.InvalidDataException(string.Join(",", reply));
                } 
                if (reply[0].Contains("ERR -1"))
                { 
                    throw new System.InvalidOperationException(string.Join(",", reply));
                } 
                if (reply[0].Contains("ERR"))
                { 
                    throw new System.Exception(string.Join(",", reply));
                }
                if (System.Convert.ToInt32(reply[0].IndexOf('(') != -1 ? reply[0].Substring(0, reply[0].IndexOf('(')) : reply[0], System.Globalization.CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
            
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
