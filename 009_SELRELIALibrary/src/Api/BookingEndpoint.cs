/*
 * Wraps the booking and booking-case HTTP API as typed async calls over the client held by the
 * injected call manager. Each method builds a route from its arguments, awaits a GET, POST or
 * DELETE, and on a success status deserializes the JSON reply into a Booking, a BookingCase or a
 * list of them. On any non-success status the response body text becomes the message of a thrown
 * Exception, so callers see the server's error text but not the status code. Writes post the whole
 * object as JSON through a JsonMediaTypeFormatter, while the delete builds its own request because
 * it must carry a body.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;

namespace SELRELIA.Library.Api
{

    /// <summary>
    /// Sets no base address or headers itself, so every request carries whatever the manager's
    /// client was configured with.
    /// </summary>
    public class BookingEndpoint
    {
        /// <summary>
        /// Read again on every call, so the next request uses whatever client the manager exposes
        /// at that moment.
        /// </summary>
        private IApiCallManager _apiCallManager;
        /// <summary>
        /// A null manager is accepted here and only fails, with a NullReferenceException, on the
        /// first request.
        /// </summary>
        public BookingEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// The id is appended unescaped, so it must already be a valid path segment: "C7" gives GET
        /// /api/Booking/GetBookingsByIdClinic/C7, resolved from the host root of the base address
        /// because of the leading slash.
        /// </summary>
        public async Task<List<Booking>> GetBookingsByIdClinic(string idClinic)
        {
            // The body is read with await inside the using block because the response, and its
            // content, are disposed when the block ends.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Booking/GetBookingsByIdClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync deserializes with the formatter that matches the reply's content
                    // type; a JSON null body yields null rather than an empty list.
                    return await response.Content.ReadAsAsync< List<Booking>>();
                }
                else
                {
                    // The message is the raw body text, which may be empty; the status code is not
                    // kept in the exception.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Booking>> GetBookingsByIdPerson(string idPerson, int idLanguage)
        {
            // Interpolated route: person "P1" with language 2 gives
            // /api/Booking/GetBookingsByIdPerson/P1/lang2, the number joined to "lang" in one
            // segment.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Booking/GetBookingsByIdPerson/{idPerson}/lang{idLanguage}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Booking>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// The integer is rendered with ToString, so 15 gives
        /// /api/Booking/GetBookingsByIdBookingCase/15.
        /// </summary>
        public async Task<List<Booking>> GetBookingsByIdBookingCase(Int32 idBookingCase)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Booking/GetBookingsByIdBookingCase/" + idBookingCase.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Booking>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// A null id concatenates as empty text, leaving the route as
        /// /api/Booking/GetBookingsByIdPayment/ with nothing after the slash.
        /// </summary>
        public async Task<List<Booking>> GetBookingsByIdPayment(string idPayment)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Booking/GetBookingsByIdPayment/" + idPayment))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Booking>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Here the language is its own segment: invoice "I9" in language 1 gives
        /// /api/Booking/GetBookingsByIdInvoice/I9/lang/1.
        /// </summary>
        public async Task<List<Booking>> GetBookingsByIdInvoice(string idInvoice, int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Booking/GetBookingsByIdInvoice/{idInvoice}/lang/{idLanguage}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Booking>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns one booking; a JSON null reply gives null, so callers must check before use.
        /// </summary>
        public async Task<Booking> GetBookingById(string idBooking)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Booking/GetBookingById/" + idBooking))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Booking>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The reply is read back as a new Booking; the argument itself is never updated, so any
        /// values the server fills in are only seen on the returned object.
        /// </summary>
        public async Task<Booking> InsertBooking(Booking Booking)
        {
            // PostAsync wraps the object in ObjectContent and serializes it with a formatter
            // created fresh for this call, whose default settings decide how the JSON is written.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<Booking>("/api/Booking/InsertBooking",Booking, new JsonMediaTypeFormatter() ))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Booking>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Posts the request wrapper instead of a Booking; its type is inferred from the argument,
        /// and the reply is still parsed as a Booking.
        /// </summary>
        public async Task<Booking> InsertReminderBookingAndUpdateInvoice(InsertReminderRequest request)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Booking/InsertReminderBookingAndUpdateInvoice", request , new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Booking>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Sends the same JSON as InsertBooking to a different route, so the two differ only in
        /// what the server does with it.
        /// </summary>
        public async Task<Booking> InsertBookingAndUpdateInvoice(Booking Booking)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<Booking>("/api/Booking/InsertBookingAndUpdateInvoice",Booking, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Booking>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Updates use POST, not PUT, so the route must accept POST; the result is the object the
        /// server sends back.
        /// </summary>
        public async Task<Booking> UpdateBooking(Booking Booking)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<Booking>("/api/Booking/UpdateBooking",Booking, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Booking>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }



        /// <summary>
        /// The language number is the last segment: 3 gives /api/Booking/GetAllBookingCase/3.
        /// </summary>
        public async Task<List<BookingCase>> GetAllBookingCase(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Booking/GetAllBookingCase/" + idLanguage.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<BookingCase>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Id 8 gives /api/Booking/GetBookingCaseById/8; a JSON null reply yields null.
        /// </summary>
        public async Task<BookingCase> GetBookingCaseById(int idBookingCase)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Booking/GetBookingCaseById/" + idBookingCase.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<BookingCase>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Like InsertBooking but for a BookingCase, read back as a new object.
        /// </summary>
        public async Task<BookingCase> InsertBookingCase(BookingCase BookingCase)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<BookingCase>("/api/Booking/InsertBookingCase",BookingCase, new JsonMediaTypeFormatter() ))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<BookingCase>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Also sent with POST; the returned BookingCase is a fresh copy from the reply.
        /// </summary>
        public async Task<BookingCase> UpdateBookingCase(BookingCase BookingCase)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<BookingCase>("/api/Booking/UpdateBookingCase",BookingCase, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<BookingCase>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteBookingCase(BookingCase BookingCase)
        {
            // Nelze použít metodu DeleteAsync, ta nemá tělo zprávy tak je nutné použít SendAsync, ale tato metoda ale zase neumá serializovat JsonContent, proto serializace je jako string a pomocí http metody Delete
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/Booking/DeleteBookingCase"),
                Content = new StringContent(JsonConvert.SerializeObject(BookingCase), Encoding.UTF8, "application/json")
            };
            // SendAsync sends the message exactly as built, so its method, URI and JSON body are
            // used unchanged.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                // Only failure is reported; a success body is ignored and the task completes with
                // no value.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}
