/*
 * Client for the payment, partial-payment and partial-payment-rate routes of the web API, with
 * every request sent through the HttpClient exposed by the injected IApiCallManager. The reads,
 * inserts and updates share one pattern: send the request, deserialize the body into the expected
 * type on a success status, and otherwise throw an Exception whose message is the raw response
 * body. Inserts and updates POST the object as JSON through a new JsonMediaTypeFormatter. The
 * deletes and the storno build a DELETE request by hand so the object can travel as a JSON body.
 * The class holds no state of its own beyond the manager.
 */
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System.Net.Http.Formatting;


namespace SELRELIA.Library.Api
{
    public class PaymentEndpoint
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced. Its ApiClient supplies the base
        /// address for every request, so it must be configured before any method here is called.
        /// </summary>
        private IApiCallManager _apiCallManager;
        public PaymentEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// The route starts with '/', so HttpClient resolves it from the host root of BaseAddress
        /// and drops any path the base address has. The id is appended unescaped, so it must not
        /// contain characters such as '/' or '?', which would change the route.
        /// </summary>
        public async Task<List<Payment>> GetPaymentsByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Payment/GetPaymentsByIdClinic/" + idClinic))
            {
                // IsSuccessStatusCode covers any 2xx status. The body is then read as JSON into
                // the list before the using block disposes the response.
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Payment>>();
                }
                else
                {
                    // Failures surface only as a plain Exception carrying the response body text,
                    // not the status code. An empty error body gives an empty message, and every
                    // method in this class fails the same way.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Same pattern as the clinic lookup, keyed by invoice id, and it returns the whole list
        /// the server sends.
        /// </summary>
        public async Task<List<Payment>> GetPaymentsByIdInvoice(string idInvoice)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Payment/GetPaymentsByIdInvoice/" + idInvoice))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Payment>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Payment>> GetPaymentsByIdPerson(string idPerson, int idLanguage)
        {
            // Both values are interpolated into the path. For example, idPerson 42 with idLanguage
            // 1 requests /api/Payment/ListForPerson/42/Lang/1, and the int becomes text through
            // its ToString.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Payment/ListForPerson/{idPerson}/Lang/{idLanguage}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Payment>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Reads a single Payment object rather than a list, so the success body must be one JSON
        /// object.
        /// </summary>
        public async Task<Payment> GetPaymentById(string idPayment)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Payment/GetPaymentById/" + idPayment))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Payment>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// The returned payment is a new object deserialized from the reply. The argument is not
        /// updated, so values the server fills in exist only on the result.
        /// </summary>
        public async Task<Payment> InsertPayment(Payment Payment)
        {
            using (HttpResponseMessage response =
                await _apiCallManager.ApiClient.PostAsync("/api/Payment/InsertPayment", Payment, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Payment>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Posts a payment but reads the reply as a Person, so this route's success body must be a
        /// person object, not a payment.
        /// </summary>
        public async Task<Person> InsertPrePayment(Payment Payment)
        {
            using (HttpResponseMessage response =
                await _apiCallManager.ApiClient.PostAsync("/api/Payment/InsertPrePayment", Payment, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Person>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Updates go out as POST to their own UpdatePayment route rather than as PUT. The result
        /// is the server's copy, deserialized fresh.
        /// </summary>
        public async Task<Payment> UpdatePayment(Payment Payment)
        {
            using (HttpResponseMessage response =
                await _apiCallManager.ApiClient.PostAsync("/api/Payment/UpdatePayment", Payment, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Payment>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Built by hand because HttpClient.DeleteAsync takes no content, and this route receives
        /// the whole payment as a JSON body. The path is appended as text to BaseAddress instead of
        /// being resolved against it, so BaseAddress must end with '/', or its last segment and
        /// "api" run together. A null BaseAddress leaves a relative string, which new Uri rejects
        /// with UriFormatException.
        /// </summary>
        public async Task DeletePayment(Payment Payment)
        {
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Payment/DeletePayment"),
                Content = new StringContent(JsonConvert.SerializeObject(Payment), System.Text.Encoding.UTF8, "application/json"),
            };

            // Only the response is disposed. A success status ends the method without reading the
            // body, so nothing is returned to the caller.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }




        /// <summary>
        /// Reads partial payments for a clinic as a list. The id is appended unescaped, as in the
        /// other lookups.
        /// </summary>
        public async Task<List<PartlyPayment>> GetPartlyPaymentsByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Payment/GetPartlyPaymentsByIdClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<PartlyPayment>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Although the method name is plural, it calls the singular GetPartlyPaymentByIdInvoice
        /// route and reads one PartlyPayment, so the success body must be a single object, not a
        /// list.
        /// </summary>
        public async Task<PartlyPayment> GetPartlyPaymentsByIdInvoice(string idInvoice)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Payment/GetPartlyPaymentByIdInvoice/" + idInvoice))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PartlyPayment>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Unlike GetPaymentsByIdPerson, no language id is sent. The person id alone forms the
        /// route.
        /// </summary>
        public async Task<List<PartlyPayment>> GetPartlyPaymentsByIdPerson(string idPerson)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Payment/GetPartlyPaymentsByIdPerson/" + idPerson))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<PartlyPayment>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Reads one partial payment by its own id. This is a way to reload it after a call such as
        /// StornoPartlyPayment that returns nothing.
        /// </summary>
        public async Task<PartlyPayment> GetPartlyPaymentById(string idPartlyPayment)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Payment/GetPartlyPaymentById/" + idPartlyPayment))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PartlyPayment>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// The book flag goes into the path through bool.ToString, which yields "True" or "False".
        /// For example, book true posts to /api/Payment/InsertPartlyPayment/True, so the server
        /// route must accept that capitalization.
        /// </summary>
        public async Task<PartlyPayment> InsertPartlyPayment(PartlyPayment PartlyPayment, bool book)
        {
            using (HttpResponseMessage response =
                await _apiCallManager.ApiClient.PostAsync($"/api/Payment/InsertPartlyPayment/{book}", PartlyPayment, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PartlyPayment>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Posts the whole partial payment to its own booking route, separate from
        /// InsertPartlyPayment's book flag. The returned object is the server's copy, and the
        /// argument is left unchanged.
        /// </summary>
        public async Task<PartlyPayment> BookPartlyPayment(PartlyPayment PartlyPayment)
        {
            using (HttpResponseMessage response =
                await _apiCallManager.ApiClient.PostAsync("/api/Payment/BookPartlyPayment", PartlyPayment, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PartlyPayment>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Updates use POST, like UpdatePayment, and return a freshly deserialized partial payment.
        /// </summary>
        public async Task<PartlyPayment> UpdatePartlyPayment(PartlyPayment PartlyPayment)
        {
            using (HttpResponseMessage response =
                await _apiCallManager.ApiClient.PostAsync("/api/Payment/UpdatePartlyPayment", PartlyPayment, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PartlyPayment>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Same hand-built DELETE as DeletePayment: the partial payment is sent as a JSON body, and
        /// the path is appended to BaseAddress, which must end with '/'.
        /// </summary>
        public async Task DeletePartlyPayment(PartlyPayment PartlyPayment)
        {
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Payment/DeletePartlyPayment"),
                Content = new StringContent(JsonConvert.SerializeObject(PartlyPayment), System.Text.Encoding.UTF8, "application/json"),
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Sends the DELETE verb with the partial payment as a JSON body to the StornoPartlyPayment
        /// route, not to DeletePartlyPayment. Nothing is read back, so any state the server changes
        /// must be fetched again, for example through GetPartlyPaymentById.
        /// </summary>
        public async Task StornoPartlyPayment(PartlyPayment PartlyPayment)
        {
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Payment/StornoPartlyPayment"),
                Content = new StringContent(JsonConvert.SerializeObject(PartlyPayment), System.Text.Encoding.UTF8, "application/json"),
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Reads every rate the server lists for one partial payment, keyed by the partial
        /// payment's id.
        /// </summary>
        public async Task<List<PartlyPaymentRate>> GetPartlyPaymentRateByIdPartlyPayment(string idPartlyPayment)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Payment/GetPartlyPaymentRateByIdPartlyPayment/" + idPartlyPayment))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<PartlyPaymentRate>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Reads one rate by its own id, so the body must be a single object.
        /// </summary>
        public async Task<PartlyPaymentRate> GetPartlyPaymentRateById(string idPartlyPaymentRate)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Payment/GetPartlyPaymentRateById/" + idPartlyPaymentRate))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PartlyPaymentRate>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts a new rate as JSON and returns the server's version of it, which is where any
        /// server-assigned values appear.
        /// </summary>
        public async Task<PartlyPaymentRate> InsertPartlyPaymentRate(PartlyPaymentRate PartlyPaymentRate)
        {
            using (HttpResponseMessage response =
                await _apiCallManager.ApiClient.PostAsync("/api/Payment/InsertPartlyPaymentRate", PartlyPaymentRate, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PartlyPaymentRate>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Rate updates also use POST, matching the other updates in this class.
        /// </summary>
        public async Task<PartlyPaymentRate> UpdatePartlyPaymentRate(PartlyPaymentRate PartlyPaymentRate)
        {
            using (HttpResponseMessage response =
                await _apiCallManager.ApiClient.PostAsync("/api/Payment/UpdatePartlyPaymentRate", PartlyPaymentRate, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PartlyPaymentRate>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Built by hand like the other deletes, because the rate travels as a JSON body.
        /// BaseAddress must end with '/' for the appended path to form a valid route.
        /// </summary>
        public async Task DeletePartlyPaymentRate(PartlyPaymentRate PartlyPaymentRate)
        {
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Payment/DeletePartlyPaymentRate"),
                Content = new StringContent(JsonConvert.SerializeObject(PartlyPaymentRate), System.Text.Encoding.UTF8, "application/json"),
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}
