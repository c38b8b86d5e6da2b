/*
 * Shows a modal dialog for choosing an invoice-creation option and returns the option held by the
 * dialog's view model once the dialog closes.
 */
using Caliburn.Micro;
using SELRELIA.Treatments.ViewModels;
using SELRELIA.Treatments.Views;

public enum InvoiceCreationOptions
{
    All,
    Selected,
    None
}

namespace SELRELIA.Treatments.Common
{
    public static class AskForInvoiceHelper
    {
        public static InvoiceCreationOptions AskForOption()
        {
            NewInvoiceOptionsViewModel optionsVM = new NewInvoiceOptionsViewModel();
            NewInvoiceOptionsView view = new NewInvoiceOptionsView();
            // Binding comes before ShowDialog because ShowDialog blocks until the window closes,
            // after which the chosen option is read.
            ViewModelBinder.Bind(optionsVM, view, null);
            view.ShowDialog();

            return optionsVM.option;
        }
    }
}
