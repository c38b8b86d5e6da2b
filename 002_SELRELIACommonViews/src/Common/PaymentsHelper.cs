/*
 * Two print confirmation prompts that share the printRates title and differ only in their message
 * resource. Each returns the shared confirmation helper's answer unchanged.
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
    public static class PaymentsHelper
    {
        public static bool PaymentsPrintConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.printRates, Resources.printRatesConfirm);
        }
        public static bool PaymentsPrintOldConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.printRates, Resources.printOldRatesConfirm);
        }
    }
}
