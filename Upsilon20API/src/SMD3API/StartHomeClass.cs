/*
 * Holds the RUNH command mnemonic with "+" as its default emulated value, and keeps a settable
 * emulated value that starts as null and is only stored and returned.
 */
namespace SMD3API
{
    public class StartHomeClass //RUNH
    {
        private string emulatedValue;

        public string Mnemonic
        {
            get
            {
                return "RUNH";
            }
        }

        public string EmulatedValueDefault
        {
            get
            {
                return "+";
            }
        }

        public string EmulatedValue
        {
            get { return emulatedValue; }
            set { emulatedValue = value; }
        }
    }
}
