/*
 * Shows the app version and build date in a closable screen, and offers a method that throws on
 * purpose to test error handling.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Classes;
using System;
using System.Diagnostics;
using System.IO;

namespace SELRELIA.ViewModels
{
    public class AboutViewModel : Screen
    {
        private static bool _errorAlreadyThrown;

        private string _version;

        public string Version
        {
            get { return _version; }
            set { _version = value;
                NotifyOfPropertyChange(() => Version);
            }
        }
        private DateTime _buildDate;

        public DateTime BuildDate
        {
            get { return _buildDate; }
            set { _buildDate = value;
                NotifyOfPropertyChange(() => BuildDate);
            }
        }
        public AboutViewModel()
        {
            Version = AutoUpdaterCore.GetEntryAssemblyVersion().ToString();
            string filePath = Process.GetCurrentProcess().MainModule.FileName;
            // The build date is the last write time of the running executable file, so copying or
            // touching that file changes it.
            BuildDate = File.GetLastWriteTime(filePath);
        }

        public void TestError()
        {
            throw new Exception("This is a test error triggered manually.");
        }

        public void Close()
        {
            // The returned task is not awaited.
            TryCloseAsync();
        }
    }
}
