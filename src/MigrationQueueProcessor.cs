/*
 * Runs migration tasks from a MigrationQueue on one background thread. StartProcessing can first
 * return tasks left InProgress to Queued, then starts a worker that repeatedly takes the first
 * queued name, moves its file to InProgress, reads the source and destination from it, moves that
 * directory and, on success, moves the file to Completed. Every state change goes through the
 * queue's locked MoveMigration. StopProcessing sets a flag that the worker checks between tasks,
 * then waits for the thread to end.
 */
using CylaTia.Administration;
using Microsoft.VisualBasic.FileIO;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace CylaTia.Migration
{
    public class MigrationQueueProcessor
    {
        public MigrationQueueProcessor(MigrationQueue oMigrationQueue)
        {
            _MigrationQueue = oMigrationQueue;
        }

        private readonly MigrationQueue _MigrationQueue;
        public MigrationQueue MigrationQueue
        {
            get
            {
                return _MigrationQueue;
            }
        }

        // Writes the activity log in the storage folder when true
        public bool bLog;

        private Thread ProcessingThread;
        private volatile bool bStopRequested;

        public void LogActivity(string sText)
        {
            if (bLog)
            {
                // The lock keeps lines from concurrent callers from interleaving in the shared log
                // file.
                lock (this)
                {
                    Directory.CreateDirectory(MigrationQueue.StoragePath);
                    File.AppendAllText(Path.Combine(MigrationQueue.StoragePath, "MigrationService.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + sText + Environment.NewLine);
                }
            }
        }

        public void StartProcessing(bool bResumeInProgress)
        {
            // A task left InProgress was cut off by a stop or failed: it is queued again.
            if (bResumeInProgress)
            {
                // The list is copied first because MoveMigration removes each name from this same
                // list, and changing a list while enumerating it throws.
                foreach (string sName in MigrationQueue.InProgressMigrations.ToList())
                {
                    MigrationQueue.MoveMigration(sName, MigrationQueue.InProgress, MigrationQueue.Queued);
                }
            }
            bStopRequested = false;
            ProcessingThread = new Thread(ProcessingWorker);
            ProcessingThread.Start();
        }

        // Stops after the task in hand
        public void StopProcessing()
        {
            bStopRequested = true;
            // Join returns once the worker sees the flag: after the current task ends, or after at
            // most one second of sleeping when nothing is queued.
            ProcessingThread.Join();
        }

        private void ProcessingWorker()
        {
            while (!bStopRequested)
            {
                string sName = MigrationQueue.NextQueuedMigration();
                if (sName is null)
                {
                    // Nothing queued: the feeder refills the queue
                    Thread.Sleep(1000);
                    continue;
                }
                try
                {
                    MigrationQueue.MoveMigration(sName, MigrationQueue.Queued, MigrationQueue.InProgress);
                    LogActivity("Processor::Migrate " + sName);
                    string[] sTask = File.ReadAllLines(Path.Combine(MigrationQueue.StoragePath, MigrationQueue.InProgress, sName));
                    // Overwrite is true, so files that already exist in the destination are
                    // replaced. A missing source throws and lands in the catch.
                    FileSystem.MoveDirectory(sTask[0], sTask[1], true);
                    MigrationQueue.MoveMigration(sName, MigrationQueue.InProgress, MigrationQueue.Completed);
                    LogActivity("Processor::Completed " + sName);
                }
                catch (Exception ex)
                {
                    // The task stays InProgress
                    LogActivity("Processor::Failed " + sName + ": " + ex.Message);
                }
            }
        }
    }
}
