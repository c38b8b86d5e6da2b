/*
 * Holds the header and message for a confirmation dialog. Confirm closes it with a true result and
 * Close with false, which is how the caller learns the choice.
 */
using SELRELIA.CommonViews.ViewModels;

namespace SELRELIA.CommonViews.ViewModels
{
    public class ActionConfirmationViewModel : Caliburn.Micro.Screen
    {
        private string _header;

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                NotifyOfPropertyChange(() => Header);
            }
        }
        private string _message;

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                NotifyOfPropertyChange(() => Message);
            }
        }

        /// <summary>
        /// Values go straight into the fields, since no view is bound yet at construction.
        /// </summary>
        public ActionConfirmationViewModel(string header, string message)
        {
            _header = header;
            _message = message;
        }
        public void Close()
        {
            TryCloseAsync(false);
        }

        public void Confirm()
        {
            TryCloseAsync(true);
        }
    }
}
