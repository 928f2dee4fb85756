/*
 * Plain enums, a session-change callback type and sequential-layout structs that mirror Win32
 * token, security and process-start types for native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace VersaPadService
{
    internal enum LogType
    {
        DEBUG,
        ERROR,
        /// <summary>
        /// INFO is pinned to 3, so no member has the value 2.
        /// </summary>
        INFO = 3,
    }

    public delegate void ServiceSessionChangeDelegate(System.ServiceProcess.SessionChangeReason reason);

    [Flags]
    public enum TOKEN_TYPE
    {
        TokenPrimary = 1,
        TokenImpersonation
    }

    [Flags]
    public enum SECURITY_IMPERSONATION_LEVEL
    {
        SecurityAnonymous,
        SecurityIdentification,
        SecurityImpersonation,
        SecurityDelegation
    }

    [Flags]
    public enum EMethod : uint
    {
        Buffered = 0,
        InDirect,
        OutDirect,
        Neither
    }

    public struct LUID
    {
        public uint LowPart;
        public int HighPart;
    }

    public struct LUID_AND_ATTRIBUTES
    {
        public LUID Luid;
        public int Attributes;
    }

    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public struct SECURITY_ATTRIBUTES
    {
        /// <summary>
        /// Win32 expects the structure's byte size here before the struct is passed.
        /// </summary>
        public int nLength;
        public IntPtr lpSecurityDescriptor;
        public int bInheritHandle;
    }
    internal struct PROCESS_INFORMATION
    {
        public IntPtr hProcess;
        public IntPtr hThread;
        public int dwProcessId;
        public int dwThreadId;
    }

    /// <summary>
    /// The Unicode char set marshals each string field as a pointer to UTF-16 text, which matches
    /// the wide-character API form.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct STARTUPINFO
    {
        /// <summary>
        /// Win32 reads cb as the structure's size in bytes, so callers set it before use.
        /// </summary>
        public int cb;
        public string lpReserved;
        public string lpDesktop;
        public string lpTitle;
        public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
        public short wShowWindow, cbReserved2;
        public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
    }
}
