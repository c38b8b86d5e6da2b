using SELRELIA.CommonViews.Views;
using SELRELIA.CommonViews.ViewModels;
using Caliburn.Micro;

namespace SELRELIA.CommonViews.Common
{
    public static class LogOutHelper
    {
        /// <summary>
        /// Asks whether to sign out of the program; true only when the user confirms.
        /// </summary>
        public static bool LogOutConfirmation()
        {
            var view = new ActionConfirmationView();
            var vm = new ActionConfirmationViewModel("LOG OUT", "Sign out and close the program?");
            ViewModelBinder.Bind(vm, view, null);
            return view.ShowDialog() == true;
        }
    }
}
