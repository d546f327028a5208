/*
 * Holds only the LP mnemonic and an emulated default polarity of Active_High.
 */
namespace SMD3API
{
    public class LimitsPolarityClass
    {
        public string Mnemonic { get => "LP"; }
        public Polarity EmulatedValueDefault { get => Polarity.Active_High; }

    }
}
