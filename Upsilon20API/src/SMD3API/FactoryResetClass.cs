/*
 * Holds only the LOADFD mnemonic. SMD3.FactoryReset sends it directly, since this class has no
 * send/receive callback of its own.
 */
namespace SMD3API
{
    public class FactoryResetClass
    {
        public string Mnemonic
        {
            get
            {
                return "LOADFD";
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
