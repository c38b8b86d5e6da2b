/*
 * Opens the send-message dialog for an appointment confirmation and works out which of a person's
 * phone numbers to use. GetPersonPhoneNumberAsync returns the only number directly, returns null
 * when there is none, and asks the user through a non-modal picker when there are several.
 * GetPersonPhoneNumberFirstOrDefault never asks; it takes the first number.
 * GetSelectedPhoneFromUserAsync turns the picker's callback into a Task through a
 * TaskCompletionSource, so callers can await the choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelleZo.ApiResponse;
using SELRELIA.Library.Api;
using SELRELIA.CommonViews.Views;
using SELRELIA.CommonViews.ViewModels;
using LibraryApi = SELRELIA.Library.Api;
using static SELRELIA.CommonViews.Common.ExceptionHelper;
using SELRELIA.Translations;
using System.Windows;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Utils;
using Caliburn.Micro;

namespace SELRELIA.CommonViews.Message
{
    public static class SendAppointmentSMSHelper
    {
        /// <summary>
        /// The body contains no await, so it runs to the end, including the modal dialog, before
        /// the returned task completes.
        /// </summary>
        public static async Task SendAppointmentConfirmationSMS(Appointment appointment, LibraryApi.EndpointFactory endpointFactory, PhoneNumber phone)
        {
            try
            {
                SendMessageView sendMessageView = new SendMessageView();
                SendMessageViewModel sendMessageViewModel = new SendMessageViewModel(endpointFactory, appointment.Person, appointment, phone, true, Enums.MessageCategory.AppointmentConfirmation);
                ViewModelBinder.Bind(sendMessageViewModel, sendMessageView, null);
                sendMessageView.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any exception from building or showing the dialog goes to ErrorHandling with
                // fixed English text.
                ErrorHandling(ex, "Send sms failed");
            }
        }

        public static async Task<PhoneNumber> GetPersonPhoneNumberAsync(Person person, Point? position = null, Window ownerWindow = null)
        {
            var cellPhones = person.GetPhoneNumbers();

            if (cellPhones.Count == 1)
            {
                return cellPhones.First();
            }

            // The picker only opens for two or more numbers; an empty list gives null.
            return cellPhones.Count > 1 ? await GetSelectedPhoneFromUserAsync(cellPhones, position, ownerWindow) : null;
        }

        public static PhoneNumber GetPersonPhoneNumberFirstOrDefault(Person person)
        {
            var cellPhones = person.GetPhoneNumbers();

            if (cellPhones.Count < 1)
            {
                return null;
            }

            return cellPhones.First();
        }

        public static Task<PhoneNumber> GetSelectedPhoneFromUserAsync(List<PhoneNumber> phones, Point? position = null, Window ownerWindow = null)
        {
            var tcs = new TaskCompletionSource<PhoneNumber>();

            var view = new PhoneNumberView();

            // The callback completes the task, closes the picker and re-enables the owner window.
            // TrySetResult keeps a second callback from throwing.
            var vm = new PhoneNumberViewModel(phones, (result) =>
            {
                tcs.TrySetResult(result);
                view.Close();

                if (ownerWindow != null)
                {
                    ownerWindow.IsEnabled = true;
                }
            });

            view.Owner = ownerWindow;

            ViewModelBinder.Bind(vm, view, null);

            if (position == null)
            {
                // Without a position, the picker is centered on screen and kept on top of other
                // windows.
                view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                view.Topmost = true;
            }
            else
            {
                // Left and Top place the picker's top-left corner at the given point, in WPF
                // device-independent units.
                view.Left = position.Value.X;
                view.Top = position.Value.Y;
            }

            bool _isClosing = false;

            // When the picker loses focus, it closes through the view model. The flag makes that
            // happen only once, even if Deactivated fires again during closing.
            view.Deactivated += (s, e) =>
            {

                if (_isClosing) return;

                _isClosing = true;

                vm.Close();
            };

            // Show is non-modal, so the method returns the pending task right away. The task
            // completes only when the view model invokes the callback.
            view.Show();

            return tcs.Task;

        }
    }
}
