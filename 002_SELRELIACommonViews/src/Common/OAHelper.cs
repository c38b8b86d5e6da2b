/*
 * Three confirmation prompts for deletions. Each passes its own localized title and message
 * resource pair to the shared confirmation helper and returns the helper's answer unchanged.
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
    public static class OAHelper
    {
        /// <summary>
        /// These methods differ only in the resource strings they pass, so a new prompt needs
        /// matching entries in the Translations resources.
        /// </summary>
        public static bool AODeletePractitionerUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.deletePractOA, Resources.deletePractOAConfirm);
        }

        public static bool AODeleteAppTypeUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.deleteAppTypeAO, Resources.deleteAppTypeAOConfirm);
        }

        public static bool AODeleteAvailabilityUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.deleteAvailabilityAO, Resources.deleteAvailabilityAOConfirm);
        }
    }
}
