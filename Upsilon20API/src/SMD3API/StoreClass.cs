/*
 * Holds the STORE command mnemonic with 1 as its emulated default, and has no send or parse logic.
 */
namespace SMD3API
{
    public class StoreClass //STORE
    {
        public string Mnemonic
        {
            get 
            {
                return "STORE";
            }
        }

        public int EmulatedValueDefault
        {
            get
            {
                return 1;
            }
        }
    }
}
