using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Valberio.Lansatix.Core.Services
{
    public class CubeProgWrapper_API
    {
        private const string path = "stm32cubeprg\\bin\\CubeProgrammer_API.dll";

        #region DLL_NATIVE_IMPORT_FUNCTIONS
        [DllImport(path, EntryPoint = "getDfuDeviceList", CallingConvention = CallingConvention.Cdecl)]
        private static extern int getDfuDeviceList(out IntPtr dfuList);

        [DllImport(path, CallingConvention = CallingConvention.StdCall)]
        public static extern int connectDfuBootloader([MarshalAs(UnmanagedType.LPStr)] string usbIndex);

        // marshal struct as struct
        [DllImport(path, EntryPoint = "setDisplayCallbacks", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setDisplayCallbacks([MarshalAs(UnmanagedType.Struct)]  displayCallBacks c);


        [DllImport(path, EntryPoint = "setVerbosityLevel", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setVerbosityLevel(int level);

        [DllImport(path, EntryPoint = "checkDeviceConnection", CallingConvention = CallingConvention.Cdecl)]
        public static extern int checkDeviceConnection();

        [DllImport(path, EntryPoint = "getDeviceGeneralInf", CallingConvention = CallingConvention.Cdecl)]
        public static extern generalInf getDeviceGeneralInf();


        [DllImport(path, EntryPoint = "downloadFile", CallingConvention = CallingConvention.Cdecl)]
        public static extern int downloadFile([MarshalAs(UnmanagedType.LPWStr)] string filePath, uint address, uint skipErase, uint verify, [MarshalAs(UnmanagedType.LPWStr)] string binPath);


        [DllImport(path, EntryPoint = "execute", CallingConvention = CallingConvention.Cdecl)]
        public static extern int execute(uint address);


            /*Mass erase*/
        [DllImport(path, EntryPoint = "massErase", CallingConvention = CallingConvention.Cdecl)]
        public static extern int massErase();

        [DllImport(path, EntryPoint = "readUnprotect", CallingConvention = CallingConvention.Cdecl)]
        public static extern int readUnprotect();
         

        [DllImport(path, EntryPoint = "getTargetInterfaceType", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getTargetInterfaceType();

        [DllImport(path, EntryPoint = "fileOpen", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fileOpen([MarshalAs(UnmanagedType.LPWStr)] string filePath);

        
        [DllImport(path, EntryPoint = "disconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern void disconnect();

        [DllImport(path, EntryPoint = "deleteInterfaceList", CallingConvention = CallingConvention.Cdecl)]
        public static extern void deleteInterfaceList();

        [DllImport(path, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void setLoadersPath([MarshalAs(UnmanagedType.LPStr)] string path);

        [DllImport(path, EntryPoint = "deleteLoaders", CallingConvention = CallingConvention.Cdecl)]
        public static extern void deleteLoaders();
        #endregion
        #region NICE_WRAPPERS_PROVIDED_BY_CS
        //BTW Returning IntPtr is wrong, since it converts from signle pointer to ** ptr

        public static dfuDeviceInfo[] getDfuDeviceList()
        {
            IntPtr dfuList;
            int devNum = getDfuDeviceList(out dfuList);
            var devices = MarshalStructArray<dfuDeviceInfo>(dfuList, devNum);
            deleteInterfaceList();
            return devices;
        }

        private static T[] MarshalStructArray<T>(IntPtr value, int length)
        {
            var array = new T[length];
            int size = Marshal.SizeOf(typeof(T));

            for (int i = 0; i < array.Length; i++)
            {
                array[i] = (T)Marshal.PtrToStructure(IntPtr.Add(value, i * size), typeof(T));                
            }

            return array;
        }
        
        #endregion






    }

    // from STMCubeProgrammer_API.h 
    public struct dfuDeviceInfo
    {
        //! Index of the usb port the DFU device is connected to
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string usbIndex;

        //! Number of the bus the USB port is on
        public int busNumber;

        //! Address of the USB port in the bus
        public int addressNumber;

        //! The product ID. It contains the device name, series, and and version
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string productId;

        //! The serial number of the device
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string serialNumber;

        //! The USB version of the device
        public UInt32 dfuVersion;
    }

    // from STMCubeProgrammer_API.h 
    public struct generalInf
    {
        //! Device ID
        public UInt16 deviceId;
        //! Flash size
        public Int32 flashSize;
        //! Bootloader version
        public Int32 bootloaderVersion;
        //! Device type
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string type;
        //! CPU type
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string cpu;
        //! Device name
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string name;
        //! Series type
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string series;
        //! Device description
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 150)]
        public string description;
        //! Revision ID
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string revisionId;
        //! Board name
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string board;

    }

    // from STMCubeProgrammer_API.h 
    public enum cubeProgrammerError
    {
        /**************************/
        /*Connection */
        /**************************/
        CUBEPROGRAMMER_NO_ERROR = 0,
        CUBEPROGRAMMER_ERROR_NOT_CONNECTED = -1,
        CUBEPROGRAMMER_ERROR_NO_DEVICE = -2, // no device detected
        CUBEPROGRAMMER_ERROR_CONNECTION = -3, // problem in the connection
        /**************************/
        /*File*/
        /**************************/
        CUBEPROGRAMMER_ERROR_NO_FILE = -4, // no file to open
        CUBEPROGRAMMER_ERROR_NOT_SUPPORTED = -5, // not supported feature by the device
        CUBEPROGRAMMER_ERROR_INTERFACE_NOT_SUPPORTED = -6, // selected interface is not supported for target

        CUBEPROGRAMMER_ERROR_NO_MEM = -7,	// Memory not enough
        CUBEPROGRAMMER_ERROR_WRONG_PARAM = -8,	// Problems with function passed parameter(s)
        CUBEPROGRAMMER_ERROR_READ_MEM = -9,	// read failed
        CUBEPROGRAMMER_ERROR_WRITE_MEM = -10, //write failed
        CUBEPROGRAMMER_ERROR_ERASE_MEM = -11, //erase failed
        CUBEPROGRAMMER_ERROR_UNSUPPORTED_FILE_FORMAT = -12, //file format is not supported

        CUBEPROGRAMMER_ERROR_REFRESH_REQUIRED = -13, // Problems during data refresh
        CUBEPROGRAMMER_ERROR_NO_SECURITY = -14, // Security features not supported
        CUBEPROGRAMMER_ERROR_CHANGE_FREQ = -15, // In case of JTAG, ST-LINK probe frequency is not enough to connect to the device
        CUBEPROGRAMMER_ERROR_OTHER = -99	// Any Different Error

    };


    // from STMCubeProgrammer_API.h 
    internal enum cubeProgrammerVerbosityLevel
    {
        CUBEPROGRAMMER_VER_LEVEL_NONE = 0, // value : 0 no verbosity
        CUBEPROGRAMMER_VER_LEVEL_ONE = 1, // value : 1 verbosity level 1
        CUBEPROGRAMMER_VER_LEVEL_TWO = 2, // value : 2 verbosity level 2
        CUBEPROGRAMMER_VER_LEVEL_DEBUG = 3, // value : 3 verbosity level 3
        CUBEPROGRAMMER_NO_PROGRESS_BAR = 4 // value : 4 Unsigned chars no progress bar
    };

    // from CubeProgramMMessageInfoCallback, 
    public delegate void p_initProgressBar();
    public delegate void p_logMessage(int mmsgType, [MarshalAs(UnmanagedType.LPTStr)] string str);
    public delegate void p_loadBar(int x, int n);

    // from CubeProgramMMessageInfoCallback, 
    // The order of the members must match what the DLL functions expect
    public struct displayCallBacks
    {
        public p_initProgressBar initProgressBar;
        public p_logMessage logMessage;
        public p_loadBar loadBar;

    }
}
