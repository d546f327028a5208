// Stand-in for the EasyModbus library (not served here): only the members that 002's Upsilon20API calls.
// Modbus RTU over System.IO.Ports.SerialPort (unit 1, CRC-16/Modbus low byte first) and the register
// converters, with register[0] holding the low 16-bit word. Any failure throws an Exception.
using System;
using System.IO.Ports;
using System.Text;

namespace EasyModbus
{
    public class ModbusClient
    {
        public enum RegisterOrder { LowHigh = 0, HighLow = 1 }

        private SerialPort port;

        public string SerialPort { get; set; }
        public Parity Parity { get; set; } = Parity.Even;
        public int Baudrate { get; set; } = 9600;
        public StopBits StopBits { get; set; } = StopBits.One;
        public int ConnectionTimeout { get; set; } = 1000;
        public byte UnitIdentifier { get; set; } = 1;

        public void Connect()
        {
            port?.Close();
            port = new SerialPort(SerialPort, Baudrate, Parity, 8, StopBits) { ReadTimeout = ConnectionTimeout, WriteTimeout = ConnectionTimeout };
            port.Open();
        }

        /// <summary>
        /// This stub sends any starting address and quantity as asked, whereas EasyModbus throws an
        /// ArgumentException for a starting address above 65535 or more than 2000 coils (125 for
        /// the register reads).
        /// </summary>
        public bool[] ReadCoils(int startingAddress, int quantity)
        {
            byte[] data = Transact(1, Request(startingAddress, quantity));
            bool[] result = new bool[quantity];
            for (int i = 0; i < quantity; i++)
                result[i] = (data[1 + i / 8] & (1 << (i % 8))) != 0;
            return result;
        }

        public int[] ReadHoldingRegisters(int startingAddress, int quantity) => ReadRegisters(3, startingAddress, quantity);

        public int[] ReadInputRegisters(int startingAddress, int quantity) => ReadRegisters(4, startingAddress, quantity);

        public void WriteSingleCoil(int startingAddress, bool value) => Transact(5, Request(startingAddress, value ? 0xFF00 : 0));

        public void WriteSingleRegister(int startingAddress, int value) => Transact(6, Request(startingAddress, value));

        public void WriteMultipleCoils(int startingAddress, bool[] values)
        {
            byte[] bits = new byte[(values.Length + 7) / 8];
            for (int i = 0; i < values.Length; i++)
                if (values[i]) bits[i / 8] |= (byte)(1 << (i % 8));
            Transact(15, Concat(Request(startingAddress, values.Length), new[] { (byte)bits.Length }, bits));
        }

        public void WriteMultipleRegisters(int startingAddress, int[] values)
        {
            byte[] words = new byte[values.Length * 2];
            for (int i = 0; i < values.Length; i++)
            {
                words[2 * i] = (byte)(values[i] >> 8);
                words[2 * i + 1] = (byte)values[i];
            }
            Transact(16, Concat(Request(startingAddress, values.Length), new[] { (byte)words.Length }, words));
        }

        private int[] ReadRegisters(byte function, int startingAddress, int quantity)
        {
            byte[] data = Transact(function, Request(startingAddress, quantity));
            int[] result = new int[quantity];
            for (int i = 0; i < quantity; i++)
                result[i] = (data[1 + 2 * i] << 8) | data[2 + 2 * i];
            return result;
        }

        private static byte[] Request(int address, int value) => new[] { (byte)(address >> 8), (byte)address, (byte)(value >> 8), (byte)value };

        private static byte[] Concat(params byte[][] parts)
        {
            int length = 0, at = 0;
            foreach (byte[] p in parts) length += p.Length;
            byte[] all = new byte[length];
            foreach (byte[] p in parts) { Buffer.BlockCopy(p, 0, all, at, p.Length); at += p.Length; }
            return all;
        }

