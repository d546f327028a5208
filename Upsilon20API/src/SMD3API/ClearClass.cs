/*
 * Holds only the CLR mnemonic. SMD3.Clear sends it through its own send/receive call, since this
 * class has no callback.
 */
namespace SMD3API
{
    public class ClearClass
    {
        public string Mnemonic
        {
            get
            {
                return "CLR";
            }
        }

        public double EmulatedValueDefault
        {
            get
            {
                return 1;
            }
        }
    }
}
