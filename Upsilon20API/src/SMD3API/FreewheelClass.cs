/*
 * Reads and writes the F setting as a Freewheel enum value through SMD3's send/receive callback.
 * Read takes the integer before any '(' in the first returned field. Write sends the enum's
 * integer, maps ERR codes in the reply to separate exception types, then checks the echo.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SMD3API
{
    public class FreewheelClass
    {
        public delegate string[] SendReceiveCallback(string mnemonic, string[] arguments);

        private readonly SendReceiveCallback _SendReceive;

        public FreewheelClass(SendReceiveCallback sendReceive)
        {
            _SendReceive = sendReceive;
        }

        protected string Mnemonic
        {
            get
            {
                return "F";
            }
        }

        public Freewheel EmulatedValueDefault
        {
            get
            {
                return Freewheel.Normal_Operation;
            }
        }

        public Freewheel Read()
        {
            int response;
            String[] args = _SendReceive(Mnemonic, new string[0]);
            if (args[0].Contains("ERR"))
            {
                throw new InvalidDataException(String.Join(",", args));
            }
            // For a reply such as 2(text) only 2 is parsed, and a reply without '(' is parsed
            // whole. The cast to Freewheel does not check that the number names a defined member.
            int brace = args[0].IndexOf('(');
            if (brace != -1)
            {
                response = Convert.ToInt32(args[0].Substring(0, brace), CultureInfo.InvariantCulture);
            }
            else
            {
                response = Convert.ToInt32(args[0], CultureInfo.InvariantCulture);
            }
            return (Freewheel)response;
        }

        public void Write(Freewheel value)
        {
            // ERR -2 and ERR -1 are tested before the plain ERR case so that each gets its own
            // exception type. The echo must be a bare integer equal to the enum's value.
            String[] args = _SendReceive(Mnemonic, new string[] {Convert.ToInt32(value).ToString()});

            if (args.Length != 0)
            {
                if (args[0].Contains("ERR -2"))
                {
                    throw new InvalidDataException(String.Join(",", args));
                }
                else if (args[0].Contains("ERR -1"))
                {
                    throw new InvalidOperationException(String.Join(",", args));
                }
                else if (args[0].Contains("ERR"))
                {
                    throw new Exception(String.Join(",", args));
                }
                else if (Convert.ToInt32(args[0], CultureInfo.InvariantCulture) != (int)value)
                {
                    throw new DataMissmatchException();
                }
            }
        }
    }
}
