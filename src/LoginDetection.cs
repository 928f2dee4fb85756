using System.ServiceProcess;

namespace VersaPadService
{
    /// <summary>
    /// Turns the service's session changes into logons, user switches and logoffs of the console user.
    /// </summary>
    internal static class LoginDetection
    {
        private static ILogger m_logger = new Logger(typeof(LoginDetection));

        /// <summary>
        /// False until OnStart has replayed the logon of the users already logged in.
        /// </summary>
        public static bool ServiceStartFlag = false;

        public static event LoginChangeDelegate LoginChangeEvent;

        private static ActiveUser m_LastUser;

        public static void Init()
        {
            VersaPadService.ServiceSessionChangeEvent += OnServiceSessionChange;
        }

        private static void OnServiceSessionChange(SessionChangeReason reason)
        {
            ActiveUser user;
            UserChangeType type;
            if (reason == SessionChangeReason.SessionLogoff)
            {
                user = m_LastUser;
                type = UserChangeType.Logoff;
            }
            else if (reason == SessionChangeReason.SessionLogon || reason == SessionChangeReason.ConsoleConnect)
            {
                user = ActiveUser.GetConsoleUser();
                type = reason == SessionChangeReason.SessionLogon ? UserChangeType.Login : UserChangeType.Switch;
            }
            else
                return;
            if (user == null)
                return;

            m_LastUser = type == UserChangeType.Logoff ? null : user;
            m_logger.Info(type, user.UserName, ServiceStartFlag ? "" : "(replayed at service start)");
            if (LoginChangeEvent != null)
                LoginChangeEvent(user, type);
        }
    }
}
