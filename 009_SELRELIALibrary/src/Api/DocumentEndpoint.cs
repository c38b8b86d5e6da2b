/*
 * Wraps a remote document service behind async methods that all use the HttpClient exposed by the
 * injected IApiCallManager. Every method sends one request, awaits the reply inside a using block,
 * and turns any non-success status into a plain Exception whose message is the response body text.
 * The generation methods POST a DocumentRequest as JSON and return the produced file's raw bytes,
 * together with a file name taken from the Content-Disposition header. The upload methods send
 * multipart form data, and the lookup methods put ids into GET paths and read JSON back through
 * the System.Net.Http.Formatting extensions. The only state is the manager reference, so the
 * methods are independent and need no call order.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
    /// <summary>
    /// Thin client with no caching or retries; whatever the server returns on success is handed
    /// straight to the caller.
    /// </summary>
    public class DocumentEndpoint
    {
        /// <summary>
        /// ApiClient is read from this manager at each call, so the base address and default
        /// headers in effect at that moment apply to the request.
        /// </summary>
        private IApiCallManager _apiCallManager;

        /// <summary>
        /// The manager is stored without a null check; a null manager only fails on the first call,
        /// when ApiClient is dereferenced.
        /// </summary>
        public DocumentEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }



        /// <summary>
        /// Generation methods share this pattern: POST the request, then on success return (body
        /// bytes, suggested name); the name is null when the server sends no usable
        /// Content-Disposition.
        /// </summary>
        public async Task<(byte[] fileBytes, string suggestedFileName)> GetAppointmentCard(DocumentRequest request)
        {
            // The JsonMediaTypeFormatter serializes the request object into a JSON body; the
            // leading slash makes the path relative to the host root of BaseAddress, not to any
            // path BaseAddress carries.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/CreateAppCard", request, new JsonMediaTypeFormatter()))
            {
                // On failure the error body is read before the using block disposes the response;
                // callers see only the server's text, not the status code.
                if (response.IsSuccessStatusCode)
                {
                    string suggestedFileName = null;
                    // Without this header the name stays null, so callers must pick their own file
                    // name.
                    if (response.Content.Headers.ContentDisposition != null)
                    {
                        // Versucht, den Dateinamen aus dem Content-Disposition-Header zu lesen
                        suggestedFileName = response.Content.Headers.ContentDisposition.FileNameStar ?? response.Content.Headers.ContentDisposition.FileName;
                        // Entfernt ggf. Anführungszeichen
                        suggestedFileName = suggestedFileName?.Trim('"');
                    }

                    // The whole document is buffered in memory as one array; there is no
                    // streaming.
                    var fileBytes = await response.Content.ReadAsByteArrayAsync();
                    return (fileBytes, suggestedFileName);
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }

        }

        /// <summary>
        /// Same flow as the appointment card, against the CreateRezept endpoint.
        /// </summary>
        public async Task<(byte[] fileBytes, string suggestedFileName)> GetRezept(DocumentRequest request)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/CreateRezept", request, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    string suggestedFileName = null;
                    // FileNameStar holds the encoded filename* parameter and is preferred;
                    // FileName is the fallback. A header filename="card.pdf" yields FileName
                    // "\"card.pdf\"", which the Trim turns into card.pdf.
                    if (response.Content.Headers.ContentDisposition != null)
                    {
                        // Versucht, den Dateinamen aus dem Content-Disposition-Header zu lesen
                        suggestedFileName = response.Content.Headers.ContentDisposition.FileNameStar ?? response.Content.Headers.ContentDisposition.FileName;
                        // Entfernt ggf. Anführungszeichen
                        suggestedFileName = suggestedFileName?.Trim('"');
                    }

                    var fileBytes = await response.Content.ReadAsByteArrayAsync();
                    return (fileBytes, suggestedFileName);
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }

        }

        /// <summary>
        /// Same flow, posting to CreateOIJ; the DocumentRequest decides which invoices and period
        /// go into the journal.
        /// </summary>
        public async Task<(byte[] fileBytes, string suggestedFileName)> GetOpenInvoiceJournal(DocumentRequest request)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/CreateOIJ", request, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    string suggestedFileName = null;
                    if (response.Content.Headers.ContentDisposition != null)
                    {
                        // Versucht, den Dateinamen aus dem Content-Disposition-Header zu lesen
                        suggestedFileName = response.Content.Headers.ContentDisposition.FileNameStar ?? response.Content.Headers.ContentDisposition.FileName;
                        // Entfernt ggf. Anführungszeichen
                        suggestedFileName = suggestedFileName?.Trim('"');
                    }

                    var fileBytes = await response.Content.ReadAsByteArrayAsync();
                    return (fileBytes, suggestedFileName);
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }

        }

        /// <summary>
        /// Same flow, posting to CreatePJ.
        /// </summary>
        public async Task<(byte[] fileBytes, string suggestedFileName)> GetPaymentJournal(DocumentRequest request)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/CreatePJ", request, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    string suggestedFileName = null;
                    if (response.Content.Headers.ContentDisposition != null)
                    {
                        // Versucht, den Dateinamen aus dem Content-Disposition-Header zu lesen
                        suggestedFileName = response.Content.Headers.ContentDisposition.FileNameStar ?? response.Content.Headers.ContentDisposition.FileName;
                        // Entfernt ggf. Anführungszeichen
                        suggestedFileName = suggestedFileName?.Trim('"');
                    }

                    var fileBytes = await response.Content.ReadAsByteArrayAsync();
                    return (fileBytes, suggestedFileName);
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }

        }

        /// <summary>
        /// Same flow, posting to CreateIJ.
        /// </summary>
        public async Task<(byte[] fileBytes, string suggestedFileName)> GetInvoiceJournal(DocumentRequest request)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/CreateIJ", request, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    string suggestedFileName = null;
                    if (response.Content.Headers.ContentDisposition != null)
                    {
                        // Versucht, den Dateinamen aus dem Content-Disposition-Header zu lesen
                        suggestedFileName = response.Content.Headers.ContentDisposition.FileNameStar ?? response.Content.Headers.ContentDisposition.FileName;
                        // Entfernt ggf. Anführungszeichen
                        suggestedFileName = suggestedFileName?.Trim('"');
                    }

                    var fileBytes = await response.Content.ReadAsByteArrayAsync();
                    return (fileBytes, suggestedFileName);
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Same flow, posting to CreateInvoice; the bytes are returned unchanged, and the PDF in
        /// the method name is not checked here.
        /// </summary>
        public async Task<(byte[] fileBytes, string suggestedFileName)> CreateInvoicePDF(DocumentRequest request)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/CreateInvoice", request, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    string suggestedFileName = null;
                    if (response.Content.Headers.ContentDisposition != null)
                    {
                        // Versucht, den Dateinamen aus dem Content-Disposition-Header zu lesen
                        suggestedFileName = response.Content.Headers.ContentDisposition.FileNameStar ?? response.Content.Headers.ContentDisposition.FileName;
                        // Entfernt ggf. Anführungszeichen
                        suggestedFileName = suggestedFileName?.Trim('"');
                    }

                    var fileBytes = await response.Content.ReadAsByteArrayAsync();
                    return (fileBytes, suggestedFileName);
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }

        }


        /// <summary>
        /// Same flow, posting to CreateReminder.
        /// </summary>
        public async Task<(byte[] fileBytes, string suggestedFileName)> CreateReminder(DocumentRequest request)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/CreateReminder", request, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    string suggestedFileName = null;
                    if (response.Content.Headers.ContentDisposition != null)
                    {
                        // Versucht, den Dateinamen aus dem Content-Disposition-Header zu lesen
                        suggestedFileName = response.Content.Headers.ContentDisposition.FileNameStar ?? response.Content.Headers.ContentDisposition.FileName;
                        // Entfernt ggf. Anführungszeichen
                        suggestedFileName = suggestedFileName?.Trim('"');
                    }

                    var fileBytes = await response.Content.ReadAsByteArrayAsync();
                    return (fileBytes, suggestedFileName);
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }

        }


        /// <summary>
        /// Same flow, posting to CreatePP.
        /// </summary>
        public async Task<(byte[] fileBytes, string suggestedFileName)> CreatePP(DocumentRequest request)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/CreatePP", request, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    string suggestedFileName = null;
                    if (response.Content.Headers.ContentDisposition != null)
                    {
                        // Versucht, den Dateinamen aus dem Content-Disposition-Header zu lesen
                        suggestedFileName = response.Content.Headers.ContentDisposition.FileNameStar ?? response.Content.Headers.ContentDisposition.FileName;
                        // Entfernt ggf. Anführungszeichen
                        suggestedFileName = suggestedFileName?.Trim('"');
                    }

                    var fileBytes = await response.Content.ReadAsByteArrayAsync();
                    return (fileBytes, suggestedFileName);
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }

        }

        /// <summary>
        /// Same flow, posting to CreateCE.
        /// </summary>
        public async Task<(byte[] fileBytes, string suggestedFileName)> CreateCEPDF(DocumentRequest request)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/CreateCE", request, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    string suggestedFileName = null;
                    if (response.Content.Headers.ContentDisposition != null)
                    {
                        // Versucht, den Dateinamen aus dem Content-Disposition-Header zu lesen
                        suggestedFileName = response.Content.Headers.ContentDisposition.FileNameStar ?? response.Content.Headers.ContentDisposition.FileName;
                        // Entfernt ggf. Anführungszeichen
                        suggestedFileName = suggestedFileName?.Trim('"');
                    }

                    var fileBytes = await response.Content.ReadAsByteArrayAsync();
                    return (fileBytes, suggestedFileName);
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }

        }

        /// <summary>
        /// Uses POST rather than GET because the filter is a whole DocumentRequest object sent as a
        /// JSON body instead of a path segment.
        /// </summary>
        public async Task<List<Document>> GetForRequest(DocumentRequest request)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/GetForRequest", request, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync picks a formatter from the response content type, so the server
                    // is expected to answer with JSON for a list of Document.
                    return await response.Content.ReadAsAsync<List<Document>>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }



        /// <summary>
        /// The id is appended as given, without URL encoding, so it must already be a valid path
        /// segment; a null id gives the path ending in "GetForClinic/".
        /// </summary>
        public async Task<List<Document>> GetForClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetForClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Document>>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Same pattern as the clinic lookup, keyed by person id.
        /// </summary>
        public async Task<List<Document>> GetForPerson(string idPerson)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetForPerson/" + idPerson))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Document>>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Same pattern, keyed by employee id on the GetForPractitioner route.
        /// </summary>
        public async Task<List<Document>> GetForPractitioner(string IdEmployee)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetForPractitioner/" + IdEmployee))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Document>>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Same pattern, keyed by invoice id.
        /// </summary>
        public async Task<List<Document>> GetForInvoice(string idInvoice)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetForInvoice/" + idInvoice))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Document>>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// The int is concatenated as text, e.g. 7 gives "/api/Document/GetForDocumentCategory/7".
        /// </summary>
        public async Task<List<Document>> GetForDocumentCategory(int idDocumentCategory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetForDocumentCategory/" + idDocumentCategory))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Document>>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Sends the file and its metadata as two parts of one multipart request and returns the
        /// Document the server answers with.
        /// </summary>
        public async Task<Document> UploadDocument(Document document)
        {


            using (MultipartFormDataContent content = new MultipartFormDataContent())
            {
                // ByteArrayContent rejects a null array, so a document without FileBytes fails
                // here before any request is sent.
                ByteArrayContent fc = new ByteArrayContent(document.FileBytes);
                // Clearing FileBytes keeps the file out of the JSON metadata part, so it is not
                // sent a second time. The caller's object is changed, and it stays without its
                // bytes even if the upload later fails.
                document.FileBytes = null;

                // The file part is marked as generic binary, so the server cannot rely on this
                // header for the real file type.
                fc.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                // The form field is named "file" and carries document.FileName as the part's file
                // name.
                content.Add(fc, "file", document.FileName);




                #region fileJson
                // Serialized after FileBytes was cleared, so this JSON holds only the metadata.
                var fileJson = JsonConvert.SerializeObject(document);
                var jsonContent = new StringContent(fileJson, System.Text.Encoding.UTF8, "application/json");
                // The server reads the metadata from the form field named "documentJson".
                content.Add(jsonContent, "documentJson");
                #endregion

                // Both parts go in one request; disposing the multipart content at the end of the
                // outer using also disposes the parts added to it.
                using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/UploadDocument", content))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // The returned Document is a new object built from the response, which may
                        // carry server-assigned values such as its id.
                        return await response.Content.ReadAsAsync<Document>();
                    }
                    else
                        throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Only IdDocument of the argument is used; the file comes back inside a new Document
        /// deserialized from JSON, and the argument is left unchanged.
        /// </summary>
        public async Task<Document> DownloadDocumentFile(Document document)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/document/download/" + document.IdDocument))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Document>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Same download route as above for callers that hold only the id string; it is appended
        /// without encoding.
        /// </summary>
        public async Task<Document> DownloadDocumentFileById(string idDocument)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/document/download/" + idDocument))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Document>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// POSTs the full document as JSON and returns the server's copy, so the caller should keep
        /// the returned instance.
        /// </summary>
        public async Task<Document> UpdateDocument(Document Document)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/UpdateDocument", Document, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Document>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }

        }

        /// <summary>
        /// The file part gets the name name + "." + ext, e.g. "scan" and "pdf" give scan.pdf, and
        /// name and ext are also sent as separate text fields.
        /// </summary>
        public async Task<string> UploadOAFileAsync(byte[] fileBytes, string name, string ext)
        {
            using (MultipartFormDataContent content = new MultipartFormDataContent())
            {
                ByteArrayContent fc = new ByteArrayContent(fileBytes);
                // As in UploadDocument, the binary part is labelled octet-stream whatever the
                // extension is.
                fc.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                content.Add(fc, "file", name + "." + ext);
                content.Add(new StringContent(name, System.Text.Encoding.UTF8), "name");
                content.Add(new StringContent(ext, System.Text.Encoding.UTF8), "ext");

                using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/UploadOA", content))
                {
                    if (response.IsSuccessStatusCode)
                    {

                        // The reply is parsed as a dynamic JSON object, so the url member is only
                        // resolved at run time, when the return statement converts it to string.
                        var result = JsonConvert.DeserializeObject<dynamic>(await response.Content.ReadAsStringAsync());

                        return result.url;
                    }
                    else
                        throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }

        }


        /// <summary>
        /// Same multipart layout as UploadOAFileAsync, posted to the UploadDownload route; it
        /// returns the url field from the JSON reply.
        /// </summary>
        public async Task<string> UploadFileForDownloadAsync(byte[] fileBytes, string name, string ext)
        {
            using (MultipartFormDataContent content = new MultipartFormDataContent())
            {
                ByteArrayContent fc = new ByteArrayContent(fileBytes);
                fc.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                content.Add(fc, "file", name + "." + ext);
                content.Add(new StringContent(name, System.Text.Encoding.UTF8), "name");
                content.Add(new StringContent(ext, System.Text.Encoding.UTF8), "ext");

                using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Document/UploadDownload", content))
                {
                    if (response.IsSuccessStatusCode)
                    {

                        // Parsing is the same as in the OA upload; a reply without a url member is
                        // only noticed here at run time, not at compile time.
                        var result = JsonConvert.DeserializeObject<dynamic>(await response.Content.ReadAsStringAsync());

                        return result.url;
                    }
                    else
                        throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }

        }

        /// <summary>
        /// HttpClient.DeleteAsync takes no body, so the request message is built by hand in order
        /// to send the document as JSON with the DELETE.
        /// </summary>
        public async Task DeleteDocument(Document Document)
        {
            // The absolute URI is joined by plain string concatenation with a path that has no
            // leading slash, so BaseAddress must end with "/" for the segments to meet correctly.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Document/DeleteDocument"),
                Content = new StringContent(JsonConvert.SerializeObject(Document), System.Text.Encoding.UTF8, "application/json")
            };

            // SendAsync still applies the client's default headers, as the other calls do.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                // On success nothing is read or returned; the caller learns of a failure only
                // through the exception.
                if (!response.IsSuccessStatusCode)
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
        /// <summary>
        /// Loads the full list of document types; no language id is sent, unlike the category
        /// lookups.
        /// </summary>
        public async Task<List<DocumentType>> GetDocumentTypes()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetDocumentTypes"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<DocumentType>>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
        /// <summary>
        /// The int id is appended to the path as text.
        /// </summary>
        public async Task<DocumentType> GetDocumentTypeById(int idDocumentType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetDocumentTypeById/" + idDocumentType))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<DocumentType>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// The language id is the only path segment and selects the language of the returned
        /// categories.
        /// </summary>
        public async Task<List<DocumentCategory>> GetDocumentCategories(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetDocumentCategories/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<DocumentCategory>>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// The path puts the language first and the type second, the reverse of the parameter
        /// order: (idDocumentType 3, idLanguage 1) requests
        /// ".../GetDocumentCategoriesForDocumentType/1/3".
        /// </summary>
        public async Task<List<DocumentCategory>> GetDocumentCategoriesForDocumentType(int idDocumentType, int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetDocumentCategoriesForDocumentType/" + idLanguage + "/" + idDocumentType))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<DocumentCategory>>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
        /// <summary>
        /// Same reversed order as above: language segment first, then the main category id.
        /// </summary>
        public async Task<List<DocumentCategory>> GetDocumentCategoriesForDocumentMainCategory(int idDocumentMainCategory, int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetDocumentCategoriesForDocumentMainCategory/" + idLanguage + "/" + idDocumentMainCategory))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<DocumentCategory>>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
        /// <summary>
        /// Returns a single category; a success reply with an empty body deserializes to whatever
        /// ReadAsAsync gives for no content.
        /// </summary>
        public async Task<DocumentCategory> GetDocumentCategoryById(int idDocumentCategory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetDocumentCategoryById/" + idDocumentCategory))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<DocumentCategory>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Lists the main categories for one language id.
        /// </summary>
        public async Task<List<DocumentMainCategory>> GetDocumentMainCategories(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetDocumentMainCategories/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<DocumentMainCategory>>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Again the language comes first in the path, then the data owner: (idDataOwner 5,
        /// idLanguage 2) requests ".../GetDocumentMainCategoryForDataOwner/2/5"; the result is a
        /// list even though the method name is singular.
        /// </summary>
        public async Task<List<DocumentMainCategory>> GetDocumentMainCategoryForDataOwner(int idDataOwner, int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetDocumentMainCategoryForDataOwner/" + idLanguage + "/" + idDataOwner))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<DocumentMainCategory>>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
        /// <summary>
        /// Single main category by id, with no language segment in the path.
        /// </summary>
        public async Task<DocumentMainCategory> GetDocumentMainCategoryById(int idDocumentMainCategory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Document/GetDocumentMainCategoryById/" + idDocumentMainCategory))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<DocumentMainCategory>();
                }
                else
                    throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

    }
}
