using System.Management;

namespace VersaPadService
{
    public enum UserChangeType
    {
        Login,
        Switch,
        Logoff
    }

    /// <summary>
    /// Handlers receive the affected user and which session change occurred.
    /// </summary>
    public delegate void LoginChangeDelegate(ActiveUser user, UserChangeType type);

    public class ActiveUser
    {
        public string UserName { get; private set; }

        /// <summary>
        /// The user at the console as WMI finds it, or null when nobody is logged on.
        /// </summary>
        public static ActiveUser GetConsoleUser()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
            foreach (ManagementBaseObject computer in searcher.Get())
            {
                string userName = (string)computer["UserName"];
                return userName == null ? null : new ActiveUser { UserName = userName };
            }
            return null;
        }
    }
}
