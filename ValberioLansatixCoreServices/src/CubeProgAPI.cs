/*
 * Drives a native programming wrapper to connect to a DFU device, erase it, download and verify a
 * file, and start execution at 0x08000000. The constructor must run before any other call: it sets
 * the loader path, registers the display callbacks and sets the verbosity level. The wrapper's log
 * and progress callbacks come back through the private callback methods and are forwarded to the
 * static OnNewLogMessage and OnNewProgressMessage delegates. The verbosity level and both
 * delegates are static, so they are shared by every instance, and each new instance resets the
 * level.
 */
using System;
using System.Linq;

namespace Valberio.Lansatix.Core.Services
{
    public class CubeProgAPI
    {
        /// <summary>
        /// Shared by all instances; while it is null, forwarded messages are dropped.
        /// </summary>
        public static LogMessageCallback OnNewLogMessage;
        public static LogProgressCallback OnNewProgressMessage;


        public enum MSGTYPE{
            Normal,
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

        public delegate void LogMessageCallback(MSGTYPE mtype, string msg);
        public delegate void LogProgressCallback(int index, int size);


        // From CubeProgramMMessageInfoCallback, 
        public displayCallBacks dc;//struct callbacks for messages and progress bar


        // Defines the verbosity level
        private static cubeProgrammerVerbosityLevel verbosityLevel;
        

        // From STMCubeProgrammer_API.h 
        private enum verbosity
        {
            VERBOSITY_LEVEL_0 = 0,
            VERBOSITY_LEVEL_1 = 1,
            VERBOSITY_LEVEL_2 = 2,
            VERBOSITY_LEVEL_3 = 3
        };

        //Constructor of the CubeProg Class
        public CubeProgAPI()
        {
            // Resolves the loader folder relative to the application's base directory, not the
            // current working directory.
            CubeProgWrapper_API.setLoadersPath(AppDomain.CurrentDomain.BaseDirectory + "stm32cubeprg/bin/");

            //Initialize the struct callbacks for messages and progress bar
            dc = new displayCallBacks
            {
                initProgressBar = InitProgressBarCallback,
                logMessage = WrapperLogMessageCallback,
                loadBar = LoadBarCallback
            };

            // Stored in the static field that WrapperLogMessageCallback reads, and passed to the
            // wrapper as an int below.
            verbosityLevel = cubeProgrammerVerbosityLevel.CUBEPROGRAMMER_VER_LEVEL_ONE;

            //Call API to set the callbacks for message and progress bar display
            CubeProgWrapper_API.setDisplayCallbacks(dc);

            //Call API to set the verbosity level for message display
            CubeProgWrapper_API.setVerbosityLevel((int) verbosityLevel);

        }

        /**********************************************
            API functions 
        **********************************************/
        public int Execute()
        {
            // Uses the same address that EraseDownloadAndVerify writes to.
            return  CubeProgWrapper_API.execute(0x08000000);
        }

        /// <summary>
        /// Retries Connect every 20 ms until it succeeds or the timeout passes. Because the loop is
        /// a do-while, a zero timeout still makes one attempt, and the total time can exceed the
        /// timeout by one attempt plus one sleep.
        /// </summary>
        public bool Connect(TimeSpan timeout)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            do
            {
                if (Connect())
                {
                    return true;
                }
                System.Threading.Thread.Sleep(20);
            } while (sw.Elapsed < timeout);
            return false;
        }

        public bool Connect()
        {
            // Only the first listed device is used. An empty list returns false without attempting
            // a connection.
            dfuDeviceInfo[] devInfo = CubeProgWrapper_API.getDfuDeviceList();
            if (devInfo.Count() < 1) return false;
           
            int nErr = CubeProgWrapper_API.connectDfuBootloader(devInfo[0].usbIndex);
          
                       
            // Success needs both a zero status and a confirmed connection.
            if (nErr != 0 || !IsConnected()) return false;
            return true;
        }
        public void Disconnect()
        {
            CubeProgWrapper_API.disconnect();
        }
        public int EraseDownloadAndVerify(string path)
        {
            // Returns the wrapper's status unchanged. Unlike MassErase, it does not check the
            // connection first.
            return CubeProgWrapper_API.downloadFile(path, 0x08000000, 0, 1, "");
        }
        public bool MassErase()
        {
            // Any nonzero status from the erase is reported as false.
            if (!IsConnected()) return false;
            int res = CubeProgWrapper_API.massErase();
            if (res != 0) return false;
                     
            return true;
        }
        public bool IsConnected()
        {
            // Only the value 1 counts as connected.
            int target = CubeProgWrapper_API.checkDeviceConnection();
            if (target != 1) return false;
            return true;
        }
        private static void InitProgressBarCallback()
        {
           
            return;
        }
        private void WrapperLogMessageCallback(int msgType, string str)
        {

            // Non-verbose messages are always passed on, verbose ones depend on the verbosity level
            if (msgType != (int)MSGTYPE.Verbosity_1 &&
                msgType != (int)MSGTYPE.Verbosity_2 &&
                msgType != (int)MSGTYPE.Verbosity_3 ||
                msgType == (int)MSGTYPE.Verbosity_1 && verbosityLevel >= cubeProgrammerVerbosityLevel.CUBEPROGRAMMER_VER_LEVEL_ONE ||
                msgType == (int)MSGTYPE.Verbosity_2 && verbosityLevel >= cubeProgrammerVerbosityLevel.CUBEPROGRAMMER_VER_LEVEL_TWO ||
                msgType == (int)MSGTYPE.Verbosity_3 && verbosityLevel == cubeProgrammerVerbosityLevel.CUBEPROGRAMMER_VER_LEVEL_DEBUG)
            {
               
                // Any code outside 6 to 8 passes the filter and is cast without a range check.
                if (OnNewLogMessage != null) OnNewLogMessage((MSGTYPE) msgType, str);

            }


        }

        public generalInf GetDfuInfo()
        {
            return CubeProgWrapper_API.getDeviceGeneralInf();
        }

        public dfuDeviceInfo[] GetDFUDevices()
        {
            return CubeProgWrapper_API.getDfuDeviceList();
        }

        private static void LoadBarCallback(int x, int n)
        {
            // Forwards the progress index and size unchanged.
            if (OnNewProgressMessage != null ) OnNewProgressMessage(x, n);
        }


    }
}
