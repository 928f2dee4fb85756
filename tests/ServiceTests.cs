using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace VersaPadService.Tests
{
    /// <summary>
    /// Started once, on new logs and an empty device, as the service keeps static state.
    /// </summary>
    public class TestService : VersaPadService
    {
        public TestService()
        {
            File.Delete(ServiceTests.PathOf("VersaPadService.log"));
            File.Delete(ServiceTests.PathOf("VersaPadSysTray.log"));
            File.WriteAllText(ServiceTests.PathOf("VersaPad"), "");
            OnStart(null);
        }

        public void Shutdown()
        {
            OnShutdown();
        }

        public void SessionChange(SessionChangeReason reason, int sessionId)
        {
            OnSessionChange((SessionChangeDescription)Activator.CreateInstance(typeof(SessionChangeDescription),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { reason, sessionId }, null));
        }
    }

    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            return testCases.OrderBy(testCase => testCase.TestMethod.Method.Name);
        }
    }

    [TestCaseOrderer("VersaPadService.Tests.ByName", "VersaPadService.Tests")]
    public class ServiceTests : IClassFixture<TestService>
    {
        private TestService m_service;

        public ServiceTests(TestService service)
        {
            m_service = service;
        }

        [Fact]
        public void A_StartOpensTheDeviceLaunchesTheTrayAndReplaysTheLogon()
        {
            Assert.Equal(new[] { "0x222000 ", "0x222004 00000000" }, Lines("VersaPad"));
            string launch = Assert.Single(Launches());
            Assert.StartsWith("session " + Rotation.RootSessionID + " ", launch);
            string started = "started " + launch.Split(' ')[4];
            Assert.True(SpinWait.SpinUntil(() => Lines("VersaPadSysTray.log").Contains(started), 10000), started);
            string login = "Login " + Environment.UserDomainName + "\\" + Environment.UserName + " (replayed at service start)";
            Assert.Contains(Lines("VersaPadService.log"), line => line.EndsWith(login));
        }

        [Fact]
        public void B_SessionChangesLaunchTheTrayAndTellTheDriverWhoChanged()
        {
            Assert.Equal(new[] { "0x222004 01000000" }, Change(SessionChangeReason.ConsoleConnect, 2));
            Assert.Equal(new[] { "0x222004 02000000" }, Change(SessionChangeReason.SessionLogoff, 3));
            Assert.Empty(Change(SessionChangeReason.SessionLogoff, 4));
            Assert.Empty(Change(SessionChangeReason.SessionLock, 5));
            Assert.Equal(new[] { "2", "3", "4" }, Launches().Skip(1).Select(launch => launch.Split(' ')[1]));
        }

        [Fact]
        public void C_InstallerCommitsTheServiceChange()
        {
            ProjectInstaller installer = new ProjectInstaller();
            installer.Context = new InstallContext();
            Hashtable state = new Hashtable();
            installer.Install(state);
            installer.Commit(state);
        }

        [Fact]
        public void Z_AfterShutdownSessionChangesAreDropped()
        {
            m_service.SessionChange(SessionChangeReason.ConsoleConnect, 7);
            m_service.Shutdown();
            int launches = Launches().Length;
            Assert.Empty(Change(SessionChangeReason.SessionLogoff, 7));
            Assert.Equal(launches, Launches().Length);
            Assert.False(VersaPadService.FlagSendingIOCTL);
        }

        internal static string PathOf(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        private static string[] Lines(string name)
        {
            return File.Exists(PathOf(name)) ? File.ReadAllLines(PathOf(name)) : new string[0];
        }

        /// <summary>
        /// Each tray launch in the log, as "session N process id P".
        /// </summary>
        private static string[] Launches()
        {
            return Lines("VersaPadService.log").Where(line => line.Contains("Tray copy launched"))
                .Select(line => line.Substring(line.IndexOf("session"))).ToArray();
        }

        /// <summary>
        /// What the session change sent to the device.
        /// </summary>
        private string[] Change(SessionChangeReason reason, int sessionId)
        {
            int sent = Lines("VersaPad").Length;
            m_service.SessionChange(reason, sessionId);
            return Lines("VersaPad").Skip(sent).ToArray();
        }
    }
}
