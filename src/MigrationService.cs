/*
 * Runs the migration queue as a Windows service, or directly through DoStart when the process is
 * interactive. DoStart sets logging from the registry, loads the queue from storage, logs its
 * counts, starts the processor, then starts a feeder thread that reloads storage on a timer.
 * QueueProcessor is created on first use around the same MigrationQueue the feeder reloads, so
 * both work on one queue instance. OnStop aborts the feeder before stopping the processor.
 */
using PriraTo;
using CylaTia.Administration;
using System;
using System.ServiceProcess;
using System.Threading;

namespace CylaTia.Migration
{
    public partial class MigrationService : System.ServiceProcess.ServiceBase
    {

        public MigrationService()
        {
            _MigrationQueue = new MigrationQueue();
            _QueueProcessor = null;
            // Stays null until DoStart runs, which is why OnStop checks it.
            QueueFeederThread = null;
            InitializeComponent();
        }

        private MigrationQueue _MigrationQueue;
        public MigrationQueue MigrationQueue
        {
            get
            {
                return _MigrationQueue;
            }
        }

        private MigrationQueueProcessor _QueueProcessor;
        public MigrationQueueProcessor QueueProcessor
        {
            get
            {
                // MigrationQueue is set in the constructor, so the first access builds the
                // processor and later accesses return that same one.
                if (_QueueProcessor is null && this.MigrationQueue is not null)
                {
                    _QueueProcessor = new MigrationQueueProcessor(this.MigrationQueue);
                }


                return _QueueProcessor;
            }
        }

        // Holds the Migration Queue Load Thread
        private Thread QueueFeederThread;

        // This worker will poll the storage for migration tasks queued through the API
        // and load them into memory
        private void QueueFeederWorker()
        {
            // 60 * 1000 ms gives one minute between reloads.
            var TimeBetweenReloads = 60 * 1000;
            // The loop has no exit; the thread ends only when OnStop aborts it.
            while (true)
            {
                // Don't reload too often
                Thread.Sleep(TimeBetweenReloads);

                if (this.MigrationQueue is not null)
                {
                    this.MigrationQueue.LoadFromStorage();
                    // While items are still queued, an extra wait is added, so the next reload
                    // comes two minutes after this one instead of one.
                    if (this.MigrationQueue.QueuedMigrations.Count > 0)
                    {
                        Thread.Sleep(TimeBetweenReloads);
                    }
                }
            }
        }

        public void DoStart()
        {
            // Logging is on only when the registry value equals 1; any other value leaves it off.
            // Set before the first LogActivity call so the start entries follow the setting too.
            QueueProcessor.bLog = RegistryAccess.GetRegistryLong(@"SOFTWARE\CylaTia\CylaTia\Services\Migration", "Logging", 0L, "") == 1L;
            QueueProcessor.LogActivity("Service::OnStart");
            MigrationQueue.LoadFromStorage();
            QueueProcessor.LogActivity("Service::LoadFromStorage: Queued=" + MigrationQueue.QueuedMigrations.Count + " items");
            QueueProcessor.LogActivity("Service::LoadFromStorage: InProgress=" + MigrationQueue.InProgressMigrations.Count + " items");
            QueueProcessor.LogActivity("Service::LoadFromStorage: Completed=" + MigrationQueue.CompletedMigrations.Count + " items");
            QueueProcessor.StartProcessing(true);
            // Started after the initial load, so its first reload comes one minute later.
            QueueFeederThread = new Thread(QueueFeederWorker);
            QueueFeederThread.Start();
        }

        protected override void OnStart(string[] args)
        {
            DoStart();
        }

        protected override void OnStop()
        {
            QueueProcessor.LogActivity("Service::OnStop");
            QueueProcessor.LogActivity("Service::OnStop - QueueProcessor.QueueFeederStop");
            if (QueueFeederThread is not null)
            {
                QueueFeederThread.Abort();
            }
            QueueProcessor.LogActivity("Service::OnStop - QueueProcessor.StopProcessing");
            QueueProcessor.StopProcessing();
            QueueProcessor.LogActivity("Service::OnStop - Complete");
        }


    }
}
