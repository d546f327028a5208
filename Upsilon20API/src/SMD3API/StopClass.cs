/*
 * Holds the STOP command mnemonic and a zero default emulated value; nothing here talks to the
 * drive.
 */
namespace SMD3API
{
    public class StopClass //STOP
    {
        public string Mnemonic
        {
            get 
            {
                return "STOP";
            }
        }

        public int EmulatedValueDefault
        {
            get
            {
                return default;
            }
        }
    }
}
