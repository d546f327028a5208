/*
 * Holds the RUNB command mnemonic and a zero default emulated value, and sends nothing itself.
 */
namespace SMD3API
{
    public class StartBakeClass //RUNB
    {
        public string Mnemonic
        {
            get 
            {
                return "RUNB";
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
