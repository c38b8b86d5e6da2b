/*
 * Wraps the treatment part of an HTTP API: treatments, their lines, invoices built from those
 * lines, and the lookup lists for treatment statuses, tariff modes, tariff types and cost estimate
 * statuses. Every method takes its HttpClient from the injected IApiCallManager's ApiClient, so
 * the base address and default headers are whatever that shared client carries. Reads use GET with
 * ids in the path, while inserts, updates, two period queries and the invoice operations POST a
 * JSON body through PostAsJsonAsync. Deletes go through hand-built HttpRequestMessage objects,
 * which lets most of them carry a JSON body. Each call awaits one round trip; on a 2xx status the
 * value-returning methods deserialize the body with ReadAsAsync, and on any other status every
 * method throws an Exception whose message is the response body text.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Text;
using System.Text.Json;
using Caliburn.Micro;
using System.Globalization;

namespace SELRELIA.Library.Api
{
    /// <summary>
    /// Holds no state of its own besides the manager reference, so each method is a single
    /// self-contained request and response exchange; nothing is cached between calls.
    /// </summary>
    public class TreatmentEndpoint
    {
        /// <summary>
        /// Assigned only in the constructor; the client is read through it on every call rather
        /// than copied, so whatever ApiClient returns at call time is what sends the request.
        /// </summary>
        private IApiCallManager _apiCallManager;

        /// <summary>
        /// No null check is made here, so a null manager is accepted and only fails, with a
        /// NullReferenceException, when the first method reads ApiClient.
        /// </summary>
        public TreatmentEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }
        public async Task<List<Treatment>> GetAll(TreatmentsRequest treatmentsRequest)
        {
            // The using block disposes the response, and with it the content stream, only after
            // the body has been read in either branch, so both reads must stay inside it.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/ListForPeriod", treatmentsRequest))
            {
                // IsSuccessStatusCode covers 200 through 299 only; a 404 or a 500 falls to the
                // throwing branch, and redirects that the handler did not follow are also treated
                // as failures.
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync chooses a formatter from the response's content type and maps
                    // the JSON array to the list; an empty array gives an empty list, not null.
                    List<Treatment> result = await response.Content.ReadAsAsync<List<Treatment>>();
                    return result;
                }
                else
                {
                    // The response body text becomes the message, and the status code is not
                    // carried on the exception, so a caller catching it can only tell failures
                    // apart by that text. An empty error body gives an exception with an empty
                    // message.
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Same request shape and error handling as GetAll; only the route differs, so the server
        /// alone decides which treatments count as cost estimated for the period.
        /// </summary>
        public async Task<List<Treatment>> ListCostEstimatedForPeriod(TreatmentsRequest treatmentsRequest)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/ListCostEstimatedForPeriod", treatmentsRequest))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Treatment> result = await response.Content.ReadAsAsync<List<Treatment>>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }
        /// <summary>
        /// The person id is concatenated into the path as given; a null id becomes an empty string,
        /// giving /api/treatment/ListForPerson/ with no id segment.
        /// </summary>
        public async Task<List<Treatment>> GetAllByPerson(string idPerson)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/ListForPerson/" + idPerson))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Treatment> result = await response.Content.ReadAsAsync<List<Treatment>>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns the treatment deserialized from the response body, a separate object from the
        /// argument, which this method leaves unchanged; callers that need server-filled values
        /// must use the returned object.
        /// </summary>
        public async Task<Treatment> InsertTreatment(Treatment treatment)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/Insert", treatment))
            {
                if (response.IsSuccessStatusCode)
                {
                    Treatment result = await response.Content.ReadAsAsync<Treatment>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Posts the whole treatment to the Update route and, like the insert, hands back the body
        /// the server returned rather than the argument.
        /// </summary>
        public async Task<Treatment> UpdateTretament(Treatment treatment)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/Update", treatment))
            {
                if (response.IsSuccessStatusCode)
                {
                    Treatment result = await response.Content.ReadAsAsync<Treatment>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Looks up one treatment by id placed in the path; a body of JSON null on a 2xx status
        /// would come back as a null result rather than an exception.
        /// </summary>
        public async Task<Treatment> GetTreatmentById(string idTreatment)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/GetById/" + idTreatment))
            {
                if (response.IsSuccessStatusCode)
                {
                    Treatment result = await response.Content.ReadAsAsync<Treatment>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// HttpClient has no DeleteAsync overload that takes content, so the request is built by
        /// hand to send the treatment as a DELETE body. The body is produced by Newtonsoft's
        /// JsonConvert with its default settings instead of the formatter PostAsJsonAsync uses
        /// elsewhere in this class.
        /// </summary>
        public async Task DeleteTreatment(Treatment treatment)
        {
             HttpRequestMessage hrm= new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/treatment/Delete"),
                Content = new StringContent(
                    Newtonsoft.Json.JsonConvert.SerializeObject(treatment),
                    Encoding.UTF8,
                    "application/json"
                )

            };

            // The request already carries an absolute URI, so SendAsync does not combine it with
            // BaseAddress again.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(hrm))
            {
                // Success yields no value and the body is not read; only a non-2xx status turns
                // into an exception.
                if (!response.IsSuccessStatusCode)
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Deletes by id alone: the request carries no content, and the id is appended to the base
        /// address text in the same way as the body-carrying deletes.
        /// </summary>
        public async Task DeleteTreatmentById(string idTreatment)
        {
            HttpRequestMessage hrm = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/treatment/Delete/" + idTreatment)
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(hrm))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Fetches the lines attached to one invoice, addressed by the invoice id rather than a
        /// treatment id.
        /// </summary>
        public async Task<List<TreatmentLine>> GetInvoiceTreatmentLines(string idInvoice)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/InvoiceTreatmentLines/" + idInvoice))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<TreatmentLine> result = await response.Content.ReadAsAsync<List<TreatmentLine>>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }


        /// <summary>
        /// Same TreatmentLines route as the extended variant below, but with only the treatment id
        /// segment, so no point value is passed to the server.
        /// </summary>
        public async Task<List<TreatmentLine>> GetTreatmentLines(string idTreatment)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/TreatmentLines/" + idTreatment))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<TreatmentLine> result = await response.Content.ReadAsAsync<List<TreatmentLine>>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Reads IdTreatment and PointValue from the treatment, so a null treatment throws
        /// NullReferenceException before any request is made.
        /// </summary>
        public async Task<List<TreatmentLine>> GetTreatmentLinesExtended(Treatment treatment)
        {


            // Formatting with the invariant culture keeps a dot as the decimal separator whatever
            // the machine's culture: for id T1 and a point value of one and a quarter the path is
            // /api/treatment/TreatmentLines/T1/PointValue/1.25/, not 1,25, and the path ends with
            // a slash.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/treatment/TreatmentLines/{treatment.IdTreatment}/" + $"PointValue/{treatment.PointValue.ToString(CultureInfo.InvariantCulture)}/"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<TreatmentLine> result = await response.Content.ReadAsAsync<List<TreatmentLine>>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Invoice counterpart of GetTreatmentLinesExtended: the same two-segment path layout,
        /// built from the invoice's id and point value with the invariant-culture format.
        /// </summary>
        public async Task<List<TreatmentLine>> GetInvoiceTreatmentLinesExtended(Invoice invoice)
        {


            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/treatment/InvoiceTreatmentLines/{invoice.IdInvoice}/" + $"PointValue/{invoice.PointValue.ToString(CultureInfo.InvariantCulture)}/"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<TreatmentLine> result = await response.Content.ReadAsAsync<List<TreatmentLine>>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Posts a single line to the InsertLine route; the task completes without a value, so a
        /// caller needing the stored line has to fetch it again, for instance with
        /// GetTreatmentLineById.
        /// </summary>
        public async Task InsertTreatmentLine(TreatmentLine treatmentLine)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/InsertLine", treatmentLine))
            {
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsAsync<TreatmentLine>();
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }


        /// <summary>
        /// Uses a GET with both ids as path segments, invoice first and treatment second; swapping
        /// the arguments sends each id in the other's position. Nothing is returned on success.
        /// </summary>
        public async Task AddUnlockedToInvoice(string idInvoice, string idTreatment)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/AddUnlockedToInvoice/" +idInvoice + "/" + idTreatment))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }


        /// <summary>
        /// Packs the chosen lines, their treatment and the full line list into one model so the
        /// server receives them in a single request. The invoice id travels only in the path, not
        /// inside the model.
        /// </summary>
        public async Task AddTreatmentLinesToInvoice(string idInvoice, List<TreatmentLine> list, Treatment t, List<TreatmentLine> allLines)
        {
            TreatmentLinesTreatmentModel model = new TreatmentLinesTreatmentModel
            {
                TreatmentLines = list,
                Treatment = t,
                AllLines = allLines
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/AddTreatmentLinesToInvoice/" + idInvoice, model))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }

        }


        /// <summary>
        /// Builds the same model type as the add operation but leaves AllLines unset, so it keeps
        /// whatever value the model type gives it by default.
        /// </summary>
        public async Task RemoveTreatmentLinesFromInvoice(string idInvoice, List<TreatmentLine> list, Treatment t)
        {
            TreatmentLinesTreatmentModel model = new TreatmentLinesTreatmentModel
            {
                TreatmentLines = list,
                Treatment = t

            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/RemoveLinesFromInvoice/" + idInvoice, model))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }

        }

        /// <summary>
        /// Posts with null content, so the request has no body and the treatment is identified by
        /// the path segment alone; the new invoice comes back in the response body.
        /// </summary>
        public async Task<Invoice> InsertInvoiceFromTreatmentUnlockedLines(string idTreatment)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/treatment/InvoiceFromTreatment/" + idTreatment, null))
            {
                if (response.IsSuccessStatusCode)
                {
                    Invoice result = await response.Content.ReadAsAsync<Invoice>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Sends the treatment, a reference invoice, the invoice texts and two line lists together
        /// in one model; both lists are passed through unchanged, and the server decides how lines
        /// and selectedLines relate.
        /// </summary>
        public async Task<Invoice> InsertInvoiceAndInvoiceTexts(Treatment treatment , Invoice invRef, InvoiceTexts texts, List<TreatmentLine> lines, List<TreatmentLine> selectedLines)
        {
            InsertInvoiceModel model = new InsertInvoiceModel
            {
                Treatment = treatment,
                InvoiceRef = invRef,
                InvoiceTexts = texts, 
                Lines = lines,
                SelectedLines = selectedLines
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/InsertInvoiceAndInvoiceTexts", model))
            {
                if (response.IsSuccessStatusCode)
                {
                    Invoice result = await response.Content.ReadAsAsync<Invoice>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// The list itself is the JSON body, serialized as a bare array; an empty list posts [] and
        /// a null list is serialized as the JSON literal null.
        /// </summary>
        public async Task<Invoice> InsertInvoiceFromTreatmentLines(string idTreatment, List<TreatmentLine> lines)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/InvoiceFromTreatmentLines/" + idTreatment, lines))
            {
                if (response.IsSuccessStatusCode)
                {
                    Invoice result = await response.Content.ReadAsAsync<Invoice>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// The model here carries the treatment and its lines, with AllLines left unset. The
        /// success test is inverted compared with the other methods, but the outcome is the same: a
        /// non-2xx status throws, otherwise the saved treatment is read from the body.
        /// </summary>
        public async Task<Treatment> SaveTreatmentAndReplaceTreatmentLines(List<TreatmentLine> lines, Treatment treatment)
        {
            TreatmentLinesTreatmentModel model = new TreatmentLinesTreatmentModel
            {
                Treatment = treatment,
                TreatmentLines = lines
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/SaveTreatmentAndReplaceTreatmentLines", model))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
                else
                {
                    Treatment result = await response.Content.ReadAsAsync<Treatment>();
                    return result;
                }
            }
        }

        /// <summary>
        /// Posts the line to UpdateLine and returns the server's version deserialized from the
        /// response, not the argument.
        /// </summary>
        public async Task<TreatmentLine> UpdateTreatmentLine(TreatmentLine treatmentLine)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/UpdateLine", treatmentLine))
            {
                if (response.IsSuccessStatusCode)
                {
                    TreatmentLine result = await response.Content.ReadAsAsync<TreatmentLine>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Looks up one line by its own id, which is appended to the path unchanged.
        /// </summary>
        public async Task<TreatmentLine> GetTreatmentLineById(string idTreatmentLine)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/GetLineById/" + idTreatmentLine))
            {
                if (response.IsSuccessStatusCode)
                {
                    TreatmentLine result = await response.Content.ReadAsAsync<TreatmentLine>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }
        #region treatment lines


        // eg. while creating invoice by editing  
        public async Task DeleteTreatmentLines(List<TreatmentLine> treatmentLines, Treatment treatment, List<TreatmentLine> allLines)
        {


            // The model travels as the body of a DELETE, so, as in DeleteTreatment, the request is
            // assembled by hand and the model is serialized with JsonConvert.
            TreatmentLinesTreatmentModel model = new TreatmentLinesTreatmentModel
            {
                Treatment = treatment,
                TreatmentLines = treatmentLines, // to delete 
                AllLines = allLines  // others then to delete 
            };



            // The URI uses the same base-address concatenation as the other deletes, so it keeps
            // the base path and depends on BaseAddress being set.
            HttpRequestMessage hrm = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/treatment/DeleteLines"),

                Content = new StringContent(
                    Newtonsoft.Json.JsonConvert.SerializeObject(model),
                    Encoding.UTF8,
                    "application/json"
                )
            };

            // No value is read on success; a failed delete surfaces only as the exception carrying
            // the body text.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(hrm))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }
        #endregion
        #region treatment statuses

        /// <summary>
        /// Returns the full status list with no filter; the translated and by-color variants below
        /// query other routes.
        /// </summary>
        public async Task<List<TreatmentStatus>> GetAllTreatmentStatuses()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/TreatmentStatusList"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<TreatmentStatus> result = await response.Content.ReadAsAsync<List<TreatmentStatus>>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// The language id goes into the path as its decimal text, so language 2 requests
        /// /api/treatment/GetAllStatusTranslated/2.
        /// </summary>
        public async Task<List<TreatmentStatus>> GetAllStatusTranslated(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/GetAllStatusTranslated/" + idLanguage.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<TreatmentStatus> result = await response.Content.ReadAsAsync<List<TreatmentStatus>>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Takes the color as an int and sends its decimal text, for example 255 becomes
        /// /api/treatment/GetAllStatusByColor/255; the cost estimate variant further down takes a
        /// string instead.
        /// </summary>
        public async Task<List<TreatmentStatus>> GetAllStatusByColor(int color)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/GetAllStatusByColor/" + color.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<TreatmentStatus> result = await response.Content.ReadAsAsync<List<TreatmentStatus>>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }
        /// <summary>
        /// The parameter shares its type's name; C# resolves TreatmentStatus as the type where one
        /// is declared, such as the result variable, and as the parameter where a value is
        /// expected, such as the body argument.
        /// </summary>
        public async Task<TreatmentStatus> InsertTreatmentStatus(TreatmentStatus TreatmentStatus)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/InsertStatus", TreatmentStatus))
            {
                if (response.IsSuccessStatusCode)
                {
                    TreatmentStatus result = await response.Content.ReadAsAsync<TreatmentStatus>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Same pattern as the insert, against UpdateStatus; the returned status is the server's
        /// copy.
        /// </summary>
        public async Task<TreatmentStatus> UpdateTreatmentStatus(TreatmentStatus TreatmentStatus)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/UpdateStatus", TreatmentStatus))
            {
                if (response.IsSuccessStatusCode)
                {
                    TreatmentStatus result = await response.Content.ReadAsAsync<TreatmentStatus>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Fetches one status by id, appended to the path as given.
        /// </summary>
        public async Task<TreatmentStatus> GetTreatmentStatusById(string idTreatmentStatus)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/GetStatusById/" + idTreatmentStatus))
            {
                if (response.IsSuccessStatusCode)
                {
                    TreatmentStatus result = await response.Content.ReadAsAsync<TreatmentStatus>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Sends the whole status as a JSON DELETE body, built the same way as in DeleteTreatment.
        /// </summary>
        public async Task DeleteTreatmentStatus(TreatmentStatus TreatmentStatus)
        {
            HttpRequestMessage hrm = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/treatment/DeleteStatus"),
                Content = new StringContent(
                    Newtonsoft.Json.JsonConvert.SerializeObject(TreatmentStatus),
                    Encoding.UTF8,
                    "application/json"
                )

            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(hrm))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }
        #endregion
        #region tariff modes

        /// <summary>
        /// Lists every tariff mode; the method takes no argument, so there is no filtering on the
        /// client side.
        /// </summary>
        public async Task<List<TariffMode>> GetAllTariffModes()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/TariffModeList"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<TariffMode> result = await response.Content.ReadAsAsync<List<TariffMode>>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }


        /// <summary>
        /// Parameter and type share a name here as well, resolved the same way as in
        /// InsertTreatmentStatus.
        /// </summary>
        public async Task<TariffMode> InsertTariffMode(TariffMode TariffMode)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/InsertTariffMode", TariffMode))
            {
                if (response.IsSuccessStatusCode)
                {
                    TariffMode result = await response.Content.ReadAsAsync<TariffMode>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Posts the mode to UpdateTariffMode and returns the deserialized response body.
        /// </summary>
        public async Task<TariffMode> UpdateTariffMode(TariffMode TariffMode)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/UpdateTariffMode", TariffMode))
            {
                if (response.IsSuccessStatusCode)
                {
                    TariffMode result = await response.Content.ReadAsAsync<TariffMode>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Single tariff mode lookup by id in the path; a null id leaves the final segment empty.
        /// </summary>
        public async Task<TariffMode> GetTariffModeById(string idTariffMode)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/GetTariffModeById/" + idTariffMode))
            {
                if (response.IsSuccessStatusCode)
                {
                    TariffMode result = await response.Content.ReadAsAsync<TariffMode>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// JSON-bodied DELETE assembled by hand, following the same URI and serialization steps as
        /// the other body-carrying deletes.
        /// </summary>
        public async Task DeleteTariffMode(TariffMode TariffMode)
        {
            HttpRequestMessage hrm = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/treatment/DeleteTariffMode"),
                Content = new StringContent(
                    Newtonsoft.Json.JsonConvert.SerializeObject(TariffMode),
                    Encoding.UTF8,
                    "application/json"
                )

            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(hrm))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        #endregion
        #region tariff types

        /// <summary>
        /// Lists every tariff type; the remaining methods in this region mirror the tariff mode
        /// ones route for route.
        /// </summary>
        public async Task<List<TariffType>> GetAllTariffTypes()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/TariffTypeList"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<TariffType> result = await response.Content.ReadAsAsync<List<TariffType>>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }


        /// <summary>
        /// Returns the tariff type as the server stored it, read from the response rather than
        /// taken from the argument.
        /// </summary>
        public async Task<TariffType> InsertTariffType(TariffType TariffType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/InsertTariffType", TariffType))
            {
                if (response.IsSuccessStatusCode)
                {
                    TariffType result = await response.Content.ReadAsAsync<TariffType>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Posts the type to UpdateTariffType; a non-2xx status throws with the body text as the
        /// message.
        /// </summary>
        public async Task<TariffType> UpdateTariffType(TariffType TariffType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/UpdateTariffType", TariffType))
            {
                if (response.IsSuccessStatusCode)
                {
                    TariffType result = await response.Content.ReadAsAsync<TariffType>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Looks up one tariff type by the id placed in the path.
        /// </summary>
        public async Task<TariffType> GetTariffTypeById(string idTariffType)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatment/GetTariffTypeById/" + idTariffType))
            {
                if (response.IsSuccessStatusCode)
                {
                    TariffType result = await response.Content.ReadAsAsync<TariffType>();
                    return result;
                }
                else
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Sends the tariff type as the body of a hand-built DELETE request.
        /// </summary>
        public async Task DeleteTariffType(TariffType TariffType)
        {
            HttpRequestMessage hrm = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/treatment/DeleteTariffType"),
                Content = new StringContent(
                    Newtonsoft.Json.JsonConvert.SerializeObject(TariffType),
                    Encoding.UTF8,
                    "application/json"
                )

            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(hrm))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Exception ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        #endregion
        #region cost estimate statuses

        /// <summary>
        /// These methods have no else keyword: the braces after the if form a plain block, which
        /// runs only when the if has not already returned, so a non-2xx status still ends in the
        /// thrown exception.
        /// </summary>
        public async Task<List<CostEstimateStatus>> GetAllCostEstimateStatuses()
        {
            using (var response =
                     await _apiCallManager.ApiClient.GetAsync("/api/treatment/CostEstimateStatusList"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<CostEstimateStatus>>();
                    return result;
                }

                {
                    var ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// The language id is turned into path text in the same way as in GetAllStatusTranslated,
        /// but the request goes to the cost estimate status route.
        /// </summary>
        public async Task<List<CostEstimateStatus>> GetAllCEStatusTranslated(int idLanguage)
        {
            using (var response =
                     await _apiCallManager.ApiClient.GetAsync("/api/treatment/GetAllCEStatusTranslated/" +
                                                              idLanguage.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<CostEstimateStatus>>();
                    return result;
                }

                {
                    var ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// The color is a string and is appended as given, unlike the int parameter of
        /// GetAllStatusByColor; an empty or null color leaves the final path segment empty.
        /// </summary>
        public async Task<List<CostEstimateStatus>> GetAllCEStatusByColor(string color)
        {
            using (var response =
                     await _apiCallManager.ApiClient.GetAsync("/api/treatment/GetAllCEStatusByColor/" + color))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<CostEstimateStatus>>();
                    return result;
                }

                {
                    var ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// The request is sent to InsertCEStatus, and the inserted status is read back from the
        /// response body.
        /// </summary>
        public async Task<CostEstimateStatus> InsertCostEstimateStatus(CostEstimateStatus CostEstimateStatus)
        {
            using (var response =
                     await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/InsertCEStatus",
                         CostEstimateStatus))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<CostEstimateStatus>();
                    return result;
                }

                {
                    var ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Posts to UpdateCEStatus and returns the deserialized body; the argument object is not
        /// modified.
        /// </summary>
        public async Task<CostEstimateStatus> UpdateCostEstimateStatus(CostEstimateStatus CostEstimateStatus)
        {
            using (var response =
                     await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatment/UpdateCEStatus", CostEstimateStatus))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<CostEstimateStatus>();
                    return result;
                }

                {
                    var ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Fetches one cost estimate status by id through GetCEStatusById.
        /// </summary>
        public async Task<CostEstimateStatus> GetCostEstimateStatusById(string idCostEstimateStatus)
        {
            using (var response =
                     await _apiCallManager.ApiClient.GetAsync("/api/treatment/GetCEStatusById/" + idCostEstimateStatus))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<CostEstimateStatus>();
                    return result;
                }

                {
                    var ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Hand-built DELETE that carries the status as a JSON body, with the same base-address
        /// concatenation and the same failure handling as the other deletes.
        /// </summary>
        public async Task DeleteCostEstimateStatus(CostEstimateStatus CostEstimateStatus)
        {
            var hrm =
                new HttpRequestMessage
                {
                    Method = HttpMethod.Delete,
                    RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/treatment/DeleteCEStatus"),
                    Content = new StringContent(
                        Newtonsoft.Json.JsonConvert.SerializeObject(CostEstimateStatus),
                        Encoding.UTF8,
                        "application/json"
                    )
                };

            using (var response = await _apiCallManager.ApiClient.SendAsync(hrm))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var ex = new Exception(await response.Content.ReadAsStringAsync());
                    throw ex;
                }
            }
        }

        #endregion
    }
}
