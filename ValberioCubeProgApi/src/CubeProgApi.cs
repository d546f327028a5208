using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;


namespace Valberio.CubeProgApi_1
{
    public delegate void p_initProgressBar();
    public delegate void p_logMessage(int mmsgType, [MarshalAs(UnmanagedType.LPTStr)] string str);
    public delegate void p_loadBar(int x, int n);

    internal enum cubeProgrammerVerbosityLevel
    {
        // Suppress all debug information
        CUBEPROGRAMMER_VER_LEVEL_NONE = 0,
        // Replace default output with CubeProgrammer status messages
        CUBEPROGRAMMER_VER_LEVEL_ONE = 1,
        // Print all the sent commands and addresses
        CUBEPROGRAMMER_VER_LEVEL_TWO = 2,
        // Print all the received commands
        CUBEPROGRAMMER_VER_LEVEL_DEBUG = 3,
        // Don't display progress bar
        CUBEPROGRAMMER_NO_PROGRESS_BAR = 4,
    }
    public enum cubeProgrammerError
    {
        CUBEPROGRAMMER_NO_ERROR = 0,
        CUBEPROGRAMMER_ERROR_NOT_CONNECTED = -1,
        CUBEPROGRAMMER_ERROR_NO_DEVICE = -2,
        CUBEPROGRAMMER_ERROR_CONNECTION = -3,
        CUBEPROGRAMMER_ERROR_NO_FILE = -4,
        CUBEPROGRAMMER_ERROR_NOT_SUPPORTED = -5,
        CUBEPROGRAMMER_ERROR_INTERFACE_NOT_SUPPORTED = -6,
        CUBEPROGRAMMER_ERROR_NO_MEM = -7,
        CUBEPROGRAMMER_ERROR_WRONG_PARAM = -8,
        CUBEPROGRAMMER_ERROR_READ_MEM = -9,
        CUBEPROGRAMMER_ERROR_WRITE_MEM = -10,
        CUBEPROGRAMMER_ERROR_ERASE_MEM = -11,
        CUBEPROGRAMMER_ERROR_UNSUPPORTED_FILE_FORMAT = -12,
        CUBEPROGRAMMER_ERROR_REFRESH_REQUIRED = -13,
        CUBEPROGRAMMER_ERROR_NO_SECURITY = -14,
        CUBEPROGRAMMER_ERROR_CHANGE_FREQ = -15,

        CUBEPROGRAMMER_ERROR_OTHER = -99,
    }

    #region Strutcs
    public struct displayCallBacks {
      public p_initProgressBar initProgressBar;
      public p_logMessage logMessage;
      public p_loadBar loadBar;
    };

    public struct dfuDeviceInfo {
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
         public string   usbIndex;   /*!< contains the index of USB device */
         public Int32    busNumber;          /*!< contains the bus number of DFU device*/
         public Int32    addressNumber;      /*!< contains the address number of DFU device*/
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
         public string   productId;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
         public string   serialNumber;
      public UInt32   dfuVersion;         /*!< contains DFU device version*/
    };
    #endregion

    public class CubeProgApi
    {
        #region MessageCallback and logs (CubeProgApi Class)
        public enum MSGTYPE
        {
          Normal = 0,
          Info,
          GreenInfo,
          Title,
          Warning,
          Error,

          Verbosity_1,
          Verbosity_2,
          Verbosity_3,
          GreenInfoNoPopup,
          WarningNoPopup,
          ErrorNoPopup
        }

        public delegate void LogMessageCallback(CubeProgApi.MSGTYPE mtype, string msg);
        public LogMessageCallback OnNewLogMessage;

        private enum verbosity
        {
          VERBOSITY_LEVEL_0 = 0,
          VERBOSITY_LEVEL_1,
          VERBOSITY_LEVEL_2,
          VERBOSITY_LEVEL_3,
        };
        #endregion

        #region Progress bar callback and function (CubeProgApi Class)
        public delegate void LogProgressCallback(int index, int size);
        public static LogProgressCallback OnNewProgressMessage;
        #endregion

          private static displayCallBacks dc; 
          private static cubeProgrammerVerbosityLevel verbosityLevel;
          public CubeProgApi()
          {

          // LOADER PATH -> You can use this path if you want forced all CubeProgPath and memory structure available from your project dir.
          CubeProgWrapper_API.setLoadersPath("./STM32CubeProgrammer/api/lib");
              
          /* Every callback functions we deliver to CubeProg_api.cpp for display operation informations like WARNING, ERROR Log text message and Loading bar.
           * Loading bar (progress bar) work well with download operation also.
          */
          dc.initProgressBar = InitProgressBarCallback;
          dc.logMessage = WrapperLogMessageCallback;
          dc.loadBar = LoadBarCallback;
          
          /* CubeProgrammer verbosity like: verbose set to Debug, Minimal or Nothing */
          verbosityLevel = cubeProgrammerVerbosityLevel.CUBEPROGRAMMER_VER_LEVEL_ONE; 

          /* SET Display func(SetDisplayCallbacks). (define inside C/C++ Wrapper)
           * SET Callback func (cubeProgrammerVerbosityLevel verbosityLevel)
           */ 
          CubeProgWrapper_API.setDisplayCallbacks(dc);
          CubeProgWrapper_API.setVerbosityLevel((int)verbosityLevel);
         }

