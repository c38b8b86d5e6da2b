/*
 * Records whether a new invoice should take all treatment lines or only the selected ones in the
 * public option field, then closes the screen with a true result.
 */
using Caliburn.Micro;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using SELRELIA.CommonViews.Common;
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Treatments.ViewModels
{
    public class NewInvoiceOptionsViewModel : Screen
    {
        public InvoiceCreationOptions option = InvoiceCreationOptions.None;

        public NewInvoiceOptionsViewModel()
        {

        }

        public void AllTreatmentLinesOptionSelected()
        {
            option = InvoiceCreationOptions.All;

            TryCloseAsync(true);
        }

        public void SelectedTreatmentLinesOptionSelected()
        {
            option = InvoiceCreationOptions.Selected;

            TryCloseAsync(true);
        }
        public void Close()
        {
            // Cancel also closes with true, so only the None value marks that nothing was chosen.
            option = InvoiceCreationOptions.None;
            TryCloseAsync(true);
        }
    }
}
