using System;

namespace SMD3API
{
    public class ResolutionClass
    {
        protected string Mnemonic { get => "RES"; }

        public Res EmulatedValueDefault { get => Res.MicroStep_256; }

        private readonly SendReceiveCallback _SendReceive;
        
        public ResolutionClass(
            
            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }

        /// <summary>
        /// Gets the step size in units of micro steps per full step.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public Res Read()
        {
            string[] reply = _SendReceive(Mnemonic, new string[0]);

            if (reply[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", reply));
            }

            int resolution;
            int iend = reply[0].IndexOf('(');
            if (iend != -1)
            {
                resolution = Convert.ToInt32(reply[0].Substring(0, iend), System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                resolution = Convert.ToInt32(reply[0], System.Globalization.CultureInfo.InvariantCulture);
            }

            return (Res)resolution;
        }

        /// <summary>
        /// Sets the step size in units of micro steps per full step.
        /// </summary>
        /// <param name="value"></param>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public void Write(Res value)
        {
            string[] reply = _SendReceive(Mnemonic, new[] { Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture).ToString() });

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
                if (Convert.ToInt32(reply[0], System.Globalization.CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
