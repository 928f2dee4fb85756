using System;
using System.ServiceProcess;
using System.Threading;

namespace VersaPadService
{
    /// <summary>
    /// VersaPadService system for resolution touch raw input issue
    /// This is installed as a service since we need to invoke the dll in the context of system account
    /// The installation happens via installutil.exe and the project installer class does this
    /// </summary>
    public partial class VersaPadService : ServiceBase
    {
        private static ILogger m_logger = new Logger(typeof(VersaPadService));

        /// <summary>
        /// Each flag is read and written only while holding its own lock object. Code that sets
        /// FlagSendingIOCTL elsewhere must take m_SendingIOCTLSyncObject.
        /// </summary>
        public static bool FlagShutDownStarted = false;
        public static object m_ShutDownSyncObject = new object();
        public static bool FlagSendingIOCTL = false;
        public static object m_SendingIOCTLSyncObject = new object();
      
        /// <summary>
        /// Define the delegate. in our case it is SessionChangeReason
        /// </summary>
        /// <param name="reason"></param>
        public delegate void ServiceSessionChangeDelegate(SessionChangeReason reason);

        /// <summary>
        /// static instance of the event handler
        /// </summary>
        public static event ServiceSessionChangeDelegate ServiceSessionChangeEvent;


        public VersaPadService()
        {
            InitializeComponent();

            //declared in base class.
            //needed to ensure onsessionchange event is recd
            CanHandleSessionChangeEvent = true;

           //needed to ensure onshutdown event is recd
          CanShutdown = true;
        }


        /// <summary>
        /// Called when system is shutting down.
        /// set the flag indicating that shutdown started and wait for 3 secs for any process/thread that is in the middle of 
        /// sending IOCTL message to do the needed.
        /// If this wait is not done , we see handle leak etc
        /// </summary>
        protected override void OnShutdown()
        {
            m_logger.Debug("OnShutdown called ");

            // Once this flag is set, OnSessionChange drops every later notification before it
            // reaches Rotation or the event subscribers.
            Monitor.Enter(m_ShutDownSyncObject);
            try
            {
                VersaPadService.FlagShutDownStarted = true;
            }
            finally
            {
                Monitor.Exit(m_ShutDownSyncObject);
            }

            //sleeping before checking whether IOCTL messages are still being sent
            System.Threading.Thread.Sleep(1000);

            //then monitor the flag set so that if the program was in the middle of handling IOCTL messages, then cleanly wait for that
            //to be handled and then exit
            bool lSendingIOCTL = false;
            // In the worst case the wait is about 4 seconds: 1 second before the loop plus up to
            // three 1-second sleeps. After that the method returns even if an IOCTL is still being
            // sent.
            for (int i = 0; i < 3; i++)
            {
                Monitor.Enter(m_SendingIOCTLSyncObject);
                try
                {
                    lSendingIOCTL = VersaPadService.FlagSendingIOCTL;
                }
                finally
                {
                    Monitor.Exit(m_SendingIOCTLSyncObject);
                }
                if (!lSendingIOCTL)
                {
                    break;
                }
                else
                {
                    m_logger.Debug("Sending IOCTL after shutdown so sleeping ");
                    System.Threading.Thread.Sleep(1000);
                }
            }

        }

        /// <summary>
        /// OnStart invoked on startup of service.
        /// Call the versapadhandler's init method where the init of circular queue related stuff happens
        /// if version is xp then rootsession is 0 else 1
        /// we need to do this because enumproceesses for xp gives sessionid as 0 while for vista and above it is 1
        /// So now that we have set root session id, we can create circular queue classes and set the symlink etc
        /// Lastly fire the login event so that it does the needed for users currently logged in
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            m_logger.Info(System.Environment.OSVersion, System.Environment.OSVersion.Version.Major, System.Environment.OSVersion.Version.Minor);
            m_logger.Info("Service version", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

            // VersaPadHandler.Init runs first. RootSessionID must be set before Rotation.Init,
            // which depends on it.
            VersaPadHandler.Init();
            ////detect the version. for xp , the root session id is 0 else 1
            if ((System.Environment.OSVersion.Version.Major == 5)
                && (System.Environment.OSVersion.Version.Minor == 1))
                Rotation.RootSessionID = 0;
            else
                Rotation.RootSessionID = 1;

            Rotation.Init();

            //handle session logon events
            VersaPadService.ServiceSessionChangeEvent(SessionChangeReason.SessionLogon);

            // This is set only after the replayed logon has been handled.
            LoginDetection.ServiceStartFlag = true;
        }

        protected override void OnStop()
        {
        }

        /// <summary>
        /// Hook up the session change event handler. 
        /// 
        /// 
        /// ServiceSessionChangeEvent will be used when this service event is used in the Rotation class for touch handling
        /// 
        /// Rotation.LaunchDupSysTray needs to be done here since only it has the enhanced info regarding the specific event being fired
        /// 
        /// </summary>
        /// <param name="changeDescription"></param>
        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            base.OnSessionChange(changeDescription);
           
             //if no more notifications are to be handled, return
            bool lShutDownFlag = false;
            Monitor.Enter(m_ShutDownSyncObject);
            try
            {
                lShutDownFlag = VersaPadService.FlagShutDownStarted;
            }
            finally
            {
                Monitor.Exit(m_ShutDownSyncObject);
            }

            //if shutdown started, return.
            if (lShutDownFlag)
            {
                m_logger.Debug("Shutdown started so no more notifications ");
                return;
            }

            // Only logoff and console connect launch the tray copy. Every other reason is just
            // forwarded to subscribers.
            switch (changeDescription.Reason)
            {
                 //session logoff
                case SessionChangeReason.SessionLogoff:    
                    m_logger.Debug("recd sessionlogoff : " , changeDescription.SessionId);
                    Rotation.LaunchDupSysTray(changeDescription.SessionId);
                    break;

                case SessionChangeReason.ConsoleConnect:
                    m_logger.Debug("recd consoleconnect : ", changeDescription.SessionId);
                    Rotation.LaunchDupSysTray(changeDescription.SessionId);
                    break;
            }

            // This is raised for every reason that passes the shutdown check, after any
            // LaunchDupSysTray call above.
            if (VersaPadService.ServiceSessionChangeEvent != null)
            {
                VersaPadService.ServiceSessionChangeEvent(changeDescription.Reason);
            }
        }
    }
}
