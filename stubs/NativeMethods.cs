// Stand-in for the Windows calls of src/NativeMethods.cs, compiled in its place off Windows: the driver is the file
// named after its link beside the exe, a token carries a session id, and CreateProcessAsUser starts a child process.
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace VersaPadService
{
    internal static class NativeMethods
    {
        private const int ERROR_FILE_NOT_FOUND = 2;
        private const int ERROR_INVALID_HANDLE = 6;

        private static ConcurrentDictionary<IntPtr, object> m_handles = new ConcurrentDictionary<IntPtr, object>();
        private static int m_lastHandle;

        public static IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes,
            uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, lpFileName.Substring(lpFileName.LastIndexOf('\\') + 1));
            if (!File.Exists(path))
            {
                Fail(ERROR_FILE_NOT_FOUND);
                return new IntPtr(-1);
            }
            return Open(path);
        }

        public static bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, byte[] lpInBuffer, uint nInBufferSize,
            byte[] lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned, IntPtr lpOverlapped)
        {
            lpBytesReturned = 0;
            string path = Find(hDevice) as string;
            if (path == null)
                return Fail(ERROR_INVALID_HANDLE);
            string input = lpInBuffer == null ? "" : BitConverter.ToString(lpInBuffer, 0, (int)nInBufferSize).Replace("-", "");
            File.AppendAllText(path, "0x" + dwIoControlCode.ToString("X") + " " + input + Environment.NewLine);
            return true;
        }

        public static bool CloseHandle(IntPtr hObject)
        {
            object target;
            if (!m_handles.TryRemove(hObject, out target))
                return Fail(ERROR_INVALID_HANDLE);
            (target as IDisposable)?.Dispose();
            return true;
        }

        public static IntPtr GetCurrentProcess()
        {
            return new IntPtr(-1);
        }

        public static bool OpenProcessToken(IntPtr ProcessHandle, uint DesiredAccess, out IntPtr TokenHandle)
        {
            // LocalSystem runs in session 0.
            TokenHandle = Open(0);
            return true;
        }

        public static bool DuplicateTokenEx(IntPtr hExistingToken, uint dwDesiredAccess, ref SECURITY_ATTRIBUTES lpTokenAttributes,
            SECURITY_IMPERSONATION_LEVEL ImpersonationLevel, TOKEN_TYPE TokenType, out IntPtr phNewToken)
        {
            phNewToken = Open(Find(hExistingToken));
            return true;
        }

        public static bool SetTokenInformation(IntPtr TokenHandle, int TokenInformationClass, ref int TokenInformation, int TokenInformationLength)
        {
            m_handles[TokenHandle] = TokenInformation;
            return true;
        }

        public static bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, string lpCommandLine,
            ref SECURITY_ATTRIBUTES lpProcessAttributes, ref SECURITY_ATTRIBUTES lpThreadAttributes, bool bInheritHandles,
            uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation)
        {
            lpProcessInformation = new PROCESS_INFORMATION();
            Process process;
            try
            {
                process = Process.Start(new ProcessStartInfo(lpApplicationName, lpCommandLine) { UseShellExecute = false });
            }
            catch (Win32Exception e)
            {
                return Fail(e.NativeErrorCode);
            }
            lpProcessInformation.hProcess = Open(process);
            lpProcessInformation.dwProcessId = process.Id;
            return true;
        }

        private static IntPtr Open(object target)
        {
            IntPtr handle = new IntPtr(Interlocked.Increment(ref m_lastHandle));
            m_handles[handle] = target;
            return handle;
        }

        private static object Find(IntPtr handle)
        {
            object target;
            m_handles.TryGetValue(handle, out target);
            return target;
        }

        /// <summary>
        /// Sets the error that Marshal.GetLastWin32Error reads.
        /// </summary>
        private static bool Fail(int error)
        {
            typeof(Marshal).GetMethod("SetLastWin32Error", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { error });
            return false;
        }
    }
}
