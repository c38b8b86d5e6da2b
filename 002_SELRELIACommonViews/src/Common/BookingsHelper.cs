/*
 * Asks the user, through the shared confirmation dialog, whether to delete a booking or make a
 * storno. Each method returns true only when the dialog is confirmed.
 */
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Classes;
using SELRELIA.Translations;
using Newtonsoft.Json;
using System.Windows;

namespace SELRELIA.CommonViews.Common
{
    public static class BookingsHelper
    {
        public static bool BookingsDeleteUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.deleteBooking, Resources.deleteBookingConfirm);
        }

        public static bool BookingsMakeStornoUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.makeStorno, Resources.makeStornoConfirm);
        }
    }
}
