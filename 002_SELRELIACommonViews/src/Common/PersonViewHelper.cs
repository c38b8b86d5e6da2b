/*
 * Shows a modal person-picker window bound to its view model. It returns the chosen person, or
 * null when the dialog is not confirmed or any step fails.
 */
using SELRELIA.CommonViews.Views;
using SELRELIA.CommonViews.ViewModels;
using Caliburn.Micro;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;

namespace SELRELIA.CommonViews.Common
{
    public static class PersonViewHelper
    {

        public static PelleZo.ApiResponse.Person SelectPerson(EndpointFactory endpointFactory, double left = 0, double top = 0)
        {
            try
            {
                var model = new SelectPersonViewModel(endpointFactory);
                var dialog = new SelectPersonView();
                ViewModelBinder.Bind(model, dialog, null);
                // Zero stands for "not given" for each coordinate. With left 300 and top 0, only
                // Left is set and Top keeps its default value.
                if (left != 0 || top != 0)
                {
                    dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                    if (left != 0) dialog.Left = left;
                    if (top != 0) dialog.Top = top;
                }
                return dialog.ShowDialog() != true ? null : model.Person;
            }
            catch (System.Exception ex)
            {
                // The error is shown to the user and null is returned, the same as for a cancelled
                // dialog.
                ExceptionHelper.ShowErrorView(ex);
            }
            return null;
        }
    }
}
