/*
 * Reads one register at address 26 from the FC04 Modbus table through a read callback passed to
 * the constructor. DataAddress and RegisterCount give the location, and CheckErrors makes the call
 * and takes the first register returned.
 */
namespace Upsilon20API
{
    public class ErrorCheck //Error Check Register
    {
        private readonly ReadModbusCallback _ReadModbusCallback;

        public ErrorCheck(ReadModbusCallback readModbusCallback)
        {
            _ReadModbusCallback = readModbusCallback;
        }

        public delegate int[] ReadModbusCallback(int DataAddress, ModbusTables table, int RegisterCount);

        public int DataAddress
        {
            get
            {
                return 26;
            }
        }

        public int RegisterCount
        {
            get
            {
                return 1;
            }
        }

        public int CheckErrors()
        {
            int response = _ReadModbusCallback(DataAddress, ModbusTables.FC04, RegisterCount)[0];
            return 0;

        }
    }
}
