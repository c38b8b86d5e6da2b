/*
 * Wraps the server's ClinicBookingAccount routes for two kinds of record, clinic booking accounts
 * and bank accounts, as async calls over the ApiClient from the injected IApiCallManager. Reads
 * add a clinic id to the path, and single-record reads also add an int account code. Inserts and
 * updates POST the object as JSON, and deletes send the object as the body of a hand-built DELETE
 * request. Each success body is deserialized with ReadAsAsync, and each failure status becomes an
 * Exception carrying the response body text. No state is kept between calls.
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
	public class ClinicBookingAccountEndpoint
	{
		/// <summary>
		/// The only dependency. ApiClient is read from it on every call.
		/// </summary>
		private IApiCallManager _apiCallManager;

		public ClinicBookingAccountEndpoint(IApiCallManager apiCallManager)
		{
			_apiCallManager = apiCallManager;
		}

		/// <summary>
		/// The three clinic-list reads differ only in their route name. The id is concatenated
		/// unescaped, so a null idClinic yields a path ending in '/'.
		/// </summary>
		public async Task<List<ClinicBookingAccount>> GetByIdClinicExtended(string idClinic)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicBookingAccount/GetByIdClinicExtended/" + idClinic))
			{
				if (response.IsSuccessStatusCode)
				{
					// If ReadAsAsync fails to deserialize the body, its own exception propagates
					// as-is rather than the Exception built below.
					var returnList = await response.Content.ReadAsAsync<List<ClinicBookingAccount>>();
					return returnList;
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		public async Task<List<ClinicBookingAccount>> GetClinicBookingAccountsByIdClinic (string idClinic)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicBookingAccount/GetClinicBookingAccountsByIdClinic/" + idClinic))
			{
				if (response.IsSuccessStatusCode)
				{
					var returnList = await response.Content.ReadAsAsync<List<ClinicBookingAccount>>();
					return returnList;
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		public async Task<List<ClinicBookingAccount>> GetClinicBookingAccountsByIdClinicAdditional (string idClinic)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicBookingAccount/GetClinicBookingAccountsByIdClinicAdditional/" + idClinic))
			{
				if (response.IsSuccessStatusCode)
				{
					var returnList = await response.Content.ReadAsAsync<List<ClinicBookingAccount>>();
					return returnList;
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		/// <summary>
		/// The account code comes before the clinic in the path. For example, IdClinic "5" and
		/// IdAccountCode 3 give /api/ClinicBookingAccount/3/GetClinicBookingAccountById/5.
		/// </summary>
		public async Task<ClinicBookingAccount> GetClinicBookingAccountById (string IdClinic, int IdAccountCode)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicBookingAccount/" + IdAccountCode.ToString() + "/GetClinicBookingAccountById/" + IdClinic))
			{
				if (response.IsSuccessStatusCode)
				{
					var returnAccount = await response.Content.ReadAsAsync<ClinicBookingAccount>();
					return returnAccount;
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		/// <summary>
		/// Posts to an explicit /Insert route rather than the bare collection path, and returns the
		/// server's copy of the account instead of the argument.
		/// </summary>
		public async Task<ClinicBookingAccount> InsertClinicBookingAccount(ClinicBookingAccount ClinicBookingAccount)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicBookingAccount/Insert", ClinicBookingAccount, new JsonMediaTypeFormatter()))
			{
				if (response.IsSuccessStatusCode)
				{
					return await response.Content.ReadAsAsync<ClinicBookingAccount>();
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		/// <summary>
		/// Updates also use POST, sent to /Update rather than PUT, and the account is identified by
		/// the body alone.
		/// </summary>
		public async Task<ClinicBookingAccount> UpdateClinicBookingAccount (ClinicBookingAccount ClinicBookingAccount)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicBookingAccount/Update", ClinicBookingAccount, new JsonMediaTypeFormatter()))
			{
				if (response.IsSuccessStatusCode)
				{
					return await response.Content.ReadAsAsync<ClinicBookingAccount>();
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		public async Task DeleteClinicBookingAccount (ClinicBookingAccount ClinicBookingAccount)
		{
			// DeleteAsync cannot carry a body, so the DELETE request is built by hand with the
			// account serialized as UTF-8 JSON. The path lacks a leading slash and is joined to
			// the text of BaseAddress, which therefore has to end in '/'.
			HttpRequestMessage personData = new HttpRequestMessage
			{
				Method = System.Net.Http.HttpMethod.Delete,
				RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/ClinicBookingAccount/Delete"),
				Content = new StringContent(JsonConvert.SerializeObject(ClinicBookingAccount), Encoding.UTF8, "application/json")
			};

			// A success body is not read; only a failure status raises.
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(personData))
			{
				if (!response.IsSuccessStatusCode)
				{
					throw new Exception(await response.Content.ReadAsStringAsync());
				}
			}
		}



		/// <summary>
		/// The bank account calls use the same controller path with BankAccount-specific route
		/// names. They follow the same pattern as the booking account methods above: read, POST
		/// insert, POST update and a DELETE with a body.
		/// </summary>
		public async Task<List<BankAccount>> GetBankAccountsByIdClinic(string idClinic)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicBookingAccount/GetBankAccountsByIdClinic/" + idClinic))
			{
				if (response.IsSuccessStatusCode)
				{
					var returnList = await response.Content.ReadAsAsync<List<BankAccount>>();
					return returnList;
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		/// <summary>
		/// Same segment order as GetClinicBookingAccountById, code first and clinic second. For
		/// example, code 3 and clinic "5" give /api/ClinicBookingAccount/3/GetBankAccountById/5.
		/// </summary>
		public async Task<BankAccount> GetBankAccountById(string IdClinic, int IdAccountCode)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicBookingAccount/" + IdAccountCode.ToString() + "/GetBankAccountById/" + IdClinic))
			{
				if (response.IsSuccessStatusCode)
				{
					var returnAccount = await response.Content.ReadAsAsync<BankAccount>();
					return returnAccount;
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		/// <summary>
		/// Returns the BankAccount the server sends back, not the argument.
		/// </summary>
		public async Task<BankAccount> InsertBankAccount(BankAccount BankAccount)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicBookingAccount/InsertBankAccount", BankAccount, new JsonMediaTypeFormatter()))
			{
				if (response.IsSuccessStatusCode)
				{
					return await response.Content.ReadAsAsync<BankAccount>();
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		/// <summary>
		/// Uses POST to its own route, like UpdateClinicBookingAccount, rather than PUT.
		/// </summary>
		public async Task<BankAccount> UpdateBankAccount(BankAccount BankAccount)
		{
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicBookingAccount/UpdateBankAccount", BankAccount, new JsonMediaTypeFormatter()))
			{
				if (response.IsSuccessStatusCode)
				{
					return await response.Content.ReadAsAsync<BankAccount>();
				}
				throw new Exception(await response.Content.ReadAsStringAsync());
			}
		}

		public async Task DeleteBankAccount(BankAccount BankAccount)
		{
			// Hand-built DELETE with the bank account as the JSON body, for the same reason, and
			// with the same trailing-slash need on BaseAddress, as DeleteClinicBookingAccount.
			HttpRequestMessage personData = new HttpRequestMessage
			{
				Method = System.Net.Http.HttpMethod.Delete,
				RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/ClinicBookingAccount/DeleteBankAccount"),
				Content = new StringContent(JsonConvert.SerializeObject(BankAccount), Encoding.UTF8, "application/json")
			};

			// Only a failure status is acted on; a success body is ignored.
			using (System.Net.Http.HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(personData))
			{
				if (!response.IsSuccessStatusCode)
				{
					throw new Exception(await response.Content.ReadAsStringAsync());
				}
			}
		}
	}
}
