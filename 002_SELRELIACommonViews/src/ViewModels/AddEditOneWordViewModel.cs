/*
 * Backs a small dialog that edits a single string shown under a header; nothing is sent to an
 * endpoint here, so the edited value stays in ChangingString when the dialog closes with true.
 */
using Caliburn.Micro;
using PelleZo.ApiResponse;
using SELRELIA.Library.Api;
using System.Threading.Tasks;

namespace SELRELIA.CommonViews.ViewModels
{
    public class AddEditOneWordViewModel : Screen
    {
        public EndpointFactory _endpointFactory;
        Clinic _clinic;
        string _changingString;
        string _header;

        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        public string ChangingString
        {
            get { return _changingString; }
            set
            {
                _changingString = value;
                NotifyOfPropertyChange(() => ChangingString);
            }
        }

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                NotifyOfPropertyChange(() => Header);
            }
        }

        public AddEditOneWordViewModel(EndpointFactory endpointFactory, Clinic clinic, string Word, string header)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            ChangingString = Word;
            Header = header;
        }

        public void Close()
        {
            TryCloseAsync(false);
        }
        /// <summary>
        /// Disables the pressed button so a second click does nothing, then closes the dialog with
        /// a true result; the method contains no await, so it completes synchronously.
        /// </summary>
        public async Task Save(object src)
        {
            (src as System.Windows.Controls.Button).IsEnabled = false;
            TryCloseAsync(true);
        }
    }
}
