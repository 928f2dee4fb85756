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
    public delegate void LoginChangedelegate(ActiveUser user, UserChangeType type);
}
