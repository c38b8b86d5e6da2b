/*
 * Waits for a response file to report completion. It checks the file every two seconds and on each
 * write notification, and both paths run CheckFile under one lock. A check acts only when the
 * file's last-write time has changed. The file counts as done once a line reads READY=1 and
 * ERRORLEVEL is absent, empty or 0. On success, and on the two-minute timeout measured from
 * construction, Stop runs before OnReady or OnError is raised, and callbacks arrive on background
 * threads.
 */
using System;
using System.IO;
using System.Linq;
using Timer = System.Timers.Timer;

namespace SELRELIA.Patients.Common
{
    public class VddsResponseMonitor
    {
        private readonly string filePath;
        private readonly Timer timer;
        private readonly FileSystemWatcher watcher;
        private DateTime lastWriteTime;
        private readonly DateTime startTime;
        private readonly TimeSpan timeout = TimeSpan.FromMinutes(2);
        private readonly object sync = new object();
        private bool stopped;

        public Action<string> OnReady;
        public Action<string> OnError;

        public VddsResponseMonitor(string filePath)
        {
            this.filePath = filePath;
            startTime = DateTime.Now;

            if (!File.Exists(filePath))
            {
                OnError?.Invoke("File does not exist.");
            }

            lastWriteTime = File.GetLastWriteTime(filePath);

            timer = new Timer(2000);
            timer.Elapsed += (s, e) => CheckFile();

            watcher = new FileSystemWatcher(Path.GetDirectoryName(filePath), Path.GetFileName(filePath))
            {
                NotifyFilter = NotifyFilters.LastWrite
            };
            watcher.Changed += (s, e) => CheckFile();
            watcher.EnableRaisingEvents = true;

            timer.Start();
        }

        private void CheckFile()
        {
            // The lock covers the whole try, so timer and watcher checks never overlap. Stop takes
            // the same lock and re-enters it from here.
            lock (sync)
            try
            {
                if (stopped)
                    return;

                if (DateTime.Now - startTime > timeout)
                {
                    Stop();
                    OnError?.Invoke("Timeout: no response in 2 minutes.");
                    return;
                }

                var currentWriteTime = File.GetLastWriteTime(filePath);
                if (currentWriteTime == lastWriteTime)
                    return;

                var lines = File.ReadAllLines(filePath);

                // The write time is recorded only after a successful read, so if the file was
                // locked the next check tries again.
                lastWriteTime = currentWriteTime;

                bool isReady = lines.Any(line => line.Trim().Equals("READY=1", StringComparison.OrdinalIgnoreCase));
                var errorLevelLine = lines.FirstOrDefault(l => l.StartsWith("ERRORLEVEL="));
                // Takes the field after the first =, so "ERRORLEVEL=3" gives "3". That value is
                // not accepted, so checking goes on until the timeout.
                string errorLevelValue = errorLevelLine?.Split('=')?[1];

                if (isReady)
                {
                    if (string.IsNullOrWhiteSpace(errorLevelValue) || errorLevelValue == "0")
                    {
                        Stop();
                        OnReady?.Invoke(filePath); // ✅ pass filePath
                    }
                }
            }
            catch (IOException)
            {
                // File might be temporarily locked
            }
            catch (Exception ex)
            {
                Stop();
                OnError?.Invoke("Error reading file: " + ex.Message);
            }
        }

        /// <summary>
        /// Only the first call disposes the timer and watcher, and later calls return at once.
        /// </summary>
        public void Stop()
        {
            lock (sync)
            {
                if (stopped)
                    return;
                stopped = true;
                timer.Stop();
                timer.Dispose();
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }
        }
    }

}
