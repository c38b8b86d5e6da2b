/*
 * Backs a dialog that sends a free-text message to the support address taken from configuration.
 * The endpoint factory is taken from SharedData when the view model is built, but the clinic is
 * read from SharedData only at send time, so a selected clinic must exist by then. The view closes
 * only after the send helper reports success.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Message;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;

namespace SELRELIA.CommonViews.ViewModels
{
    public class SendInfoEmailViewModel : Screen
    {
        /// <summary>
        /// Read once per instance from app settings; a missing SupportEmail key leaves it null.
        /// </summary>
        public string AdminEmailAddress { get; set; } = ConfigurationManager.AppSettings["SupportEmail"];
        public string Subject { get; set; } = "Email to support from ";
        
        private EndpointFactory _endpointFactory;
        public SendInfoEmailViewModel()
        {
            _endpointFactory = SharedData.EndpointFactory;         
        }

        public string Body { get; set; }

        public async Task SendEmailMessage()
        {
            EmailMessage email = new EmailMessage();
            email.Attachments = new List<EmailAttachment>();
            email.IdClinic = SharedData.SelectedClinic.IdClinic;
            email.Body = Body;
            email.To = AdminEmailAddress;
            // The clinic name is appended to the fixed prefix, e.g. a clinic named North gives
            // "Email to support from North".
            email.Subject = Subject + SharedData.SelectedClinic.Name;             

            // On false the dialog stays open with Body unchanged, so the user can edit and send
            // again.
            if (await MessageHelper.TrySendEmail(_endpointFactory, null, email))
            {               
                TryCloseAsync();
            }
        }

        /// <summary>
        /// Records an outgoing message as delivered, in the general category, with no person
        /// attached. Failures go to the error handler instead of propagating, so the caller's flow
        /// continues.
        /// </summary>
        private async Task InsertMessageLog(string text, string to, Enums.MessageTypes type)
        {
            try
            {
                MessageLog messageLog = new MessageLog();
                messageLog.Contact = to;
                messageLog.IdClinic = SharedData.SelectedClinic.IdClinic;
                messageLog.IdPerson = null;
                messageLog.IdMessageType = (int)type;
                messageLog.Title = type.ToString();
                messageLog.Text = text;
                messageLog.Date = DateTime.Now;
                messageLog.Delivered = true;
                messageLog.IdMessageCategory = (int)Enums.MessageCategory.General;
                messageLog.IdPractitoner = "";

                await _endpointFactory.MessagesEndPoint.InsertMessageLog(messageLog);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Failed to insert message log");
            }
        }

        public void Close()
        {
            TryCloseAsync();
        }
    }
}
