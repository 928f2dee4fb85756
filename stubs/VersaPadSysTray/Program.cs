// Stand-in for the product's tray program, which is not in this repository: it records that it started.
using System;
using System.Diagnostics;
using System.IO;

namespace VersaPadSysTray
{
    internal static class Program
    {
        private static void Main()
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VersaPadSysTray.log"),
                "started " + Process.GetCurrentProcess().Id + Environment.NewLine);
        }
    }
}
