using System;
using System.IO;
using System.Runtime.InteropServices;

namespace VersaPadService
{
    /// <summary>
    /// Touch handling on the service's session changes, and the tray copy that each session gets.
    /// </summary>
    internal static class Rotation
    {
        private static ILogger m_logger = new Logger(typeof(Rotation));

        private const uint IOCTL_USER_CHANGE = 0x801;
        private const uint MAXIMUM_ALLOWED = 0x02000000;
        private const int TokenSessionId = 12;

        /// <summary>
        /// Session of the console at start: 0 on XP, 1 later.
        /// </summary>
        public static int RootSessionID;

        public static void Init()
        {
            LoginDetection.Init();
            LoginDetection.LoginChangeEvent += OnLoginChange;
            LaunchDupSysTray(RootSessionID);
        }

        private static void OnLoginChange(ActiveUser user, UserChangeType type)
        {
            m_logger.Debug("Touch handling for", type, "of", user.UserName);
            VersaPadHandler.SendIOCTL(IOCTL_USER_CHANGE, BitConverter.GetBytes((int)type));
        }

        /// <summary>
        /// Starts a copy of the tray program in the given session under the service's LocalSystem token.
        /// </summary>
        public static void LaunchDupSysTray(int sessionId)
        {
            IntPtr token;
            IntPtr dupToken = IntPtr.Zero;
            SECURITY_ATTRIBUTES attributes = new SECURITY_ATTRIBUTES();
            attributes.nLength = Marshal.SizeOf(attributes);
            STARTUPINFO startupInfo = new STARTUPINFO();
            startupInfo.cb = Marshal.SizeOf(startupInfo);
            startupInfo.lpDesktop = @"winsta0\default";
            PROCESS_INFORMATION processInfo = new PROCESS_INFORMATION();
            string trayPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VersaPadSysTray.exe");

            string failedCall = null;
            if (!NativeMethods.OpenProcessToken(NativeMethods.GetCurrentProcess(), MAXIMUM_ALLOWED, out token))
                failedCall = "OpenProcessToken";
            else if (!NativeMethods.DuplicateTokenEx(token, MAXIMUM_ALLOWED, ref attributes,
                SECURITY_IMPERSONATION_LEVEL.SecurityIdentification, TOKEN_TYPE.TokenPrimary, out dupToken))
                failedCall = "DuplicateTokenEx";
            else if (!NativeMethods.SetTokenInformation(dupToken, TokenSessionId, ref sessionId, sizeof(int)))
                failedCall = "SetTokenInformation";
            else if (!NativeMethods.CreateProcessAsUser(dupToken, trayPath, null, ref attributes, ref attributes, false, 0,
                IntPtr.Zero, null, ref startupInfo, out processInfo))
                failedCall = "CreateProcessAsUser";

            if (failedCall != null)
                m_logger.Error(failedCall, "failed with error", Marshal.GetLastWin32Error(), "launching the tray copy in session", sessionId);
            else
                m_logger.Info("Tray copy launched in session", sessionId, "process id", processInfo.dwProcessId);

            foreach (IntPtr handle in new IntPtr[] { processInfo.hThread, processInfo.hProcess, dupToken, token })
            {
                if (handle != IntPtr.Zero)
                    NativeMethods.CloseHandle(handle);
            }
        }
    }
}
