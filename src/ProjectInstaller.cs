using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Management;

namespace VersaPadService
{
    /// <summary>
    /// Since this is installed as a service using installutil.exe, this install requirements class is automatically invoked
    /// </summary>
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
       
        /// <summary>
        /// Overriding baseclass method to invoke the WMI Change method on the installed service
        /// </summary>
        /// <param name="savedState"></param>
        public override void Commit(System.Collections.IDictionary savedState)
        {
            // This runs after base.Commit, so the service registered during Install already exists
            // when WMI looks it up by name.
            base.Commit(savedState);

            ConnectionOptions connOptions = new ConnectionOptions();
            connOptions.Impersonation = ImpersonationLevel.Impersonate;

            ManagementScope theScope = new ManagementScope(@"root\CIMV2", connOptions);
            theScope.Connect();

            // The WMI path quotes the name set in InitializeComponent, so a service name
            // containing a quote would break this path.
            ManagementObject manObject = new ManagementObject("Win32_Service.Name='" + serviceInstaller1.ServiceName + "'");

            // No argument is filled in, so Change is called with no new configuration values.
            ManagementBaseObject mParam = manObject.GetMethodParameters("Change");

            manObject.InvokeMethod("Change", mParam, null);
        }

    }
}
