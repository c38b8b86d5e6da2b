/*
 * Wraps the remote Formular HTTP API in typed async calls for form lists, single forms and several
 * per-clinic settings objects (form, header, app card, invoice). Each call takes the shared
 * HttpClient from the injected IApiCallManager and sends a GET or a JSON POST to a relative path
 * under "/api/Formular/". On a success status it deserialises the body into the requested type.
 * Apart from ListFormular, any other status throws an Exception whose message is the response body
 * text. No state is held between calls beyond the manager reference, so the methods can be called
 * in any order.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
    public class FormularEndpoint
    {
        /// <summary>
        /// Read on every call through ApiClient, so the base address and default headers are
        /// whatever the manager holds at that moment.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public FormularEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }


       
        /// <summary>
        /// Unlike the other methods, every failure ends as a null result rather than an exception.
        /// This covers a non-success status, a transport error and a deserialisation error, so
        /// callers must check for null.
        /// </summary>
        public async Task<List<Formular>> ListFormular(int idLanguage)
        {
            try
            {
                // The path is relative and resolved against the client's BaseAddress; for example,
                // idLanguage 2 gives "/api/Formular/ListFormular/2".
                using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Formular/ListFormular/" + idLanguage))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsAsync<List<Formular>>();
                        return result;
                    }
                    else
                    {
                        // Thrown only so the catch below turns it into the null return; the body
                        // text ends up in message.
                        throw new Exception(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message ;
                // The caught exception's message is kept in a local only, so the caller learns
                // nothing about why the call failed.
                return null;
            }
        }
        /// <summary>
        /// A non-success status throws with the response body as the message, and transport
        /// exceptions from GetAsync reach the caller unchanged.
        /// </summary>
        public async Task<Formular> GetFormularById(int idFormular)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Formular/GetFormularById/" + idFormular))
            {
                if (response.IsSuccessStatusCode)
                {
                    // The result is read inside the using block, so the content is fully read
                    // before the response is disposed.
                    var result = await response.Content.ReadAsAsync<Formular>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Settings are looked up by both form id and clinic, for example 5 and "abc" giving
        /// "/api/Formular/GetFormularSettingsById/5/abc".
        /// </summary>
        public async Task<FormularSettings> GetFormularSettingsById(int idFormular, string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Formular/GetFormularSettingsById/" + idFormular + "/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<FormularSettings>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns the object the server sends back, deserialised from the response, not the
        /// argument that was passed in.
        /// </summary>
        public async Task<FormularSettings> UpdateFormularSettings(FormularSettings FormularSettings)
        {

            // A new JsonMediaTypeFormatter is created for each call and serialises the argument as
            // the JSON request body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<FormularSettings>("/api/Formular/UpdateFormularSettings",
                                                       FormularSettings, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<FormularSettings>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        /// <summary>
        /// Header settings are keyed by clinic alone, with no form id in the path.
        /// </summary>
        public async Task<FormularHeaderSettings> GetFormularHeaderSettingsById(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Formular/GetFormularHeaderSettingsById/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<FormularHeaderSettings>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Follows the same JSON POST and echo pattern as UpdateFormularSettings.
        /// </summary>
        public async Task<FormularHeaderSettings> UpdateFormularHeaderSettings(FormularHeaderSettings FormularHeaderSettings)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<FormularHeaderSettings>("/api/Formular/UpdateFormularHeaderSettings",
                                                       FormularHeaderSettings, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<FormularHeaderSettings>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// App card settings are also fetched per clinic only.
        /// </summary>
        public async Task<FormularAppCardSettings> GetFormularAppCardSettingsById(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Formular/GetFormularAppCardSettingsById/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<FormularAppCardSettings>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<FormularAppCardSettings> UpdateFormularAppCardSettings(FormularAppCardSettings FormularAppCardSettings)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<FormularAppCardSettings>("/api/Formular/UpdateFormularAppCardSettings",
                                                       FormularAppCardSettings, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<FormularAppCardSettings>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Invoice settings are fetched per clinic only; a failure status throws with the body
        /// text.
        /// </summary>
        public async Task<FormularInvoiceSettings> GetFormularInvoiceSettingsById(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Formular/GetFormularInvoiceSettingsById/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<FormularInvoiceSettings>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns the server's version of the invoice settings after the update.
        /// </summary>
        public async Task<FormularInvoiceSettings> UpdateFormularInvoiceSettings(FormularInvoiceSettings FormularInvoiceSettings)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<FormularInvoiceSettings>("/api/Formular/UpdateFormularInvoiceSettings",
                                                       FormularInvoiceSettings, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<FormularInvoiceSettings>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

       

    }
}
