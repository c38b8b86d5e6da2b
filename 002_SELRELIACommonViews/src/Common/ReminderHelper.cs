/*
 * Confirmation prompts for reminder actions. Two of them concern the stop setting, and three,
 * under the shared reminderSend title, cover sending by SMS, email or letter with the given count
 * added to the message. Each returns the shared confirmation helper's answer unchanged.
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
    public static class ReminderHelper
    {
        public static bool ReminderClearStopUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.reminderClearStop, Resources.reminderClearStopConfirm);
        }
        public static bool ReminderSetToStopUserConfirmation()
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.reminderSetStop, Resources.reminderSetStopConfirm);
        }

        public static bool ReminderSendingSMSConfirmation(int count)
        {
            // The message is the resource text followed by a space, the count and " ?", so with a
            // count of 12 it ends in "12 ?". The email and letter prompts below build their
            // message the same way.
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.reminderSend, Resources.reminderSendSMSConfirm + " " + count.ToString() + " ?");
        }

        public static bool ReminderSendingEmailConfirmation(int count)
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.reminderSend, Resources.reminderSendEmailConfirm + " " + count.ToString() + " ?");
        }

        public static bool ReminderSendingLetterConfirmation(int count)
        {
            return BaseTableEntryDeleteHelper.ActionConfirmation(Resources.reminderSend, Resources.reminderSendLetterConfirm + " " + count.ToString() + " ?");
        }
    }
}
