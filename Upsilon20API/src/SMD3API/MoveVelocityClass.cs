/*
 * Holds the RUNV mnemonic and a settable emulated string whose default is "+".
 */
namespace SMD3API
{
    public class MoveVelocityClass
    {
        public string Mnemonic { get => "RUNV"; }

        public string EmulatedValueDefault { get => "+"; }
        public string EmulatedValue { get; set; }
    }
}
