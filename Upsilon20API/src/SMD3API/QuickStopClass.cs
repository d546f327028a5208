/*
 * Holds only the SSTOP mnemonic and an emulated default of 0.
 */
namespace SMD3API
{
    public class QuickStopClass
    {
        public string Mnemonic { get => "SSTOP"; }

        public int EmulatedValueDefault { get => 0; }
    }
}
