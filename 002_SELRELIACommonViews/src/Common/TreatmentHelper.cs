/*
 * Nine confirmation prompts for treatment and invoice editing. Each pairs a localized title with a
 * message and returns the shared confirmation helper's answer unchanged. Three of them, Modify,
 * AddNew and LinesUnsaved, share the unsavedChanges title and differ only in their message.
 */
using System.Windows;
using SELRELIA.CommonViews.Views;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.Translations;
using SELRELIA.Library.Api;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using Caliburn.Micro;

namespace SELRELIA.CommonViews.Common
{
    public static class TreatmentHelper
    {
        /// <summary>
        /// BaseTableEntryDeleteHelper.ActionConfirmation handles every prompt in this class, both
        /// deletions and other actions, so a change to its behavior affects all nine.
        /// </summary>
        public static bool TreatmentDeleteUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.treatmentDelete, Resources.treatmentDeleteConfirm);
        }

        public static bool TreatmentModifyUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.unsavedChanges, Resources.treatmentModifyConfirm);
        }

        public static bool TreatmentAddNewUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.unsavedChanges, Resources.treatmentAddNewConfirm);
        }

        public static bool TreatmentPositionDeleteUserConfirmation()
        {
            // The message key is passed exactly as it is spelled in the resources, so renaming it
            // there means changing it here too.
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.selectedPositionsDelete, Resources.selectedPositionsDeleteConfrim);
        }

        public static bool TreatmentAddNewInvoicesUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.noInvoicesAvailable, Resources.noInvoicesAvailableConfirm);
        }

        public static bool TreatmentLinesUnsavedUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.unsavedChanges, Resources.unsavedTreatmentLines);
        }

        public static bool TreatmentNoInvoicesInWorkUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.noInvoiceInWork, Resources.noInvoiceInWorkConfirm);
        }

        public static bool TreatmentAddInvoiceLinesUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.addInvoiceLine, Resources.addInvoiceLineConfirm);
        }

        public static bool TreatmentInvoiceDeleteLinesUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.deleteInvoice, Resources.deleteInvoiceConfirm);
        }
    }
}
