/*
 * Holds the RUNA mnemonic, a range of -8388607 to 8388607 from 2^23 − 1, and a settable emulated
 * value.
 */
using System;

namespace SMD3API
{
    public class MoveAbsoluteClass
    {
        public string Mnemonic { get => "RUNA"; }
        public int MaximumValue { get => Convert.ToInt32(Math.Pow(2, 23) - 1); }
        public int MinimumValue { get => -Convert.ToInt32((Math.Pow(2, 23) - 1)); }
        public int EmulatedValueDefault { get => 1; }
        public int EmulatedValue { get; set; }
    }
}
