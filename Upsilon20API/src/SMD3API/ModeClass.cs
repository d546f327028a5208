using System;

namespace SMD3API
{
    public class ModeClass
    {
        protected string Mnemonic { get => "MODE"; }

        public Mode EmulatedValueDefault { get => Mode.Remote; }

        private readonly SendReceiveCallback _SendReceive;

        public ModeClass(

            SendReceiveCallback sendReceive
            )
        {
            _SendReceive = sendReceive;
        }

        /// <summary>
        /// Reads whether the controller is in Remote or Local control.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public Mode Read()
        {
            string[] reply = _SendReceive(Mnemonic, new string[0]);

            if (reply[0].Contains("ERR"))
            {
                throw new System.IO.InvalidDataException(string.Join(",", reply));
            }

            int mode;  
            int iend = reply[0].IndexOf('(');
            if(iend != -1)
            {
                mode = Convert.ToInt32(reply[0].Substring(0,iend), System.Globalization.CultureInfo.InvariantCulture); 
            }
            else
            {
                mode = Convert.ToInt32(reply[0]);

            }

            return (Mode)mode;
        }

        /// <summary>
        /// Get or set whether the controller is in Remote or Local control.
        /// </summary>
        /// <param name="value">Remote / Local control selection</param>
        /// <exception cref="System.IO.InvalidDataException"></exception>
        public void Write(Mode value)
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
                if (Convert.ToInt32(reply[0][0].ToString(), System.Globalization.CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }

        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);
    }
}
