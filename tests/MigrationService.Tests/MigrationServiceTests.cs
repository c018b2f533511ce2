/*
 * Runs the migration service, queue and processor against a temporary queue folder. Each test
 * points the registry at that folder, writes task files in the two-line format, runs the code, and
 * polls until the files, lists or log reach the expected state. The last test checks only the
 * installer's settings.
 */
using CylaTia.Administration;
using CylaTia.Migration;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Xunit;

namespace CylaTia.Migration.Tests
{
    // The registry is shared: the tests stay in one class, so that xunit runs them one at a time.
    public class MigrationServiceTests : IDisposable
    {
        /// <summary>
        /// xunit builds a new instance for each test, so every test gets its own folder, and
        /// Dispose deletes it with everything the test created.
        /// </summary>
        private readonly string sQueuePath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MigrationServiceTests-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(sQueuePath, true);
        }

        private void Storage(int iLogging)
        {
            // MigrationQueue's constructor reads QueuePath from this key, so it must be written
            // before any queue is created. Writing under LocalMachine needs administrative rights.
            using (RegistryKey oKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\CylaTia\CylaTia\Services\Migration"))
            {
                oKey.SetValue("QueuePath", sQueuePath);
                oKey.SetValue("Logging", iLogging);
            }
        }

        private string QueueTask(string sState, string sName, string sSource)
        {
            string sDestination = Path.Combine(sQueuePath, sName + "-destination");
            // The destination lies inside the temporary folder, so the cleanup also removes
            // migrated data.
            File.WriteAllLines(Path.Combine(Directory.CreateDirectory(Path.Combine(sQueuePath, sState)).FullName, sName), new[] { sSource, sDestination });
            return sDestination;
        }

        private string SourceWithData()
        {
            string sSource = Directory.CreateDirectory(Path.Combine(sQueuePath, "source")).FullName;
            File.WriteAllText(Path.Combine(sSource, "data.txt"), "data");
            return sSource;
        }

        private static void WaitFor(Func<bool> oCondition)
        {
            // This polls up to 300 times at 100 ms, about 30 seconds, then asserts the condition
            // once more so that a timeout fails the test.
            for (int i = 0; i < 300 && !oCondition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(oCondition());
        }

        private string Log()
        {
            string sLog = Path.Combine(sQueuePath, "MigrationService.log");
            // A log file that was never created reads as empty, which is what the logging-off test
            // relies on.
            return File.Exists(sLog) ? File.ReadAllText(sLog) : "";
        }

        [Fact]
        public void ServiceMigratesQueuedTasksAndKeepsFailedOnesInProgress()
        {
            Storage(1);
            string sSource = SourceWithData();
            string sDestination = QueueTask(MigrationQueue.Queued, "first", sSource);
            QueueTask(MigrationQueue.Queued, "second", Path.Combine(sQueuePath, "missing"));

            var oService = new MigrationService();
            oService.DoStart();
            // Names are taken in ordinal order, and "first" sorts before "second", so once second
            // has failed, first has already been handled.
            WaitFor(() => Log().Contains("Processor::Failed second"));

            Assert.Equal("data", File.ReadAllText(Path.Combine(sDestination, "data.txt")));
            // After the move the source is either gone or left empty.
            Assert.False(Directory.Exists(sSource) && Directory.EnumerateFileSystemEntries(sSource).Any());
            Assert.True(File.Exists(Path.Combine(sQueuePath, MigrationQueue.Completed, "first")));
            Assert.True(File.Exists(Path.Combine(sQueuePath, MigrationQueue.InProgress, "second")));
            Assert.Contains("Service::LoadFromStorage: Queued=2 items", Log());

            oService.Stop();
            Assert.EndsWith("Service::OnStop - Complete", Log().TrimEnd());
        }

        [Fact]
        public void ServiceWritesNoLogWhenLoggingIsOff()
        {
            Storage(0);
            var oService = new MigrationService();
            oService.DoStart();
            oService.Stop();
            Assert.Equal("", Log());
        }

        [Fact]
        public void StartProcessingResumesTasksLeftInProgress()
        {
            Storage(0);
            string sSource = SourceWithData();
            // Placing the file straight in InProgress stands for a task cut off by an earlier
            // stop.
            string sDestination = QueueTask(MigrationQueue.InProgress, "cut", sSource);
            var oQueue = new MigrationQueue();
            oQueue.LoadFromStorage();

            var oProcessor = new MigrationQueueProcessor(oQueue);
            oProcessor.StartProcessing(true);
            // With true, StartProcessing first returns "cut" to Queued, so the worker can pick it
            // up and complete it.
            WaitFor(() => oQueue.CompletedMigrations.Contains("cut"));
            oProcessor.StopProcessing();
            Assert.True(File.Exists(Path.Combine(sDestination, "data.txt")));
        }

        [Fact]
        public void LoadFromStorageFindsTasksQueuedAfterTheFirstLoad()
        {
            Storage(0);
            var oQueue = new MigrationQueue();
            oQueue.LoadFromStorage();
            // No processor is running, so this task stays queued. Only the second load can make it
            // appear in the list.
            QueueTask(MigrationQueue.Queued, "later", sQueuePath);
            oQueue.LoadFromStorage();
            Assert.Equal(new[] { "later" }, oQueue.QueuedMigrations);
        }

        [Fact]
        public void InstallerInstallsServiceMedmsAutomaticallyUnderLocalSystem()
        {
            var oInstaller = new ProjectInstaller();
            var oServiceInstaller = oInstaller.Installers.OfType<ServiceInstaller>().Single();
            Assert.Equal("MEDMS", oServiceInstaller.ServiceName);
            Assert.Equal(ServiceStartMode.Automatic, oServiceInstaller.StartType);
            Assert.Equal(ServiceAccount.LocalSystem, oInstaller.Installers.OfType<ServiceProcessInstaller>().Single().Account);
        }
    }
}
