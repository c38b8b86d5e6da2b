/*
 * Holds the bindable state for a Caliburn.Micro database migration screen: source and target
 * database names, company and clinic values, a log text, a button caption, and several file and
 * folder paths. Every property setter raises a change notification so that bound controls refresh.
 * The constructor puts the given database name into NewDB. Two checkbox handlers switch which of
 * two input areas is visible. The path properties are filled only through Windows Forms dialogs.
 * Close ends the whole process.
 */
using Caliburn.Micro;

using System;
using System.Threading.Tasks;
using System.Windows;

namespace MigrationApp.ViewModels {
    public class MigrationViewModel : Screen {
        /// <summary>
        /// EnterName and ChooseName work as a pair that the checkbox handlers keep opposite, with
        /// one Visible and the other Hidden. Before either handler runs, both hold the default
        /// Visibility, which is Visible because that enum member is 0, so both areas show at first.
        /// </summary>
        private Visibility _EnterName;
        private Visibility _ChooseName;
        private bool _IsActiv;
        private string _OldDB;
        private string _NewDB;
        private string _CompanyName;
        private string _Log;

        private string _UserName;
        private int _CompanyId;

        private int _ClinicId;

        private string _foldernameWithPath;
        private string _FilenameWithPath;
        private string _DocumentPath;
        private string _DocumentEVPath;
        private string _ButtonName;

        /// <summary>
        /// The setter raises the notification on every assignment, even when the new value equals
        /// the old one.
        /// </summary>
        public Visibility EnterName {
            get { return _EnterName; }
            set {
                _EnterName = value;
                NotifyOfPropertyChange(() => EnterName);
            }
        }

        public Visibility ChooseName {
            get { return _ChooseName; }
            set {
                _ChooseName = value;
                NotifyOfPropertyChange(() => ChooseName);
            }
        }

        public bool IsActiv {
            get { return _IsActiv; }
            set {
                _IsActiv = value;
                NotifyOfPropertyChange(() => IsActiv);
            }
        }

        public string OldDB {
            get { return _OldDB; }
            set {
                _OldDB = value;
                NotifyOfPropertyChange(() => OldDB);
            }
        }

        public string NewDB {
            get { return _NewDB; }
            set {
                _NewDB = value;
                NotifyOfPropertyChange(() => NewDB);
            }
        }

        public string CompanyName {
            get { return _CompanyName; }
            set {
                _CompanyName = value;
                NotifyOfPropertyChange(() => CompanyName);
            }
        }

        public string Log {
            get { return _Log; }
            set {
                _Log = value;
                NotifyOfPropertyChange(() => Log);
            }
        }

        public string UserName {
            get { return _UserName; }
            set {
                _UserName = value;
                NotifyOfPropertyChange(() => UserName);
            }
        }

        public int CompanyId {
            get { return _CompanyId; }
            set {
                _CompanyId = value;
                NotifyOfPropertyChange(() => CompanyId);
            }
        }

        public int ClinicId {
            get { return _ClinicId; }
            set {
                _ClinicId = value;
                NotifyOfPropertyChange(() => ClinicId);
            }
        }

        public string FoldernameWithPath {
            get { return _foldernameWithPath; }
            set {
                _foldernameWithPath = value;
                NotifyOfPropertyChange(() => FoldernameWithPath);
            }
        }

        public string FilenameWithPath {
            get { return _FilenameWithPath; }
            set {
                _FilenameWithPath = value;
                NotifyOfPropertyChange(() => FilenameWithPath);
            }
        }

        public string DocumentPath {
            get { return _DocumentPath; }
            set {
                _DocumentPath = value;
                NotifyOfPropertyChange(() => DocumentPath);
            }
        }

        public string DocumentEVPath {
            get { return _DocumentEVPath; }
            set {
                _DocumentEVPath = value;
                NotifyOfPropertyChange(() => DocumentEVPath);
            }
        }

        public string ButtonName {
            get { return _ButtonName; }
            set {
                _ButtonName = value;
                NotifyOfPropertyChange(() => ButtonName);
            }
        }


        /// <summary>
        /// The db argument becomes NewDB. OldDB, CompanyName and the path properties start as null,
        /// and CompanyId and ClinicId start at 0.
        /// </summary>
        public MigrationViewModel(string db) {
            NewDB = db;
            LoadItems();
        }

        public async Task LoadItems() {
        }

        /// <summary>
        /// Checking the box shows the enter area and hides the choose area. Hidden keeps each
        /// control's layout space, so the surrounding layout does not shift when they swap.
        /// </summary>
        public void CheckBoxActivated() {
            ChooseName = Visibility.Hidden;
            EnterName = Visibility.Visible;
        }

        /// <summary>
        /// Unchecking reverses the swap done by CheckBoxActivated, showing the choose area and
        /// hiding the enter area.
        /// </summary>
        public void CheckBoxDeActivated() {
            ChooseName = Visibility.Visible;
            EnterName = Visibility.Hidden;
        }

        public async Task CreateNew() {
        }

        public async Task Migrate() {
        }

        public async Task MigrationWithRoom() {
        }

        public async Task Corection() {
        }

        public async Task ImagesMigrating() {
        }

        public async Task CreatingThumbnails() {
        }

        public async Task CreatingDocuments() {
        }

        public async Task CreatingMedImages() {
        }

        /// <summary>
        /// FoldernameWithPath is assigned only when the dialog returns OK. Cancelling or closing
        /// the dialog leaves any earlier selection unchanged.
        /// </summary>
        public void OpenFolder() {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                FoldernameWithPath = dlg.SelectedPath;
            }
        }

        /// <summary>
        /// Stores the full path of the chosen file, not just its name. As with the folder pickers,
        /// a cancelled dialog keeps the previous value.
        /// </summary>
        public void OpenFile() {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                FilenameWithPath = dlg.FileName;
            }
        }

        /// <summary>
        /// Despite the method name, this opens a folder picker, not a file picker, and stores the
        /// chosen folder path in DocumentPath.
        /// </summary>
        public void OpenDocFile() {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                DocumentPath = dlg.SelectedPath;
            }
        }

        /// <summary>
        /// This also opens a folder picker, filling DocumentEVPath independently of DocumentPath,
        /// so the two folders can differ.
        /// </summary>
        public void OpenDocEVFile() {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                DocumentEVPath = dlg.SelectedPath;
            }
        }

        public async void BookingAccount() {
        }

        public async void BookingAndPayment() {
        }

        /// <summary>
        /// Environment.Exit(0) ends the whole process at once with exit code 0, rather than closing
        /// only this screen. Caliburn's normal deactivation and close sequence for the screen does
        /// not run.
        /// </summary>
        public void Close() {
            System.Environment.Exit(0);
        }

    }
}
