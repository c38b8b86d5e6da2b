/*
 * Turns the server's ClinicMH routes into async methods that all go through the HttpClient exposed
 * by the injected IApiCallManager. The routes fall into four families: MedicalHistory records,
 * ClinicMHCategory, ClinicMHToolboxGroup and ClinicMHToolboxItem. Records get several list
 * queries; each of the other three families gets a copy-default call per clinic and language, a
 * clinic list, a can-delete check, and get, insert, update and delete. Every method sends one
 * request and checks the status. On success it deserializes the body if a value is returned; on
 * any other status it throws an Exception whose message is the response text. Apart from the
 * manager no state is shared, and no call depends on another having run first.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    /// <summary>
    /// The only field is the manager, and ApiClient is read from it on each call, so one instance
    /// can serve requests for any clinic, person or practitioner.
    /// </summary>
    public class ClinicMHEndpoint
    {
        /// <summary>
        /// Supplies the HttpClient for every request; its BaseAddress is what the relative routes
        /// below are resolved against.
        /// </summary>
        private IApiCallManager _apiCallManager;

        /// <summary>
        /// Stores the manager as given without a null check, so a null manager only shows up when
        /// the first call dereferences it.
        /// </summary>
        public ClinicMHEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// Lists the MedicalHistory records of one clinic; idClinic "12" gives the route
        /// /api/ClinicMH/GetAllByClinic/12.
        /// </summary>
        public async Task<List<MedicalHistory>> GetAllMedicalHistoryByIdClinic(string idClinic)
        {
            // Routes begin with '/', so under standard URI resolution they replace any path in
            // BaseAddress and keep only its scheme, host and port. The using block disposes the
            // response after the body is read or the exception is built.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/GetAllByClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync deserializes with the default formatters, JSON included; an
                    // empty JSON array from the server comes back as an empty list, not as an
                    // error.
                    return await response.Content.ReadAsAsync<List<MedicalHistory>>();
                }
                else
                {
                    // Any non-success status becomes a plain Exception whose message is the
                    // response body, so callers can tell failures apart only through that text.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Same request and error handling as the clinic query, with the practitioner id as the
        /// last segment of the GetAllByPractitioner route.
        /// </summary>
        public async Task<List<MedicalHistory>> GetAllMedicalHistoryByPractitioner(string idPracititioner)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/GetAllByPractitioner/" + idPracititioner))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MedicalHistory>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Same request pattern for one person's records, wrapped in a try/catch.
        /// </summary>
        public async Task<List<MedicalHistory>> GetAllMedicalHistoryByPerson(string idPerson)
        {
            try
            {
                using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/GetAllByPerson/" + idPerson))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsAsync<List<MedicalHistory>>();
                    }
                    else
                    {
                        throw new Exception(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            catch (Exception t)
            {
                // The catch only throws the caught exception again, so network errors,
                // deserialization errors and the error-body Exception reach the caller with their
                // own type and message.
                throw t;
            }
        }

        /// <summary>
        /// Still deserializes into List&lt;MedicalHistory&gt;, so any extra data the server adds is
        /// kept only where it maps onto that type's members.
        /// </summary>
        public async Task<List<MedicalHistory>> GetAllByPersonExtendedByTreatmentLines(string idPerson)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/GetAllByPersonExtendedByTreatmentLines/" + idPerson))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MedicalHistory>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The treatment id comes before the action name and the clinic id after it; idTreatment
        /// "7" and idClinic "3" give /api/ClinicMH/7/GetAllByTreatmentAndClinic/3.
        /// </summary>
        public async Task<List<MedicalHistory>> GetAllMedicalHistoryByTreatmentAndClinic(string idTreatment, string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/" + idTreatment + "/GetAllByTreatmentAndClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MedicalHistory>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Lists one employee's records in one clinic between two days; the route is employee id,
        /// action name, clinic id, start day, end day.
        /// </summary>
        public async Task<List<MedicalHistory>> GetAllByDateForClinicAndPractitioner(string IdEmployee, string idClinic, DateTime dateStart, DateTime dateEnd)
        {
            // The format keeps only year, month and day, using the current culture's calendar, so
            // any time of day on either bound is dropped before sending.
            string start = dateStart.ToString("yyyy-MM-dd");
            string end = dateEnd.ToString("yyyy-MM-dd");

            // With IdEmployee "5" and idClinic "3", the route reads
            // /api/ClinicMH/5/GetAllByDateForClinicAndPractitioner/3/ followed by the start and
            // end strings, each as its own segment.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/" + IdEmployee + "/GetAllByDateForClinicAndPractitioner/" + idClinic + "/" + start + "/" + end))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MedicalHistory>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Fetches one record by id and deserializes the body into a single MedicalHistory.
        /// </summary>
        public async Task<MedicalHistory> GetMedicalHistoryById(string idMedicalHistory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/GetMedicalHistoryById/" + idMedicalHistory))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MedicalHistory>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// POSTs the record serialized by JsonMediaTypeFormatter and returns the MedicalHistory
        /// read from the response, a separate instance from the argument, so anything the server
        /// fills in is visible only on the returned object.
        /// </summary>
        public async Task<MedicalHistory> InsertMedicalHistory(MedicalHistory MedicalHistory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicMH/InsertMedicalHistory", MedicalHistory, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MedicalHistory>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Update also uses POST, to its own route, and returns the server's copy in the same way
        /// as insert.
        /// </summary>
        public async Task<MedicalHistory> UpdateMedicalHistory(MedicalHistory MedicalHistory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicMH/UpdateMedicalHistory", MedicalHistory, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MedicalHistory>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Deletes by sending the whole record as a JSON body; HttpClient.DeleteAsync takes no
        /// content, so the request is built by hand and sent with SendAsync.
        /// </summary>
        public async Task DeleteMedicalHistory(MedicalHistory MedicalHistory)
        {
            // Unlike the other calls, the address is an absolute URI built by appending to
            // BaseAddress's string form, so any path in BaseAddress is kept here. With no
            // BaseAddress the string is relative and the Uri constructor throws before anything is
            // sent.
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage()
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/ClinicMH/DeleteMedicalHistory"),
                Content = new StringContent(JsonConvert.SerializeObject(MedicalHistory), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                // Nothing is read on success; the body is read only to build the exception message
                // on failure.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        /// <summary>
        /// Triggers the CopyDefaultMHCategory route with a GET; idLanguage 2 becomes the final
        /// segment "/2" after the clinic id and action name.
        /// </summary>
        public async Task CopyDefaultMHCategory(string idClinic, int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/" + idClinic + "/CopyDefaultMHCategory/" + idLanguage.ToString()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Lists a clinic's ClinicMHCategory entries, with the same success and failure handling as
        /// the record queries.
        /// </summary>
        public async Task<List<ClinicMHCategory>> GetAllClinicMHCategoryByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/GetAllClinicMHCategoryByIdClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ClinicMHCategory>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The Boolean comes from the response body. A failure status throws instead of returning
        /// false, so false only ever comes from the server's answer.
        /// </summary>
        public async Task<Boolean> CanDeleteMHCategory(string idClinicMHCategory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/CanDeleteMHCategory/" + idClinicMHCategory))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Boolean>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Fetches one category by its id and deserializes it from the body.
        /// </summary>
        public async Task<ClinicMHCategory> GetClinicMHCategoryById(string idClinicMHCategory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/GetClinicMHCategoryById/" + idClinicMHCategory))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicMHCategory>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// POSTs a new category as JSON and returns the instance the server sends back.
        /// </summary>
        public async Task<ClinicMHCategory> InsertClinicMHCategory(ClinicMHCategory ClinicMHCategory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicMH/InsertClinicMHCategory", ClinicMHCategory, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicMHCategory>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Update goes through POST to UpdateClinicMHCategory and returns the server's copy.
        /// </summary>
        public async Task<ClinicMHCategory> UpdateClinicMHCategory(ClinicMHCategory ClinicMHCategory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicMH/UpdateClinicMHCategory", ClinicMHCategory, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicMHCategory>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Same hand-built DELETE with a JSON body as the record delete, including the dependence
        /// on BaseAddress being set.
        /// </summary>
        public async Task DeleteClinicMHCategory(ClinicMHCategory ClinicMHCategory)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage()
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/ClinicMH/DeleteClinicMHCategory"),
                Content = new StringContent(JsonConvert.SerializeObject(ClinicMHCategory), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }





        /// <summary>
        /// Copy-default call for toolbox groups, built like the category copy, with clinic id
        /// before and language id after the action name.
        /// </summary>
        public async Task CopyDefaultMHToolboxGroup(string idClinic,int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/" + idClinic + "/CopyDefaultMHToolboxGroup/"+ idLanguage.ToString()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }



        /// <summary>
        /// Lists a clinic's ClinicMHToolboxGroup entries from the body.
        /// </summary>
        public async Task<List<ClinicMHToolboxGroup>> GetAllClinicMHToolboxGroupByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/GetAllClinicMHToolboxGroupByIdClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ClinicMHToolboxGroup>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Reads the server's Boolean answer; any failure status throws instead of returning false.
        /// </summary>
        public async Task<Boolean> CanDeleteMHToolboxGroup(string idClinicMHToolboxGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/CanDeleteMHToolboxGroup/" + idClinicMHToolboxGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Boolean>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Fetches one toolbox group by id.
        /// </summary>
        public async Task<ClinicMHToolboxGroup> GetClinicMHToolboxGroupById(string idClinicMHToolboxGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/GetClinicMHToolboxGroupById/" + idClinicMHToolboxGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicMHToolboxGroup>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// POSTs a new toolbox group and returns the server's instance.
        /// </summary>
        public async Task<ClinicMHToolboxGroup> InsertClinicMHToolboxGroup(ClinicMHToolboxGroup ClinicMHToolboxGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicMH/InsertClinicMHToolboxGroup", ClinicMHToolboxGroup, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicMHToolboxGroup>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// POSTs changes to a toolbox group and returns what the server sends back.
        /// </summary>
        public async Task<ClinicMHToolboxGroup> UpdateClinicMHToolboxGroup(ClinicMHToolboxGroup ClinicMHToolboxGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicMH/UpdateClinicMHToolboxGroup", ClinicMHToolboxGroup, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicMHToolboxGroup>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// DELETE carrying the group as a JSON body, sent through SendAsync because DeleteAsync has
        /// no content parameter.
        /// </summary>
        public async Task DeleteClinicMHToolboxGroup(ClinicMHToolboxGroup ClinicMHToolboxGroup)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage()
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/ClinicMH/DeleteClinicMHToolboxGroup"),
                Content = new StringContent(JsonConvert.SerializeObject(ClinicMHToolboxGroup), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }





        /// <summary>
        /// Copy-default call for toolbox items, with the same route layout as the category and
        /// group copies.
        /// </summary>
        public async Task CopyDefaultMHToolboxItem(string idClinic, int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/" + idClinic + "/CopyDefaultMHToolboxItem/" + idLanguage.ToString()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Lists a clinic's ClinicMHToolboxItem entries.
        /// </summary>
        public async Task<List<ClinicMHToolboxItem>> GetAllClinicMHToolboxItemByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/GetAllClinicMHToolboxItemByIdClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ClinicMHToolboxItem>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Checks whether a toolbox item can be deleted through the CanDeleteMHToolboxGroupItem
        /// route, using the item id as the last segment.
        /// </summary>
        public async Task<Boolean> CanDeleteMHToolboxGroupItem(string idClinicMHToolboxItem)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/CanDeleteMHToolboxGroupItem/" + idClinicMHToolboxItem))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Boolean>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Fetches one toolbox item by id.
        /// </summary>
        public async Task<ClinicMHToolboxItem> GetClinicMHToolboxItemById(string idClinicMHToolboxItem)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicMH/GetClinicMHToolboxItemById/" + idClinicMHToolboxItem))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicMHToolboxItem>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// POSTs a new toolbox item and returns the server's instance.
        /// </summary>
        public async Task<ClinicMHToolboxItem> InsertClinicMHToolboxItem(ClinicMHToolboxItem ClinicMHToolboxItem)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicMH/InsertClinicMHToolboxItem", ClinicMHToolboxItem, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicMHToolboxItem>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// POSTs changes to a toolbox item and returns the server's copy.
        /// </summary>
        public async Task<ClinicMHToolboxItem> UpdateClinicMHToolboxItem(ClinicMHToolboxItem ClinicMHToolboxItem)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicMH/UpdateClinicMHToolboxItem", ClinicMHToolboxItem, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicMHToolboxItem>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// DELETE carrying the item as a JSON body, with the address built from BaseAddress as in
        /// the other deletes.
        /// </summary>
        public async Task DeleteClinicMHToolboxItem(ClinicMHToolboxItem ClinicMHToolboxItem)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage()
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/ClinicMH/DeleteClinicMHToolboxItem"),
                Content = new StringContent(JsonConvert.SerializeObject(ClinicMHToolboxItem), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}