        // Sends one RTU frame and returns the reply's data (the bytes after the function code, CRC removed).
        private byte[] Transact(byte function, byte[] payload)
        {
            if (port == null || !port.IsOpen) throw new InvalidOperationException("Serial port not opened");
            byte[] frame = WithCrc(Concat(new[] { UnitIdentifier, function }, payload));
            port.DiscardInBuffer();
            port.Write(frame, 0, frame.Length);

            byte[] head = ReadExactly(2);
            if (head[0] != UnitIdentifier) throw new Exception("Modbus reply from another unit");
            byte[] body;
            if ((head[1] & 0x80) != 0) body = ReadExactly(3);
            else if (function <= 4)
            {
                byte count = ReadExactly(1)[0];
                body = Concat(new[] { count }, ReadExactly(count + 2));
            }
            else body = ReadExactly(6);
            byte[] reply = Concat(head, body);
            // A bad CRC throws a plain Exception in this stub, whereas EasyModbus throws its own
            // CRCCheckFailedException.
            if (Crc(reply, reply.Length - 2) != (reply[reply.Length - 2] | reply[reply.Length - 1] << 8))
                throw new Exception("Modbus CRC check failed");
            // Every exception code throws a plain Exception in this stub, whereas EasyModbus
            // throws its own exception types, such as FunctionCodeNotSupportedException for code
            // 1.
            if ((head[1] & 0x80) != 0) throw new Exception("Modbus exception code " + body[0]);
            byte[] data = new byte[reply.Length - 4];
            Buffer.BlockCopy(reply, 2, data, 0, data.Length);
            return data;
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
                read += port.Read(buffer, read, count - read);
            return buffer;
        }

        private static byte[] WithCrc(byte[] frame)
        {
            int crc = Crc(frame, frame.Length);
            return Concat(frame, new[] { (byte)crc, (byte)(crc >> 8) });
        }

        private static int Crc(byte[] data, int length)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }

        public static float ConvertRegistersToFloat(int[] registers)
        {
            if (registers.Length != 2) throw new ArgumentException("Input Array length invalid - Array langth must be '2'");
            return BitConverter.ToSingle(BitConverter.GetBytes(ConvertRegistersToInt(registers)), 0);
        }

        public static int[] ConvertFloatToRegisters(float value) => ConvertIntToRegisters(BitConverter.ToInt32(BitConverter.GetBytes(value), 0));

        public static int ConvertRegistersToInt(int[] registers)
        {
            if (registers.Length != 2) throw new ArgumentException("Input Array length invalid - Array langth must be '2'");
            return (registers[0] & 0xFFFF) | (registers[1] << 16);
        }

        public static int[] ConvertIntToRegisters(int value) => new[] { value & 0xFFFF, (value >> 16) & 0xFFFF };

        public static int[] ConvertIntToRegisters(int value, RegisterOrder registerOrder)
        {
            int[] registers = ConvertIntToRegisters(value);
            return registerOrder == RegisterOrder.LowHigh ? registers : new[] { registers[1], registers[0] };
        }

        public static double ConvertRegistersToDouble(int[] registers)
        {
            if (registers.Length != 4) throw new ArgumentException("Input Array length invalid - Array langth must be '4'");
            long bits = 0;
            for (int i = 3; i >= 0; i--) bits = (bits << 16) | (uint)(registers[i] & 0xFFFF);
            return BitConverter.Int64BitsToDouble(bits);
        }

        public static int[] ConvertDoubleToRegisters(double value)
        {
            long bits = BitConverter.DoubleToInt64Bits(value);
            return new[] { (int)(bits & 0xFFFF), (int)((bits >> 16) & 0xFFFF), (int)((bits >> 32) & 0xFFFF), (int)((bits >> 48) & 0xFFFF) };
        }

        public static string ConvertRegistersToString(int[] registers, int offset, int stringLength)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < stringLength / 2; i++)
            {
                text.Append((char)(registers[offset + i] & 0xFF));
                text.Append((char)((registers[offset + i] >> 8) & 0xFF));
            }
            return text.ToString();
        }
    }
}
