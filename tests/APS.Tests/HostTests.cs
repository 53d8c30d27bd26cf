using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using APSSreviceHost;
using Xunit;

namespace APS.Tests
{
    [Collection("Service")]
    public class HostTests
    {
        private readonly ServiceFixture _fixture;

        public HostTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Waits only for the mono-service launcher to exit. The caller then polls WaitForService
        /// to see whether the service itself is up.
        /// </summary>
        private static void MonoService(string lockFile)
        {
            var info = new ProcessStartInfo("mono-service", "-l:" + lockFile + " APSSreviceHost.exe")
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(ServiceFixture.PartExe("APSSreviceHost", "APSSreviceHost.exe"))
            };
            Process.Start(info).WaitForExit();
        }

        /// <summary>
        /// The lock file named by -l: holds the process id that kill is given.
        /// </summary>
        private static void Stop(string lockFile)
        {
            Process.Start("kill", File.ReadAllText(lockFile).Trim()).WaitForExit();
        }

        [Fact]
        public void TheServiceStartsStopsAndStartsAgainUnderTheServiceManager()
        {
            var lockFile = Path.Combine(ServiceFixture.NewTempDir(), "aps.lock");
            // The fixture's host is stopped so that only the service-manager instance answers. The
            // finally block restarts it, so the rest of the collection finds a host even when an
            // assertion fails.
            _fixture.StopHost();
            try
            {
                MonoService(lockFile);
                Assert.True(ServiceFixture.WaitForService(true));
                Assert.Contains(ServiceFixture.Board1, ServiceFixture.RunUi("getDev").Item2);
                Stop(lockFile);
                Assert.True(ServiceFixture.WaitForService(false));

                // The same lock file is used again, which shows that a stopped service can be
                // started a second time.
                MonoService(lockFile);
                Assert.True(ServiceFixture.WaitForService(true));
                Stop(lockFile);
                Assert.True(ServiceFixture.WaitForService(false));
            }
            finally
            {
                _fixture.StartHost();
            }
        }

        /// <summary>
        /// This subclass only exposes the protected OnBeforeInstall.
        /// </summary>
        private class Installer : ProjectInstaller
        {
            public void RunBeforeInstall()
            {
                OnBeforeInstall(new Hashtable());
            }
        }

        [Fact]
        public void TheInstallerGoesOnWhenTheServiceManagerFailsAndRegistersAnAutomaticService()
        {
            var installer = new Installer();
            // Mono has no service manager: finding the old service throws, and the installer goes on.
            installer.RunBeforeInstall();
            var service = installer.Installers.OfType<ServiceInstaller>().Single();
            Assert.Equal(ProjectInstaller.SERVICE_NAME, service.ServiceName);
            Assert.Equal(ServiceStartMode.Automatic, service.StartType);
        }
    }
}
