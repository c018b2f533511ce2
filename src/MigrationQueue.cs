using PriraTo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CylaTia.Administration
{
    // The migration tasks that the API writes into storage: one folder per state, one file per
    // task named after the migration, holding two lines: the source folder, then the destination.
    public class MigrationQueue
    {
        public const string Queued = "Queued";
        public const string InProgress = "InProgress";
        public const string Completed = "Completed";

        public MigrationQueue()
        {
            _StoragePath = RegistryAccess.GetRegistryString(@"SOFTWARE\CylaTia\CylaTia\Services\Migration", "QueuePath", Path.Combine(Path.GetDirectoryName(typeof(MigrationQueue).Assembly.Location), "Queue"), "");
        }

        private readonly string _StoragePath;
        public string StoragePath
        {
            get
            {
                return _StoragePath;
            }
        }

        private List<string> _QueuedMigrations = new List<string>();
        public List<string> QueuedMigrations
        {
            get
            {
                return _QueuedMigrations;
            }
        }

        private List<string> _InProgressMigrations = new List<string>();
        public List<string> InProgressMigrations
        {
            get
            {
                return _InProgressMigrations;
            }
        }

        private List<string> _CompletedMigrations = new List<string>();
        public List<string> CompletedMigrations
        {
            get
            {
                return _CompletedMigrations;
            }
        }

        // The feeder thread reloads while the processing thread moves tasks: both lock the queue.
        public void LoadFromStorage()
        {
            lock (this)
            {
                _QueuedMigrations = LoadMigrations(Queued);
                _InProgressMigrations = LoadMigrations(InProgress);
                _CompletedMigrations = LoadMigrations(Completed);
            }
        }

        private List<string> LoadMigrations(string sState)
        {
            var oFolder = Directory.CreateDirectory(Path.Combine(StoragePath, sState));
            return oFolder.GetFiles().Select(oFile => oFile.Name).OrderBy(sName => sName, StringComparer.Ordinal).ToList();
        }

        private List<string> GetMigrations(string sState)
        {
            return sState == Queued ? _QueuedMigrations : sState == InProgress ? _InProgressMigrations : _CompletedMigrations;
        }

        // The first queued migration, or null when none is queued.
        public string NextQueuedMigration()
        {
            lock (this)
            {
                return _QueuedMigrations.FirstOrDefault();
            }
        }

        public void MoveMigration(string sName, string sFromState, string sToState)
        {
            lock (this)
            {
                // Out of the old list first, so that a task whose file cannot move is not taken again
                // before the next load.
                GetMigrations(sFromState).Remove(sName);
                File.Move(Path.Combine(StoragePath, sFromState, sName), Path.Combine(StoragePath, sToState, sName));
                GetMigrations(sToState).Add(sName);
            }
        }
    }
}
