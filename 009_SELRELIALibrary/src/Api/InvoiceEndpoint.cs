/*
 * Wraps the invoice routes of a backend HTTP service as async methods, covering invoices,
 * bookings, payments, invoice texts, delivery types, statuses and sending logs. Each method builds
 * a request from its arguments and sends it through the HttpClient exposed by the injected
 * IApiCallManager. On a 2xx status it deserializes the body into the response model; on any other
 * status it throws a plain Exception built from the body. No state is kept beyond the manager, so
 * calls do not depend on each other's order. GetPaymentInstruction returns the PaymentInstruction
 * type that PayInvoiceFromInstruction accepts, and the delete methods send their model as a
 * hand-built DELETE body.
 */
using PelleZo.ApiRequest;
using Newtonsoft.Json;
using System.Net.Http.Formatting;
using CalculationsService.CalcModel;
using PelleZo.ApiResponse;

namespace SELRELIA.Library.Api
{
    /// <summary>
    /// Holds no per-call state. Every method reads ApiClient from the manager at call time, so a
    /// change to the manager's client is picked up by the next call.
    /// </summary>
    public class InvoiceEndpoint
    {
        /// <summary>
        /// The only dependency. Every request goes through its ApiClient, whose BaseAddress
        /// resolves the relative routes used below.
        /// </summary>
        private IApiCallManager _apiCallManager;

