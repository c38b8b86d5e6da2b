/*
 * Switches VDDS support on or off for a clinic and lists PVS and BVS names read from a system ini
 * file. The constructor copies the enabled flag from SharedData and loads the ini file. When the
 * flag changes, OnVDDSChanged writes it back to SharedData, runs an external helper executable
 * elevated with "enable" or "disable", reloads the ini file and passes the clinic to
 * SharedData.SetSelectedClinic. Running the helper waits for its process to exit and reports a
 * missing executable, a non-zero exit code or an exception through dialogs.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SELRELIA.CommonViews.ViewModels
{
    public class DigilatSettingViewModel : Screen
    {
        public EndpointFactory _endpointFactory;
        private Clinic _clinic;

        public Clinic Clinic
        {
            get
            {
                return _clinic;
            }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        private BindableCollection<string> _pvsNames = new BindableCollection<string>();
        public BindableCollection<string> PvsNames
        {
            get => _pvsNames;
            set
            {
                if (_pvsNames != value)
                {
                    _pvsNames = value;
                    NotifyOfPropertyChange(() => PvsNames);
                }
            }
        }

        public BindableCollection<string> BvsNames { get; set; } = new BindableCollection<string>();

        /// <summary>
        /// The constructor sets this backing value directly, so the initial value raises no change
        /// notification.
        /// </summary>
        public bool _isVDDSEnabled { get; private set; }
        public bool IsVDDSEnabled
        {
            get => _isVDDSEnabled;
            set
            {
                _isVDDSEnabled = value;
                NotifyOfPropertyChange(() => IsVDDSEnabled);
            }
        }

        public DigilatSettingViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;

            _isVDDSEnabled = SharedData.IsVDDSEnabled;
            LoadIniFile();
        }

        /// <summary>
        /// Reads the value already stored in IsVDDSEnabled, so the binding must update that
        /// property before this handler runs.
        /// </summary>
        public async Task OnVDDSChanged()
        {
            SharedData.IsVDDSEnabled = _isVDDSEnabled;

            if (IsVDDSEnabled)
            {
                // RunVddsHelperAsync contains no await, so this call finishes, including waiting
                // for the helper to exit, before LoadIniFile rereads the file.
                RunVddsHelperAsync("enable");                
            }
            else
            {
                RunVddsHelperAsync("disable");
            }

            LoadIniFile();
            SharedData.SetSelectedClinic(Clinic);
        }

        public async Task RunVddsHelperAsync(string action)
        {
            // The helper must sit in the application's base directory; if it is missing, an error
            // dialog is shown, but SharedData has already been updated by the caller.
            var appDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VddsAdminHelper.exe");

            if (!File.Exists(appDirectory))
            {
                InfoView infoView = new InfoView();
                InfoViewModel infoViewModel = new InfoViewModel("Fehler", "Datei existiert nicht");
                ViewModelBinder.Bind(infoViewModel, infoView, null);
                infoView.ShowDialog();
                return;

            }
            try
            {
                // The "runas" verb asks Windows to start the helper with elevated rights, and that
                // verb only takes effect when UseShellExecute is true.
                var startInfo = new ProcessStartInfo
                {
                    FileName = appDirectory,
                    Arguments = action,
                    UseShellExecute = true,
                    Verb = "runas",
                    CreateNoWindow = true
                };

                using (var process = new Process { StartInfo = startInfo })
                {
                    process.Start();
                    process.WaitForExit();

                    // Any non-zero exit code counts as failure: an error dialog with an empty
                    // message is shown and the success notice is skipped.
                    if (process.ExitCode != 0)
                    {
                        InfoView infoView = new InfoView();
                        InfoViewModel infoViewModel = new InfoViewModel("Fehler", "");
                        ViewModelBinder.Bind(infoViewModel, infoView, null);
                        infoView.ShowDialog();
                        return;
                    }
                }

                Common.DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.VDDSSettingsSaved, true, Common.InfoType.Success);
            }
            catch (Exception ex)
            {
                // Declining the elevation prompt makes Process.Start throw, and that exception
                // ends up here.
                Common.ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void LoadIniFile()
        {
            var iniPath = @"C:\Windows\VDDS_MMI.ini";

            if (!File.Exists(iniPath)) return;

            string[] lines = File.ReadAllLines(iniPath);
            Dictionary<string, Dictionary<string, string>> iniData = new Dictionary<string, Dictionary<string, string>>();
            string currentSection = "";

            // Each line is trimmed, and blank lines and lines starting with ';' are dropped as
            // comments.
            foreach (var line in lines
                         .Select(l => l.Trim())
                         .Where(l => !string.IsNullOrWhiteSpace(l) && !l.StartsWith(";")))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // A repeated section header replaces the earlier section, so only the keys
                    // after its last occurrence are kept.
                    currentSection = line.Trim('[', ']');
                    iniData[currentSection] = new Dictionary<string, string>();
                }
                else if (line.Contains("="))
                {
                    // Splitting only at the first '=' lets values contain '=', e.g. "1=Foo=Bar"
                    // gives key "1" and value "Foo=Bar".
                    var parts = line.Split(new[] { '=' }, 2);
                    iniData[currentSection][parts[0].Trim()] = parts[1].Trim();
                }
            }

            // If the file has no PVS or BVS section, the matching list keeps its previous
            // contents.
            if (iniData.TryGetValue("PVS", out var pvsSection))
            {
                // PvsNames is refilled in place so the bound collection object stays the same,
                // whereas BvsNames is replaced with a new collection and the change is announced
                // explicitly.
                PvsNames.Clear();
                foreach (var pvs in pvsSection.Values)
                    PvsNames.Add(pvs);
            }

            if (iniData.TryGetValue("BVS", out var bvsSection))
            {
                BvsNames = new BindableCollection<string>(bvsSection.Values);
                NotifyOfPropertyChange(() => BvsNames);
            }
        }

        /// <summary>
        /// Closes the dialog with a false result without changing any settings.
        /// </summary>
        public void Close()
        {
            TryCloseAsync(false);
        }
    }
}
