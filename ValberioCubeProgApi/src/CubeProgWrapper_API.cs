using System;
using System.Runtime.InteropServices;


namespace Valberio.CubeProgApi_1
{
    public class CubeProgWrapper_API
    {
        private const string DllPath = @"STM32CubeProgrammer\api\lib\CubeProgrammer_API.dll";
 
        /*  LOAD DLL */

        #region Function (STM32CubeProgAPISTT32CubeProgAPIDLL_API Class)
        /* get_DFU_DEVICE_LIST on Cube Programmer API call->  
         * extern "C" CPROGAPI_API int __cdecl getDfuDeviceList(DFU_DEVICE_INFO** dfuList).
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        private static extern int getDfuDeviceList(out IntPtr dfuList);

        /* Establish_DFU_CONNECTION on Cube Programmer API call-> 
         * extern "C" CPROGAPI_API int __stdcall connectDfuBootloader(char* usbIndex)
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.StdCall)]
        public static extern int connectDfuBootloader(
          [MarshalAs(UnmanagedType.LPStr)] string usbIndex
        );

        /* SET Display CALLBACKS on Cube Programmer API call->  
         * extern "C" CPROGAPI_API void __stdcall setDisplayCallbacks(displayCallBacks c)
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void 
            setDisplayCallbacks(
               [MarshalAs(UnmanagedType.Struct)]
                displayCallBacks c
            );

        /* SET verbosity_level of Cube Programmer API call->  
         * extern "C" CPROGAPI_API void __cdecl setVerbosityLevel(int level);
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setVerbosityLevel(int level);

        /* GET device connection variable from Cube Programmer API call->  
         * extern "C" CPROGAPI_API int __cdecl checkDeviceConnection();
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int checkDeviceConnection();

        /* DOWNLOAD file on Cube Programmer API call->  extern "C" CPROGAPI_API int __cdecl downloadFile(char* filePath, unsigned long address, 
         *                                                  int skipErase, int verify, char* binPath);
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern cubeProgrammerError
             downloadFile(
              [MarshalAs(UnmanagedType.LPWStr)]
              string filePath,
              UInt32 address,
              UInt32 skipErase,
              UInt32 verify,
              [MarshalAs(UnmanagedType.LPWStr)]
              string      binPath
          );

        /* EXECUTE from given address on Cube Programmer API call->  extern "C" CPROGAPI_API int __cdecl execute(int address)
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int execute(UInt32 address);


        /* Stm32 family MASS ERASE on Cube Programmer API call->  extern "C" CPROGAPI_API int __cdecl massErase()
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int  massErase();


        /* Stm32 family READ UNPROTECT on Cube Programmer API call->  extern "C" CPROGAPI_API int __cdecl readUnprotect()
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int readUnprotect();

        /* Return GET TARGET INTERFACE TYPE  on Cube Programmer API call-> extern "C" CPROGAPI_API int __cdecl getTargetInterfaceType()
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int getTargetInterfaceType();

        /* Opens an HEX or bin file using its path on Cube Programmer API call->  "extern "C" CPROGAPI_API FileHandle __cdecl fileOpen(char* filePath) "
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fileOpen(
          [MarshalAs(UnmanagedType.LPWStr)]
          string filePath
        );

        /* DISCONNECT from target on Cube Programmer API call->  extern "C" CPROGAPI_API void __cdecl disconnect()
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void disconnect();

        /* DELETE INTERFACE LIST on Cube Programmer API call-> extern "C" CPROGAPI_API void __cdecl deleteInterfaceList()
         */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void deleteInterfaceList();

        /* SET LOADER PATH PATH on Cube Programmer API call-> extern "C" CPROGAPI_API void setLoadersPath(char * path) {
         */
        [DllImport(DllPath,
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl
            )]
        public static extern void
            setLoadersPath(
              [MarshalAs(UnmanagedType.LPStr)]
              string path
            );

        /* DELETE LOADER PATH on Cube Programmer API call-> extern "C" CPROGAPI_API void deleteLoaders()
        */
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern void deleteLoaders();
        #endregion
        #region Class Function (STM32CubeProgAPISTT32CubeProgAPIDLL_API Class)

        /* Returns array of DFU Device Information structure present inside the STM32CubeProgrammer_API.dll.
        *  To get structure DFU Device see -> dfuDeviceInfo.
       */
        public static dfuDeviceInfo[] getDfuDeviceList()
        {
            IntPtr arrayPtr;
            int length = getDfuDeviceList(out arrayPtr);
            var devices = MarshalStructArray<dfuDeviceInfo>(arrayPtr, length);
            deleteInterfaceList();
            return devices;
        }

        /* MarshalStructArray it's a function to read memory address wich contain, inside, DFU_DEVICE_LIST array structure on stm32 programmer_API
         * It's default call by the call stack -> getDfuDeviceList()
         */
        private static T[] MarshalStructArray<T>(IntPtr value, Int32 length)
        {
            T[] array = new T[length];
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = (T)Marshal.PtrToStructure(IntPtr.Add(value, i * size), typeof(T));
            }
            return array;
        }
        #endregion
    }
}