        /// <summary>
        /// The manager is stored as given. A null argument is not rejected here; it surfaces as a
        /// NullReferenceException at the first call.
        /// </summary>
        public InvoiceEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }
        /// <summary>
        /// Posts the request as JSON and returns the invoice deserialized from the response, not a
        /// copy built from the request's data.
        /// </summary>
        public async Task<PelleZo.ApiResponse.Invoice> UpdateInvoiceOnEdit(UpdateInvoiceRequest request)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/UpdateInvoiceOnEdit", request))
            {
                // Only the status class is checked. The status code is not carried into the thrown
                // exception, so callers can tell failures apart only by the message text.
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync picks a formatter from the response's Content-Type, so the
                    // server must answer in a format the default formatters read, such as JSON.
                    var invoice = await response.Content.ReadAsAsync<PelleZo.ApiResponse.Invoice>();
                    return invoice;
                }
                else
                {
                    // The raw response body becomes the exception message, so an empty error body
                    // gives an exception with an empty message.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Wraps the invoice and the optional account code in one PrintInvoiceRequest. When
        /// idAccountCode is omitted, the request carries null for it. The argument object is not
        /// modified here, so the updated state is only in the returned invoice.
        /// </summary>
        public async Task<PelleZo.ApiResponse.Invoice> PrintInvoice(PelleZo.ApiResponse.Invoice invoice, int? idAccountCode = null)
        {
            // The whole invoice object is serialized into the body, so its full state reaches the
            // server, not just its id.
            var request = new PrintInvoiceRequest
            {
                Invoice = invoice,
                IdAccountCode = idAccountCode
            };

            // Same route pattern as the other posts: the leading slash resolves against the host
            // root of BaseAddress.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/PrintInvoice", request))
            {
                if (response.IsSuccessStatusCode)
                {
                    var newInvoice = await response.Content.ReadAsAsync<PelleZo.ApiResponse.Invoice>();
                    return newInvoice;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Sends only invoice.IdInvoice with the amount and difference limit, and returns the
        /// PaymentInstruction the server computes. A null invoice throws NullReferenceException
        /// before any request is made.
        /// </summary>
        public async Task<PaymentInstruction> GetPaymentInstruction(PelleZo.ApiResponse.Invoice invoice, decimal paymentAmount, decimal differenceLimit)
        {
            // This is the same PayInvoiceRequest type that PayInvoice uses, but IdAccountCode and
            // Remark are left at their defaults here, so the server receives those fields unset.
            var request = new PayInvoiceRequest
            {
                IdInvoice = invoice.IdInvoice,
                PaymentAmount = paymentAmount,
                DifferenceLimit = differenceLimit
            };

            // Posted rather than sent with GET because the request object travels as a JSON body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/InvoicePaymentInstruction", request))
            {
                if (response.IsSuccessStatusCode)
                {
                    var paymentInstruction = await response.Content.ReadAsAsync<PaymentInstruction>();
                    return paymentInstruction;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The invoice id is interpolated into the path without escaping. An id containing "/" or
        /// "?" changes the route, and a null id yields a route ending in "InvoiceBookingDetails/"
        /// with an empty last segment.
        /// </summary>
        public async Task<CalculationsService.CalcModel.InvoiceBookingDetails> GetBookingDetails(string idInvoice)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/InvoiceBookingDetails/{idInvoice}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    // Deserialized into the CalculationsService.CalcModel type rather than a
                    // PelleZo.ApiResponse type, unlike the other invoice calls in this class.
                    var paymentInstruction = await response.Content.ReadAsAsync<CalculationsService.CalcModel.InvoiceBookingDetails>();
                    return paymentInstruction;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Posts the booking itself as the body and returns the invoice from the response, as it
        /// stands after the StornoBooking route has processed the booking.
        /// </summary>
        public async Task<PelleZo.ApiResponse.Invoice> StornoBooking(PelleZo.ApiResponse.Booking booking)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/StornoBooking", booking))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoice = await response.Content.ReadAsAsync<PelleZo.ApiResponse.Invoice>();
                    return invoice;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        /// <summary>
        /// Same shape as StornoBooking but posts to DeleteBooking. Both take a Booking and answer
        /// with an Invoice, so callers can refresh their invoice from either result.
        /// </summary>
        public async Task<PelleZo.ApiResponse.Invoice> DeleteInvoiceBooking(PelleZo.ApiResponse.Booking booking)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/DeleteBooking", booking))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoice = await response.Content.ReadAsAsync<PelleZo.ApiResponse.Invoice>();
                    return invoice;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Only IdInvoice is taken from the invoice, and a null invoice throws before sending.
        /// Remark defaults to an empty string, not null, so a call without a remark still sends a
        /// string.
        /// </summary>
        public async Task<PelleZo.ApiResponse.Invoice> PayInvoice(PelleZo.ApiResponse.Invoice invoice, decimal paymentAmount, int idAccountCode, decimal differenceLimit, string remark = "")
        {
            // Unlike GetPaymentInstruction, this request fills IdAccountCode and Remark. Apart
            // from the route, those two fields are all that separate the two calls' bodies.
            var request = new PayInvoiceRequest
            {
                IdInvoice = invoice.IdInvoice,
                PaymentAmount = paymentAmount,
                IdAccountCode = idAccountCode,
                DifferenceLimit =differenceLimit,
                Remark = remark
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/PayInvoice", request))
            {
                if (response.IsSuccessStatusCode)
                {
                    var newInvoice = await response.Content.ReadAsAsync<PelleZo.ApiResponse.Invoice>();
                    return newInvoice;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        /// <summary>
        /// Posts the PaymentInstruction as the caller passes it; it is the type
        /// GetPaymentInstruction returns. The invoice in the response is returned.
        /// </summary>
        public async Task<PelleZo.ApiResponse.Invoice> PayInvoiceFromInstruction(PaymentInstruction instruction, AccountCode accountCode)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/PayInvoiceFromInstruction", instruction))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoice = await response.Content.ReadAsAsync<PelleZo.ApiResponse.Invoice>();
                    return invoice;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Posts the complete invoice to the ReadyToPrint route. The returned invoice carries
        /// whatever the server changed, and the argument stays as it was.
        /// </summary>
        public async Task<PelleZo.ApiResponse.Invoice> SetToReadyToPrint(PelleZo.ApiResponse.Invoice invoice)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/ReadyToPrint", invoice))
            {
                if (response.IsSuccessStatusCode)
                {
                    var treatment = await response.Content.ReadAsAsync<PelleZo.ApiResponse.Invoice>();
                    return treatment;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The target status id goes into the path while the invoice goes in the body. For example,
        /// idInvoiceStatus 3 posts to "/api/Invoice/PrintedStatusChange/3".
        /// </summary>
        public async Task<PelleZo.ApiResponse.Invoice> PrintedStatusChange(PelleZo.ApiResponse.Invoice invoice, int idInvoiceStatus)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/PrintedStatusChange/{idInvoiceStatus}", invoice))
            {
                if (response.IsSuccessStatusCode)
                {
                    var treatment = await response.Content.ReadAsAsync<PelleZo.ApiResponse.Invoice>();
                    return treatment;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Holt alle Rechnung anhand der Anfrage
        /// </summary>
        /// <returns>Liste von Rechnungen</returns>
        public async Task<List<PelleZo.ApiResponse.Invoice>> GetInvoicesByRequest(InvoicesRequest Request)
        {
            // The filter object travels in a POST body, which is why this query uses
            // PostAsJsonAsync instead of GetAsync like the per-clinic queries below.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/GetInvoicesByRequest", Request))
            {
                if (response.IsSuccessStatusCode)
                {
                    // A JSON body of null deserializes to a null list rather than an empty one, so
                    // callers that iterate the result need to allow for null.
                    var invoices = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.Invoice>>();
                    return invoices;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Holt alle Rechnung der Klinik
        /// </summary>
        /// <returns>Liste von Rechnungen</returns>
        public async Task<List<PelleZo.ApiResponse.Invoice>> GetInvoicesForClinic(string idClinic)
        {
            // idClinic forms the last path segment unescaped. A null or empty id gives a route
            // ending in "GetInvoicesForClinic/".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetInvoicesForClinic/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoices = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.Invoice>>();
                    return invoices;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Holt alle Rechnung der Behandlung
        /// </summary>
        /// <returns>Liste von Rechnungen</returns>
        public async Task<List<PelleZo.ApiResponse.Invoice>> GetInvoicesForTreatment(string idTreatment)
        {
            // Same list query as GetInvoicesForClinic, keyed by a treatment id instead of a clinic
            // id.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetInvoicesForTreatment/{idTreatment}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoices = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.Invoice>>();
                    return invoices;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Holt alle Factoring Rechnung
        /// </summary>
        /// <returns>Liste von Rechnungen</returns>
        public async Task<List<PelleZo.ApiResponse.Invoice>> GetInvoicesIsFactoring(string idClinic)
        {
            // The clinic id is the only value sent. Which invoices are returned is decided
            // entirely by the server route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetInvoicesIsFactoring/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoices = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.Invoice>>();
                    return invoices;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Holt alle Rechnung mit partielle Zahlung
        /// </summary>
        /// <returns>Liste von Rechnungen</returns>
        public async Task<List<PelleZo.ApiResponse.Invoice>> GetInvoicesHasPP(string idClinic)
        {
            // As with GetInvoicesIsFactoring, the selection happens on the server and only the
            // clinic id is sent.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetInvoicesHasPP/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoices = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.Invoice>>();
                    return invoices;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<PelleZo.ApiResponse.Invoice> GetInvoiceById(string idInvoice)
        {
            // Returns a single invoice for the id in the path. Any non-2xx answer, including one
            // for an unknown id, becomes an Exception carrying the body text.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetInvoiceById/{idInvoice}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoice = await response.Content.ReadAsAsync<PelleZo.ApiResponse.Invoice>();
                    return invoice;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Einfügung eines Rechnung
        /// </summary>
        /// <returns>Eingefügte Rechnung</returns>
        public async Task<PelleZo.ApiResponse.Invoice> InsertInvoice(PelleZo.ApiResponse.Invoice Invoice)
        {
            // PostAsync with an explicit JsonMediaTypeFormatter sends the same kind of JSON body
            // as PostAsJsonAsync. The argument is not updated, so any value set by the server is
            // only in the returned invoice.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync($"/api/Invoice/InsertInvoice", Invoice, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoice = await response.Content.ReadAsAsync<PelleZo.ApiResponse.Invoice>();
                    return invoice;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Aktualisierung eines Rechnung
        /// </summary>
        /// <returns>Aktualisierte Rechnung</returns>
        public async Task<PelleZo.ApiResponse.Invoice> UpdateInvoiceOLD(PelleZo.ApiResponse.Invoice Invoice, int idInvoiceStatus)
        {
            // Targets the same UpdateInvoice route as UpdateInvoice below. The two methods differ
            // only in how the body is serialized: here through the formatter, there through
            // JsonConvert.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync($"/api/Invoice/UpdateInvoice/{idInvoiceStatus}", Invoice, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoice = await response.Content.ReadAsAsync<PelleZo.ApiResponse.Invoice>();
                    return invoice;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Aktualisierung eines Rechnung
        /// </summary>
        /// <returns>Aktualisierte Rechnung</returns>
        public async Task<PelleZo.ApiResponse.Invoice> UpdateInvoice(PelleZo.ApiResponse.Invoice invoice, int idInvoiceStatus)
        {
            // The invoice is serialized with JsonConvert's default settings into UTF-8
            // StringContent with media type application/json. Serializer settings configured on a
            // JsonMediaTypeFormatter therefore do not apply to this body.
            var stringContent = new StringContent(JsonConvert.SerializeObject(invoice), System.Text.Encoding.UTF8, "application/json");

            // For example, idInvoiceStatus 5 posts the serialized invoice to
            // "/api/Invoice/UpdateInvoice/5".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync($"/api/Invoice/UpdateInvoice/{idInvoiceStatus}", stringContent))
            {
                if (response.IsSuccessStatusCode)
                {
                    var treatment = await response.Content.ReadAsAsync<PelleZo.ApiResponse.Invoice>();
                    return treatment;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Rechnung löschen
        /// </summary>
        public async Task DeleteInvoice(PelleZo.ApiResponse.Invoice invoice, PelleZo.ApiResponse.Treatment treatment)
        {
            // The invoice and the treatment are packed into one DeleteInvoiceModel, so the server
            // receives both in a single body.
            var model = new DeleteInvoiceModel()
            {
                Treatment = treatment,
                Invoice = invoice,
            };
            // HttpClient.DeleteAsync has no content parameter, so the body is serialized here and
            // attached to a request built by hand.
            var stringContent = new StringContent(JsonConvert.SerializeObject(model), System.Text.Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/Invoice/DeleteInvoice"),
                Content = stringContent
            };

            // SendAsync uses the absolute RequestUri as built, so BaseAddress is not applied a
            // second time.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                // Success yields no value. Only a failure is visible to the caller, as an
                // Exception carrying the body text.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Holt alle Inkasso Rechnung der Klinik
        /// </summary>
        /// <returns>Liste von Rechnungen</returns>
        public async Task<List<PelleZo.ApiResponse.Invoice>> GetInvoicesForReminder(string idClinic)
        {
            // Same GET list pattern as the other per-clinic queries. The clinic id goes into the
            // path unescaped.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetInvoicesForReminder/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoices = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.Invoice>>();
                    return invoices;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Holt alle Inkasso Rechnung anhand der Anfrage
        /// </summary>
        /// <returns>Liste von Rechnungen</returns>
        public async Task<List<PelleZo.ApiResponse.Invoice>> GetReminderByRequest(ReminderRequest Request)
        {
            // The filter object goes in the POST body, as in GetInvoicesByRequest.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/GetReminderByRequest", Request))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoices = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.Invoice>>();
                    return invoices;
                }
                else
                {
                    // Here the error body is read with ReadAsAsync<string>, which deserializes it
                    // through the formatters instead of taking the raw text. A JSON string body
                    // "\"Not found\"" becomes the message Not found. A body the formatters cannot
                    // turn into a string, such as plain text or a JSON object, makes this read
                    // throw its own exception instead.
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }
        /// <summary>
        /// Erstellt Xml File für das Inkassobüro
        /// </summary>
        /// <returns>Xml Inhalt</returns>
        public async Task<string> CreateXml(string IdCollectionAgency, string IdInvoice, bool Test)
        {
            // All three values become path segments, and the bool interpolates as "True" or
            // "False". With agency "A1", invoice "I7" and Test true, the route is
            // "/api/Invoice/CreateXml/A1/I7/True".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/CreateXml/{IdCollectionAgency}/{IdInvoice}/{Test}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync<string> deserializes the body, so the XML must arrive in a form
                    // the default formatters turn into a string, such as a JSON string literal.
                    // The returned value is the unwrapped text.
                    var invoices = await response.Content.ReadAsAsync<string>();
                    return invoices;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Holt alle Rechnung Texte aus der Datenbank
        /// </summary>
        /// <returns>Liste von Rechnung Texte</returns>
        public async Task<List<PelleZo.ApiResponse.InvoiceTexts>> GetAllInvoiceTexts()
        {
            // Fetches every invoice text with no filter. Nothing is cached here, so each call
            // makes a new request.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetAllInvoiceTexts"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var inovicetexts = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.InvoiceTexts>>();
                    return inovicetexts;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Holt ein spezifisches Rechnung Text
        /// </summary>
        public async Task<PelleZo.ApiResponse.InvoiceTexts> GetInvoiceTextsById(string idInvoiceTexts)
        {
            // The text id is placed in the path unescaped, like the other string ids in this
            // class.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetInvoiceTextsById/{idInvoiceTexts}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var inovicetexts = await response.Content.ReadAsAsync<PelleZo.ApiResponse.InvoiceTexts>();
                    return inovicetexts;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Einfügung eines Rechnung Text
        /// </summary>
        /// <returns>Eingefügter Rechnung Text</returns>
        public async Task<InvoiceTexts> InsertInvoiceTexts(PelleZo.ApiResponse.InvoiceTexts InvoiceTexts)
        {
            // Same formatter-based insert as InsertInvoice. The argument object is left unchanged,
            // and the server's version is returned.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync($"/api/Invoice/InsertInvoiceTexts", InvoiceTexts, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var inovicetexts = await response.Content.ReadAsAsync<PelleZo.ApiResponse.InvoiceTexts>();
                    return inovicetexts;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Aktualisierung eines Rechnung Text
        /// </summary>
        /// <returns>Aktualisierter Rechnung Text</returns>
        public async Task<PelleZo.ApiResponse.InvoiceTexts> UpdateInvoiceTexts(PelleZo.ApiResponse.InvoiceTexts InvoiceTexts)
        {
            // Updates go through POST to the update route. The returned object is the one
            // deserialized from the response, not the argument.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync($"/api/Invoice/UpdateInvoiceTexts", InvoiceTexts, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoicetext = await response.Content.ReadAsAsync<PelleZo.ApiResponse.InvoiceTexts>();
                    return invoicetext;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Rechnung eines Rechnung Text löschen
        /// </summary>
        public async Task DeleteInvoiceTexts(PelleZo.ApiResponse.InvoiceTexts InvoiceTexts)
        {
            // Built by hand for the same reason as in DeleteInvoice: DeleteAsync cannot carry
            // content. The whole InvoiceTexts object is sent, not just its id.
            var stringContent = new StringContent(JsonConvert.SerializeObject(InvoiceTexts), System.Text.Encoding.UTF8, "application/json");

            // Same BaseAddress rule as DeleteInvoice: it must be set and end in "/", or the
            // concatenated URI is wrong or new Uri throws.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/Invoice/DeleteInvoiceTexts"),
                Content = stringContent
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        #region Invoice Delivery Type
        /// <summary>
        /// Holt alle Rechnung Zustellungsart
        /// </summary>
        public async Task<List<PelleZo.ApiResponse.InvoiceDeliveryType>> GetAllInvoiceDeliveryType()
        {
            // The full list of delivery types is requested each time. There is no local cache, so
            // repeated calls each make a request.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetAllInvoiceDeliveryType"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var Type = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.InvoiceDeliveryType>>();
                    return Type;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Holt eine Rechnung Zustellungsart mit der id
        /// </summary>
        public async Task<PelleZo.ApiResponse.InvoiceDeliveryType> GetInvoiceDeliveryTypeById(int idInvoiceDeliveryType)
        {
            // The id is an int, so the path segment is always a plain number. For example, 2 gives
            // "/api/Invoice/GetInvoiceDeliveryTypeById/2".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetInvoiceDeliveryTypeById/{idInvoiceDeliveryType}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var Type = await response.Content.ReadAsAsync<PelleZo.ApiResponse.InvoiceDeliveryType>();
                    return Type;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Einfügung eines Rechnung Zustellungsart
        /// </summary>
        public async Task<PelleZo.ApiResponse.InvoiceDeliveryType> InsertInvoiceDeliveryType(PelleZo.ApiResponse.InvoiceDeliveryType InvoiceDeliveryType)
        {
            // Insert through the explicit JSON formatter. Any values the server sets are only in
            // the returned object.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync($"/api/Invoice/InsertInvoiceDeliveryType", InvoiceDeliveryType, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var Type = await response.Content.ReadAsAsync<PelleZo.ApiResponse.InvoiceDeliveryType>();
                    return Type;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Aktualisierung eines Rechnung Zustellungsart
        /// </summary>
        public async Task<PelleZo.ApiResponse.InvoiceDeliveryType> UpdateInvoiceDeliveryType(PelleZo.ApiResponse.InvoiceDeliveryType InvoiceDeliveryType)
        {
            // Update through the explicit JSON formatter, posted to the update route. The argument
            // stays unchanged.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync($"/api/Invoice/UpdateInvoiceDeliveryType", InvoiceDeliveryType, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var Type = await response.Content.ReadAsAsync<PelleZo.ApiResponse.InvoiceDeliveryType>();
                    return Type;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Rechnung eines Rechnung Zustellungsart löschen
        /// </summary>
        public async Task DeleteInvoiceDeliveryType(PelleZo.ApiResponse.InvoiceDeliveryType InvoiceDeliveryType)
        {
            // The whole delivery type is serialized into the DELETE body, since DeleteAsync has no
            // content parameter.
            var stringContent = new StringContent(JsonConvert.SerializeObject(InvoiceDeliveryType), System.Text.Encoding.UTF8, "application/json");

            // The absolute URI comes from BaseAddress text plus a path without a leading slash, so
            // BaseAddress must be set.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/Invoice/DeleteInvoiceDeliveryType"),
                Content = stringContent
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion
       
        /// <summary>
        /// Holt alle Invoice Status aus der Datenbank
        /// </summary>
        /// <returns>Liste von Invoice Status</returns>
        public async Task<List<PelleZo.ApiResponse.InvoiceStatus>> GetAllInvoiceStatuses()
        {
            // Fetches all statuses with no parameter, using the InvoiceStatusList route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/InvoiceStatusList"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var inovicetexts = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.InvoiceStatus>>();
                    return inovicetexts;
                }
                else
                {
                    // This method and the remaining status and sending-log methods read the error
                    // body with ReadAsAsync<string>. To become the message, the body must be
                    // something the formatters deserialize to a string, such as a JSON string
                    // literal.
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }
        /// <summary>
        /// Holt alle Invoice Status aus der Datenbank
        /// </summary>
        /// <returns>Liste von Invoice Status</returns>
        public async Task<List<PelleZo.ApiResponse.InvoiceStatus>> GetAllStatusTranslated(int idLanguage)
        {
            // The language id is an int path segment. For example, 1 gives
            // "/api/Invoice/GetAllStatusTranslated/1".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetAllStatusTranslated/{idLanguage}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var inovicetexts = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.InvoiceStatus>>();
                    return inovicetexts;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }
        /// <summary>
        /// Holt alle Invoice Status nach Farbe aus der Datenbank
        /// </summary>
        /// <returns>Liste von Invoice Status</returns>
        public async Task<List<PelleZo.ApiResponse.InvoiceStatus>> GetAllStatusByColor(string color)
        {
            // The color goes into the path unescaped. In a value like "#FF0000", everything from
            // "#" on becomes the URI fragment, which HTTP requests do not send, so the server
            // would see an empty last segment.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetAllStatusByColor/{color}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var inovicetexts = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.InvoiceStatus>>();
                    return inovicetexts;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }
        #region InvoiceStatus
        /// <summary>
        /// Einfügung eines Rechnung Status
        /// </summary>
        /// <returns>Eingefügter Rechnung Status</returns>
        public async Task<InvoiceStatus> InsertInvoiceStatus(PelleZo.ApiResponse.InvoiceStatus InvoiceStatus)
        {
            // Uses PostAsJsonAsync, while InsertInvoiceTexts passes an explicit
            // JsonMediaTypeFormatter. Both send JSON through the same formatter type.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/InsertStatus", InvoiceStatus))
            {
                if (response.IsSuccessStatusCode)
                {
                    var inovicetexts = await response.Content.ReadAsAsync<PelleZo.ApiResponse.InvoiceStatus>();
                    return inovicetexts;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        /// <summary>
        /// Aktualisierung eines Rechnung Status
        /// </summary>
        /// <returns>Aktualisierter Rechnung Status</returns>
        public async Task<PelleZo.ApiResponse.InvoiceStatus> UpdateInvoiceStatus(PelleZo.ApiResponse.InvoiceStatus InvoiceStatus)
        {
            // Posts the status to UpdateStatus and returns the status deserialized from the
            // response.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/UpdateStatus", InvoiceStatus))
            {
                if (response.IsSuccessStatusCode)
                {
                    var invoicestatus = await response.Content.ReadAsAsync<PelleZo.ApiResponse.InvoiceStatus>();
                    return invoicestatus;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        /// <summary>
        /// Holt ein spezifisches Rechnung Status
        /// </summary>
        public async Task<PelleZo.ApiResponse.InvoiceStatus> GetInvoiceStatusById(int idInvoiceStatus)
        {
            // The int id forms the last path segment of the GetStatusById route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetStatusById/{idInvoiceStatus}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var inovicestatus = await response.Content.ReadAsAsync<PelleZo.ApiResponse.InvoiceStatus>();
                    return inovicestatus;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        /// <summary>
        /// Rechnung eines Rechnung Status löschen
        /// </summary>
        public async Task DeleteInvoiceStatus(PelleZo.ApiResponse.InvoiceStatus InvoiceStatus)
        {
            // Serialized with JsonConvert into a DELETE body, the same approach as the other
            // delete methods.
            var stringContent = new StringContent(JsonConvert.SerializeObject(InvoiceStatus), System.Text.Encoding.UTF8, "application/json");

            // BaseAddress must be set and end in "/" for the concatenated DeleteStatus URI to be
            // valid.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/Invoice/DeleteStatus"),
                Content = stringContent
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }
        #endregion
        /// <summary>
        /// Holt alle Sending Log aus der Datenbank
        /// </summary>
        /// <returns>Liste von Sending Log</returns>
        public async Task<List<PelleZo.ApiResponse.InvoiceSendingLog>> GetAllSendingLogByClinic(string idClinic)
        {
            // The clinic id goes into the path unescaped. The result can be null if the server
            // answers with a JSON null.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Invoice/GetAllSendingLogByClinic/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var srndinglogss = await response.Content.ReadAsAsync<List<PelleZo.ApiResponse.InvoiceSendingLog>>();
                    return srndinglogss;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }
        #region Sending Log
        /// <summary>
        /// Einfügung eines Rechnung Sending Log
        /// </summary>
        /// <returns>Eingefügter Sending Log</returns>
        public async Task<InvoiceSendingLog> InsertInvoiceSendingLog(PelleZo.ApiResponse.InvoiceSendingLog InvoiceSendingLog)
        {
            // Posts the log entry as JSON and returns the entry deserialized from the response.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync($"/api/Invoice/InsertSendingLog", InvoiceSendingLog))
            {
                if (response.IsSuccessStatusCode)
                {
                    var sendinglog = await response.Content.ReadAsAsync<PelleZo.ApiResponse.InvoiceSendingLog>();
                    return sendinglog;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        /// <summary>
        /// Rechnung eines Rechnung Sending Log löschen
        /// </summary>
        public async Task DeleteInvoiceSendingLog(PelleZo.ApiResponse.InvoiceSendingLog InvoiceSendingLog)
        {
            // The whole log object is sent as the DELETE body, not just an id.
            var stringContent = new StringContent(JsonConvert.SerializeObject(InvoiceSendingLog), System.Text.Encoding.UTF8, "application/json");

            // Same absolute-URI construction as the other deletes, so it depends on BaseAddress
            // being set.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/Invoice/DeleteSendingLog"),
                Content = stringContent
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    // Failure is the only outcome a caller can observe. Its message depends on the
                    // body deserializing to a string.
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }
        #endregion
    }
}
