/*
 * A dialog view model that shows a title and a question. Yes closes it with true and No with
 * false, and Caliburn.Micro uses that value as the dialog result when the model is shown as a
 * dialog.
 */
using Caliburn.Micro;
using SELRELIA.Translations;

namespace SELRELIA.CommonViews.ViewModels
{
    public class YesNoViewModel : Screen
    {
        private string _title;
        private string _question;
        private string _yes;
        private string _no;

        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                _title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        public string Question
        {
            get
            {
                return _question;
            }

            set
            {
                _question = value;
                NotifyOfPropertyChange(() => Question);
            }
        }

        public YesNoViewModel(string title, string question)
        {
            Title = title;
            Question = question;
        }

        public void Yes()
        {
            // The close task is not awaited, so Yes returns before closing has finished.
            TryCloseAsync(true);
        }

        public void No()
        {
            TryCloseAsync(false);
        }
    }
}
