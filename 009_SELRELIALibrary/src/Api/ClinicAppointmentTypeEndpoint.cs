/*
 * Wraps the server's clinic appointment type routes as async calls over the ApiClient exposed by
 * the injected IApiCallManager. Each method builds a relative path or a JSON body, sends it, and
 * on a success status reads the body back with ReadAsAsync. Any non-success status becomes a plain
 * Exception whose message is the response body text, so callers see the server's own error
 * wording. No state is kept between calls, so the methods can be called in any order.
 */
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
	public class ClinicAppointmentTypeEndpoint
	{
		/// <summary>
		/// The only dependency. ApiClient is read from it on every call, so whichever client it
		/// exposes at that moment is the one used.
		/// </summary>
		private IApiCallManager _apiCallManager;

		public ClinicAppointmentTypeEndpoint(IApiCallManager apiCallManager)
		{
			_apiCallManager = apiCallManager;
		}

		/// <summary>
		/// Asks the server, through a GET route, to insert the default appointment types for one
		/// clinic. idClinic is appended unescaped, so a null id gives a path ending in
		/// InsertDefault/ and characters such as '/' change the route.
		/// </summary>
		public async Task AddAllDefaultAppointmentTypesToClinic(string idClinic)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinicappointmenttypes/InsertDefault/" + idClinic))
			{
				if (response.IsSuccessStatusCode)
				{
					// ReadAsAsync throws if the success body cannot be read as a list, so a
					// list-shaped body is also needed for this method to complete.
					var returnList = await response.Content.ReadAsAsync<List<ClinicAppointmentType>>();

					return;
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		/// <summary>
		/// The route puts the clinic before the employee. For example, idClinic "4" and IdEmployee
		/// "9" give /api/clinicappointmenttypes/FromClinic/4/ToPractitioner/9.
		/// </summary>
		public async Task AddAllClinicAppTypesToPractitioner(string IdEmployee, string idClinic)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/clinicappointmenttypes/FromClinic/{idClinic}/ToPractitioner/{IdEmployee}"))
			{
				if (response.IsSuccessStatusCode)
				{
					var returnList = await response.Content.ReadAsAsync<List<ClinicAppointmentType>>();

					return;
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		/// <summary>
		/// Same route as AddAllClinicAppTypesToPractitioner with the group number appended as one
		/// more segment, so group 2 makes the path end in /Group/2.
		/// </summary>
		public async Task AddClinicAppTypesGroupToPractitioner(string IdEmployee, string idClinic, int idAppTypeGroup)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/clinicappointmenttypes/FromClinic/{idClinic}/ToPractitioner/{IdEmployee}/Group/{idAppTypeGroup}"))
			{
				if (response.IsSuccessStatusCode)
				{
					var returnList = await response.Content.ReadAsAsync<List<ClinicAppointmentType>>();

					return;
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}


		/// <summary>
		/// The appointment type id comes first and the employee last. For example, "7" and "12"
		/// give /api/clinicappointmenttypes/7/GetByIdForPractitioner/12.
		/// </summary>
		public async Task<Practitioner_ClinicAppointmentType> GetPractitioner_ClinicAppointmentTypeById(string IdEmployee,
			string idClinicAppointmentType)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinicappointmenttypes/" + idClinicAppointmentType + "/GetByIdForPractitioner/" + IdEmployee))
			{
				if (response.IsSuccessStatusCode)
				{
					return await response.Content.ReadAsAsync<Practitioner_ClinicAppointmentType>();
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		/// <summary>
		/// The success body must be a JSON boolean. This call only returns the server's answer and
		/// removes nothing itself.
		/// </summary>
		public async Task<bool> CanDelete(string idClinicAppointmentType)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinicappointmenttypes/CanDelete/" + idClinicAppointmentType))
			{
				if (response.IsSuccessStatusCode)
				{
					return await response.Content.ReadAsAsync<bool>();
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		public async Task<ClinicAppointmentType> GetClinicAppointmentTypeById(
			string idClinicAppointmentType)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinicappointmenttypes/" + idClinicAppointmentType))
			{
				if (response.IsSuccessStatusCode)
				{
					return await response.Content.ReadAsAsync<ClinicAppointmentType>();
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		public async Task<ClinicAppointmentType> InsertClinicAppointmentType(ClinicAppointmentType clinicAppointmentType)
		{
			// PostAsync with JsonMediaTypeFormatter serializes the argument as JSON. The method
			// returns the object the server sends back, not the argument.
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/clinicappointmenttypes", clinicAppointmentType, new JsonMediaTypeFormatter()))
			{
				if (response.IsSuccessStatusCode)
				{
					return await response.Content.ReadAsAsync<ClinicAppointmentType>();
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		public async Task<ClinicAppointmentType> UpdateClinicAppointmentType(ClinicAppointmentType clinicAppointmentType)
		{
			// Uses PUT on the same collection path as the insert, so the item is identified only
			// by the body's contents.
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsync("/api/clinicappointmenttypes", clinicAppointmentType, new JsonMediaTypeFormatter()))
			{
				if (response.IsSuccessStatusCode)
				{
					return await response.Content.ReadAsAsync<ClinicAppointmentType>();
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		public async Task DeleteClinicAppointmentType(ClinicAppointmentType clinicAppointmentType)
		{
			// DeleteAsync takes no content, so a request message is built by hand to send the
			// whole object as a UTF-8 JSON body with DELETE. The path has no leading slash and is
			// joined to the text of BaseAddress, so the base must end in '/' for the segments to
			// line up.
			HttpRequestMessage personData = new HttpRequestMessage
			{
				Method = System.Net.Http.HttpMethod.Delete,
				RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/clinicappointmenttypes"),
				Content = new StringContent(JsonConvert.SerializeObject(clinicAppointmentType), Encoding.UTF8, "application/json")
			};

			// Only a failure status is acted on. A successful response body is not read.
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(personData))
			{
				if (!response.IsSuccessStatusCode)
				{
					throw new Exception(await response.Content.ReadAsStringAsync());
				}
			}
		}

		public async Task DeletePractitionerClinicAppType(
			Practitioner_ClinicAppointmentType Practitioner_ClinicAppointmentType)
		{
			// Same hand-built DELETE as DeleteClinicAppointmentType, but it sends the practitioner
			// link object to its own sub-route.
			HttpRequestMessage personData = new HttpRequestMessage
			{
				Method = System.Net.Http.HttpMethod.Delete,
				RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/clinicappointmenttypes/DeletePractitionerClinicAppType"),
				Content = new StringContent(JsonConvert.SerializeObject(Practitioner_ClinicAppointmentType), Encoding.UTF8, "application/json")
			};

			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(personData))
			{
				if (!response.IsSuccessStatusCode)
				{
					throw new Exception(await response.Content.ReadAsStringAsync());
				}
			}
		}

		/// <summary>
		/// Deletes by id in the path with no body, so the plain DeleteAsync is enough. The path is
		/// the same as in GetClinicAppointmentTypeById; only the HTTP method differs.
		/// </summary>
		public async Task DeleteClinicAppointmentTypeById(string idClinicAppointmentType)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/clinicappointmenttypes/" + idClinicAppointmentType))
			{
				if (!response.IsSuccessStatusCode)
				{
					throw new Exception(await response.Content.ReadAsStringAsync());
				}
			}
		}
	}
}
