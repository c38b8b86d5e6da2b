/*
 * Calls the messaging routes: a credit check, sending an email and sending an SMS. The credit
 * check and the SMS send return the server's reply as a string, and the email send returns a bool.
 * Every reply is read through the media-type formatters. Non-success statuses throw an Exception
 * holding the response body.
 */
using PelleZo.ApiRequest;
using System.Net.Http;
using System;
using System.Threading.Tasks;
using System.Net.Http.Formatting;


namespace SELRELIA.Library.Api
{
    public class SmsAndEmailEndPoint
    {
        private IApiCallManager _apiCallManager;

        public SmsAndEmailEndPoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        // GET api/smsandemail/CheckCredits
        public async Task<string> CheckCredits()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/smsandemail/CheckCredits"))
            {
                if (response.IsSuccessStatusCode)
                {
                    // The body is read through the formatters, not as raw text, so it must be in a
                    // format they parse, such as a JSON string literal.
                    string reply = await response.Content.ReadAsAsync<string>(); 
                    return reply;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // POST api/smsandemail/SendEmail
        public async Task<bool> SendEmail(EmailMessage email)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/smsandemail/SendEmail", email, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    // A success status alone is not the outcome. The bool deserialized from the
                    // body is what the caller receives.
                    bool result = await response.Content.ReadAsAsync<bool>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // POST api/smsandemail/SendSms
        public async Task<string> SendSms(SmsMessage sms)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/smsandemail/SendSms", sms, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    // As with the credit check, the reply must be a parseable string such as JSON,
                    // and it is passed back unchanged.
                    string reply = await response.Content.ReadAsAsync<string>();
                    return reply;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}
