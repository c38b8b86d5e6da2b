/*
 * Shows a modal yes/no window bound to its view model. It returns true only when the dialog result
 * is true, and closing the window any other way gives false.
 */
using SELRELIA.CommonViews.Views;
using SELRELIA.CommonViews.ViewModels;
using Caliburn.Micro;

namespace SELRELIA.CommonViews.Common
{
    public static class YesNoHelper
    {
        public static bool AskYesNo(string title, string question)
        {
            var yesNoView = new YesNoView();
            var yesNoVM = new YesNoViewModel(title, question);
            ViewModelBinder.Bind(yesNoVM, yesNoView, null);
            return yesNoView.ShowDialog() == true;
        }
    }
}
