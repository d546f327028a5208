/*
 * Holds only the ESTOP mnemonic. SMD3.EmergencyStop sends it itself, because this class has no
 * send/receive callback.
 */
namespace SMD3API
{
    public class EmergencyStopClass
    {
        public string Mnemonic
        {
            get
            {
                return "ESTOP";
            }
        }

        public int EmulatedValueDefault
        {
            get
            {
                return 0;
            }
        }
    }
}
