/*
 * Two confirmation prompts for setting a recall period. They share the recallPeriodSet title and
 * differ only in their message resource, and each returns the shared helper's answer unchanged.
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
    public static class RecallHelper
    {
        public static bool RecalDentistSetUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.recallPeriodSet, Resources.recallDentistSetPeriodConfirm);
        }

        public static bool RecalDHSetUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.recallPeriodSet, Resources.recallDHSetPeriodConfirm);
        }
    }
}
