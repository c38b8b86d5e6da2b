using System.Windows;
using SELRELIA.CommonViews.Views;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.Translations;
using SELRELIA.CommonViews.Controls;
using SELRELIA.Library.Api;
using SELRELIA.Library.Application;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using SELRELIA.Imaging;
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
