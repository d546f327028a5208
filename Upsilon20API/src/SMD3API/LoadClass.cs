/*
 * Holds only the LOAD mnemonic and an emulated default of 1.
 */
namespace SMD3API
{
    public class LoadClass
    {
        public string Mnemonic { get => "LOAD";  }

        public int EmulatedValueDefault { get => 1; }
    }
}
