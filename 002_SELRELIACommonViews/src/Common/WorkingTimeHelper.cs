/*
 * Asks for confirmation before deleting a working-time entry. It passes the workingTimeDelete
 * title and message resources to the shared confirmation helper and returns the helper's answer.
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
    public static class WorkingTimeHelper
    {
        public static bool WorkingTimeDeleteUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.workingTimeDelete, Resources.workingTimeDeleteConfirm);
        }
    }
}