        /* ControlCallback that control the realize of connection from real usb device to stm32 wrapper API.
         * Return true if the connection is succeded without errors, false if is not.
         */
        public bool Connect(TimeSpan timeout)
        {
          Stopwatch s = new Stopwatch();
          // ControlConnection
          s.Start();
          do
          {
            if (Connect())
              return true;
            // SetTimeout
            System.Threading.Thread.Sleep(20);
          } while (s.Elapsed < timeout);
          return false;
        }

        /* Scan for the USB Descriptor List and its available descritpor to stm_32 API Connection.
         * find availabe USB Device Descriptor using a function defined from CubeProgWrapper_API.
         */
        public dfuDeviceInfo[] EnumerateDevices()
        {
          return CubeProgWrapper_API.getDfuDeviceList();
        }

        /* The main Function to realize the connection with usb device and stm_32 device in operation level.
         * It's returns true if the connection and bootloader operation is succeded, false if is not.
         */
        public bool Connect()
        {
          /* This call return the total number of device in USB entries */
          dfuDeviceInfo[] device_list = CubeProgWrapper_API.getDfuDeviceList();

          /* Control operation on available usb descriptor index values */
          if (device_list.Count() < 1)
          {
             Console.WriteLine($"Can't connect bootloader, no entries in DFU device list.");
             return false;
          }

          /* Call the stm_32 API cube programmer function to connect bootloader using it's index number.
           * We want connect to the first bootloader in the list.
           * We attach the output connection value to the connection result.
           */
          int op = CubeProgWrapper_API.connectDfuBootloader(device_list[0].usbIndex);
          
          // -> Control on connect operation with control variable.
          if (op == 0)
          {
          // If IsConnected() is successded returns true, otherwise false.
          return IsConnected();
          }
          // If operation failed do this
          else
          {
          Console.WriteLine($"{device_list.Count()} DFU device(s) were found, but connection to the first one failed");
          return false;
          }
        }

        /* Goes on the stm32 operation level call in order to break the connection. */
        public void Disconnect()
        {
          CubeProgWrapper_API.disconnect();
        }

        public bool EraseDownloadAndVerify(string path)
        { 
          /* Using advanced memory data acquisition function, using details like ->
              Address == data_base_Flash_address
              binPath == empyt string
          */             
          cubeProgrammerError op = CubeProgWrapper_API.downloadFile(path, 0x08000000, 0, 1, "");
          
          // If download file operation execute with success
          if (op == cubeProgrammerError.CUBEPROGRAMMER_NO_ERROR)
          {
            return true;
          }
          // If the download file operation crash with errors
          else
          {
            return false;
          }
        }

        // Runs the executable from an address
        public int Execute(UInt32 address = 0x08000000)
        { 
           return CubeProgWrapper_API.execute(address);
        }

        // Executes mass erase, clearing entire flash memory
        public bool MassErase()
        {
           if (!IsConnected())
             return false;

           // Get fully Mass erase operation from stm32 target wrapper API
           // (ERROR: Cannot perform mass erase with option bytes protection, see command (-readunprotect))
           int op = CubeProgWrapper_API.massErase();
           if(op == 0)
             return true;
           else
             return false;
        }

        // Check if stm32 hardware device (target) is connected with usb logic connection.
        public bool IsConnected()
        {
            return CubeProgWrapper_API.checkDeviceConnection() == 1;
        }


        #region Function Declare (CubeProgApi class)
        // See reference link -> https://stackoverflow.com/questions/5195713/which-is-the-correct-way-to-implement-a-callback/5196278#5196278
        
        // StructFunction as callbacks to define Progress Bar, Info, Alert and Error message on the CubeProgrammer API->
        static void InitProgressBarCallback()
        {
        }
        void WrapperLogMessageCallback(int msgType, string str)
        {
          // Message Type, define the message type of log and version verbosity operation
            if (!(msgType == (int)CubeProgApi.MSGTYPE.Verbosity_1
                || msgType == (int)CubeProgApi.MSGTYPE.Verbosity_2
                || msgType == (int)CubeProgApi.MSGTYPE.Verbosity_3)
                || (msgType == (int)CubeProgApi.MSGTYPE.Verbosity_1 && (int)verbosityLevel >= (int)verbosity.VERBOSITY_LEVEL_1)
                || (msgType == (int)CubeProgApi.MSGTYPE.Verbosity_2 && (int)verbosityLevel >= (int)verbosity.VERBOSITY_LEVEL_2)
                || (msgType == (int)CubeProgApi.MSGTYPE.Verbosity_3 && verbosityLevel == cubeProgrammerVerbosityLevel.CUBEPROGRAMMER_VER_LEVEL_DEBUG))
            {
                Console.WriteLine(str);
                OnNewLogMessage?.Invoke((CubeProgApi.MSGTYPE)msgType, str);
            }
        }
        static void LoadBarCallback(int x, int n)
        {
        // EXECUTE LOADBAR
        OnNewProgressMessage?.Invoke(x, n);
        }
        #endregion

    }
}
