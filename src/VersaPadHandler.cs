using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace VersaPadService
{
    /// <summary>
    /// The link to the VersaPad driver: opens it and sends it IOCTLs.
    /// </summary>
    internal static class VersaPadHandler
    {
        private static ILogger m_logger = new Logger(typeof(VersaPadHandler));

        private const string DevicePath = @"\\.\VersaPad";
        private const uint FILE_DEVICE_UNKNOWN = 0x22;
        private const uint IOCTL_INIT_QUEUE = 0x800;
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint OPEN_EXISTING = 3;
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        private static IntPtr m_DeviceHandle;

        /// <summary>
        /// Opens the driver and has it initialise its circular input queue; a failure is logged.
        /// </summary>
        public static void Init()
        {
            m_DeviceHandle = NativeMethods.CreateFile(DevicePath, GENERIC_READ | GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            if (m_DeviceHandle == INVALID_HANDLE_VALUE)
            {
                m_logger.Error("CreateFile", DevicePath, "failed with error", Marshal.GetLastWin32Error());
                return;
            }
            m_logger.Info("Opened", DevicePath);
            SendIOCTL(IOCTL_INIT_QUEUE, null);
        }

        /// <summary>
        /// Sends the buffered IOCTL of the given function, with FlagSendingIOCTL set while it is in the driver.
        /// </summary>
        public static bool SendIOCTL(uint function, byte[] input)
        {
            uint code = (FILE_DEVICE_UNKNOWN << 16) | (function << 2) | (uint)EMethod.Buffered;

            SetSendingIOCTL(true);

            uint bytesReturned;
            bool sent = NativeMethods.DeviceIoControl(m_DeviceHandle, code, input, input == null ? 0 : (uint)input.Length, null, 0, out bytesReturned, IntPtr.Zero);
            int error = Marshal.GetLastWin32Error();

            SetSendingIOCTL(false);

            if (!sent)
            {
                m_logger.Error("DeviceIoControl", "0x" + code.ToString("X"), "failed with error", error);
            }
            return sent;
        }

        private static void SetSendingIOCTL(bool sending)
        {
            Monitor.Enter(VersaPadService.m_SendingIOCTLSyncObject);
            try
            {
                VersaPadService.FlagSendingIOCTL = sending;
            }
            finally
            {
                Monitor.Exit(VersaPadService.m_SendingIOCTLSyncObject);
            }
        }
    }
}
