using System.ServiceProcess;

namespace VersaPadService
{
    internal static class Program
    {
        private static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new VersaPadService() });
        }
    }
}
