/*
 * Gets an access token from an identity server, fetches raw documents and receipts by UUID, and
 * signs and submits invoices and receipts to a remote document API, recording each outcome through
 * EgyptianIntServiceQuery.AddBillIntegration. Every method reads shared static state: _logger,
 * Token and UserInfoobj must be assigned before any call. UserInfoobj supplies the base URLs, the
 * client credentials and SettingInfoList[1]. Token is sent as the bearer header on every request
 * except the token request itself, and ApiAuth returns a token without storing it. SendBills
 * drives submission, sending all invoice batches before all receipt batches, and receipts are
 * chained through a PreviousUUID.txt file kept under CurrentPath.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json;
using EgyptianIntClassLibrary;
using Newtonsoft.Json.Linq;
using ClassLibrary;
using System.Net.Http.Headers;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net;

namespace EgyptianIntegService
{
    /// <summary>
    /// Static-only class, so all callers share the same logger, token and settings.
    /// </summary>
    public class EgyptianIntServiceApi
    {
        /// <summary>
        /// Used without null checks everywhere and also handed to DigitalSignature and
        /// AddBillIntegration, so it must be set first.
        /// </summary>
        public static ILogger _logger;
        /// <summary>
        /// Read at each request to build the bearer header; nothing in this class assigns it, so a
        /// caller typically stores ApiAuth's result here.
        /// </summary>
        public static string Token;
        /// <summary>
        /// Source of EgyptSetting (idSrvBaseUrl, apiBaseUrl, clientId, clientSecret) and
        /// SettingInfoList, whose index 1 is passed on every AddBillIntegration call, so that list
        /// needs at least two entries.
        /// </summary>
        public static UserInfoDTO UserInfoobj;

        /// <summary>
        /// Posts a form-encoded client-credentials request to idSrvBaseUrl + "/connect/token" and
        /// returns access_token on a success status, or "" on a failure status or any exception.
        /// grant_type and scope are not set here, so they are whatever EgyptianSetting holds after
        /// construction.
        /// </summary>
        public static async Task<string> ApiAuth()
        {
            string JsonData = "";
            try
            {
                EgyptianSetting EgyaptianObj = new EgyptianSetting();
                EgyaptianObj.client_id = UserInfoobj.EgyptSetting.clientId;
                EgyaptianObj.client_secret = UserInfoobj.EgyptSetting.clientSecret;
                string url = UserInfoobj.EgyptSetting.idSrvBaseUrl + "/connect/token";

                _logger.LogInformation("token ApiAuth Domain" + url);
                _logger.LogInformation("token ApiAuth client_id" + EgyaptianObj.client_id); 
                using (HttpClient clientManager = new HttpClient())
                {
                    HttpContent content = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        {"grant_type", EgyaptianObj.grant_type},
                        {"client_id", EgyaptianObj.client_id},
                        {"client_secret", EgyaptianObj.client_secret},
                        {"scope", EgyaptianObj.scope},                        


                    });
                    // Replaces the content type that FormUrlEncodedContent set, adding an explicit
                    // UTF-8 charset.
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    content.Headers.ContentType.CharSet = "UTF-8";

                    // Turns off Expect: 100-continue so the body is sent with the headers instead
                    // of waiting for an interim response.
                    clientManager.DefaultRequestHeaders.ExpectContinue = false;
                    // HTTP response message will get the response    
                    HttpResponseMessage response = await clientManager.PostAsync(url, content);
                    // The body is read before the status check so that it can be logged on
                    // failure.
                    JsonData = await response.Content.ReadAsStringAsync();

                    // If the response message response code is Success.    
                    if (response.IsSuccessStatusCode)
                    {
                        // An empty body deserializes to null, so the next line then throws a
                        // NullReferenceException, which the catch below turns into "".
                        var Authresponse = JsonConvert.DeserializeObject<Authresponse>(JsonData);
                        // Set the response.    
                        return Authresponse.access_token;
                    }
                    else
                    {
                        _logger.LogError("egyptian token ApiAuth" + response.StatusCode + " " + response.Content + JsonData);
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Ejyptian error ApiAuth    " + ex.Message);
                return "";
            }
        }

        #region GetDocument
        /// <summary>
        /// Sends a GET to apiBaseUrl + "/api/v1/documents/" + documentUUID + "/raw" with the bearer
        /// Token and returns the raw response body on success; for example, UUID "ABC" requests
        /// ".../api/v1/documents/ABC/raw". A failure status or exception gives "".
        /// </summary>
        public static async Task<string> GetDocument(string documentUUID)
        {
            string JsonData = "";
            // Built before both try blocks so that the catches can log the URL; a null UserInfoobj
            // therefore throws here and the exception reaches the caller.
            string Domain = UserInfoobj.EgyptSetting.apiBaseUrl + "/api/v1/documents/" + documentUUID + "/raw";
            try
            {

                try
                {
                    using (var Client = new HttpClient())
                    {
                        Client.BaseAddress = new System.Uri(Domain);
                        // A request exceeding this 90-minute limit is cancelled, and the resulting
                        // exception is caught below and returns "".
                        Client.Timeout = TimeSpan.FromMinutes(90);

                        Client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Token);
                        Client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
                        {
                            NoCache = true
                        };

                        HttpResponseMessage response = await Client.GetAsync(Domain);
                        JsonData = await response.Content.ReadAsStringAsync();
                        if (response.IsSuccessStatusCode)
                        {
                            return JsonData;
                        }
                        else
                        {
                            _logger.LogError("API not OK response   status code " + response.StatusCode.ToString() + JsonData);
                            return "";
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError("GetDocument error    " + Domain + ex.Message);
                    return "";
                }


            }
            catch (Exception ex)
            {
                _logger.LogError("GetDocument error    " + Domain + ex.Message);
                return "";
            }
        }
        #endregion
        #region GetReceipts
        /// <summary>
        /// Same flow as GetDocument, but against the receipts path and with receipt-specific log
        /// text.
        /// </summary>
        public static async Task<string> GetReceipts(string ReceiptsUUID)
        {
            string JsonData = "";
            string Domain = UserInfoobj.EgyptSetting.apiBaseUrl + "/api/v1/receipts/" + ReceiptsUUID + "/raw";
            try
            {

                try
                {
                    using (var Client = new HttpClient())
                    {
                        Client.BaseAddress = new System.Uri(Domain);
                        Client.Timeout = TimeSpan.FromMinutes(90);

                        Client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Token);
                        Client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
                        {
                            NoCache = true
                        };

                        HttpResponseMessage response = await Client.GetAsync(Domain);
                        JsonData = await response.Content.ReadAsStringAsync();
                        if (response.IsSuccessStatusCode)
                        {
                            return JsonData;
                        }
                        else
                        {
                            _logger.LogError("GetReceipts API not OK response   status code " + response.StatusCode.ToString() + JsonData);
                            return "";
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError("GetReceipts error    " + Domain + ex.Message);
                    return "";
                }


            }
            catch (Exception ex)
            {
                _logger.LogError("GetReceipts error    " + Domain + ex.Message);
                return "";
            }
        }
        # endregion


        #region SendReceiptDoc
        /// <summary>
        /// Submits only receipts[0] of the list. It sets previousUUID from the chain file, derives
        /// the receipt's uuid through DigitalSignetureService mode 2, posts the whole list, and
        /// records the result. It returns false only when an exception occurs; a rejected receipt
        /// is recorded and still returns true.
        /// </summary>
        private static async Task<bool> SendReceiptDoc(ReceiptList ReceiptDocumentDataobj, string CurrentPath)
        {
            // CurrentPath is concatenated directly, so it must end with a directory separator for
            // the file to land inside it.
            string PreviousUUIDFilePath = CurrentPath + "PreviousUUID.txt";
            string EgyptinvoiceApibaseUrl = UserInfoobj.EgyptSetting.apiBaseUrl + "/api/v1/receiptsubmissions";
            try
            {
                // previousUUID is set before serializing so that it is part of the input the uuid
                // is derived from.
                ReceiptDocumentDataobj.receipts[0].header.previousUUID = EgyptianInt.GetPerviousUUid(_logger, PreviousUUIDFilePath);
                // Only the single receipt is serialized, with null properties omitted, so the uuid
                // is computed over the receipt rather than over the submission wrapper.
                string JsonUnsigneddocument = JsonConvert.SerializeObject(ReceiptDocumentDataobj.receipts[0], Formatting.Indented,
                    new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                DigitalSignature._logger = _logger;
                // uuid is assigned after serializing, so the input carries whatever uuid the
                // header held before; the full list is then serialized again so the new uuid is
                // included in the posted body.
                ReceiptDocumentDataobj.receipts[0].header.uuid = DigitalSignature.DigitalSignetureService(JsonUnsigneddocument, 2);

                string JsonDocumentSubmissions = JsonConvert.SerializeObject(ReceiptDocumentDataobj, Formatting.Indented,
                   new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                using (var Client = new HttpClient())
                {
                    Client.BaseAddress = new System.Uri(EgyptinvoiceApibaseUrl);
                    Client.Timeout = TimeSpan.FromMinutes(15);

                    var body = new StringContent(JsonDocumentSubmissions, Encoding.UTF8, "application/json");
                    Client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Token);
                    Client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
                    {
                        NoCache = true
                    };
                    HttpResponseMessage response = await Client.PostAsync(EgyptinvoiceApibaseUrl, body);
                    string JsonData = await response.Content.ReadAsStringAsync();
                    // Success needs three conditions: a success status, at least one accepted
                    // document, and a non-empty server uuid on the first accepted document.
                    if (response.IsSuccessStatusCode)
                    {
                        JsonData = await response.Content.ReadAsStringAsync();
                        AC_TaxSubmissionResponseData ResultReceiptResponse = JsonConvert.DeserializeObject<AC_TaxSubmissionResponseData>(JsonData);
                        if (ResultReceiptResponse != null && ResultReceiptResponse.acceptedDocuments != null && ResultReceiptResponse.acceptedDocuments.Any())
                        {
                            var acceptedDocument1 = ResultReceiptResponse.acceptedDocuments.First();
                            acceptedDocument1.localUUID = ReceiptDocumentDataobj.receipts[0].header.uuid;
                            if (!string.IsNullOrEmpty(acceptedDocument1.uuid))
                            {
                                // Stores this receipt's locally derived uuid, not the server's
                                // uuid, so the next receipt sent uses it as previousUUID. The file
                                // is written before int.Parse runs, so a non-numeric receiptNumber
                                // still advances the chain and then falls into the catch, which
                                // returns false.
                                File.WriteAllText(PreviousUUIDFilePath, ReceiptDocumentDataobj.receipts[0].header.uuid);
                                // Records status 1 with the server-assigned uuid under integration
                                // type "2".
                                EgyptianIntServiceQuery.AddBillIntegration(_logger,"2", ReceiptDocumentDataobj.receipts[0].BillID, int.Parse(ReceiptDocumentDataobj.receipts[0].header.receiptNumber),
                                                                       null, 1,
                                                                       acceptedDocument1.uuid, UserInfoobj.SettingInfoList[1],"");


                                return true;




                            }
                            else
                            {
                                _logger.LogError("Egyptian SendReceiptDoc API    with error  uuid empty  " + JsonData);
                            }
                        }
                        else
                        {
                            _logger.LogError("Egyptian SendReceiptDoc API    with error Result.acceptedDocuments OR result is null   " + JsonData);
                        }
                    }
                    else
                    {
                        _logger.LogError("Egyptian SendReceiptDoc API   with error    " + JsonData);
                    }

                    // Reached on each failure path. It records status 0 with the raw response body
                    // in the uuid argument and leaves the chain file unchanged, so the next
                    // receipt reuses the same previousUUID.
                    EgyptianIntServiceQuery.AddBillIntegration(_logger,"2", ReceiptDocumentDataobj.receipts[0].BillID, int.Parse(ReceiptDocumentDataobj.receipts[0].header.receiptNumber),
                                                      null, 0,
                                                       JsonData, UserInfoobj.SettingInfoList[1],"");

                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Ejyptian error SendReceiptDoc    " + ex.Message);
                return false;


            }
            // Also reached after a recorded failure.
            return true;
        }
        #endregion
        #region SendInvoiceDoc
        /// <summary>
        /// Signs and submits only documents[0] of the batch. A transport failure or non-success
        /// status returns false without recording anything, while an accepted or rejected response
        /// is recorded through AddBillIntegration.
        /// </summary>
        private static async Task<bool> SendInvoiceDoc(Documentsubmissions Documentsubmissionsobj)
        {
            try
            {

                // Rounds each tax total to 5 decimals before signing, so the signed JSON matches
                // the amounts that are sent. With Math.Round's default round-half-to-even rule, a
                // decimal 1.234565 becomes 1.23456.
                for (int j = 0; j < Documentsubmissionsobj.documents[0].taxTotals.Count; j++)
                {
                    Documentsubmissionsobj.documents[0].taxTotals[j].amount = Math.Round(Documentsubmissionsobj.documents[0].taxTotals[j].amount, 5);
                }
                InvoicResponse InvoicResponse = new InvoicResponse();

                string JsonUnsigneddocument = JsonConvert.SerializeObject(Documentsubmissionsobj, Formatting.Indented,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                DigitalSignature._logger = _logger;
                _logger.LogInformation("befor DigitalSignature.DigitalSignetureService ");
                // The signature is computed over the serialized submission before the new
                // signature is added, so it does not cover itself.
                var signtsr = DigitalSignature.DigitalSignetureService(JsonUnsigneddocument, 1);
                _logger.LogInformation("after DigitalSignature.DigitalSignetureService ");
                var sign = new Signature();
                sign.signatureType = "I"; sign.value = signtsr;
                // A null signatures list throws here and the outer catch returns false before
                // anything is sent.
                Documentsubmissionsobj.documents[0].signatures.Add(sign);



                // Serialized again so that the posted body contains the added signature.
                string JsonDocumentSubmissions = JsonConvert.SerializeObject(Documentsubmissionsobj
                    , Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                string DocumentDomain = UserInfoobj.EgyptSetting.apiBaseUrl + "/api/v1/documentsubmissions";
                string responseString = "";
                _logger.LogInformation("before send documents " + DocumentDomain);
                try
                {
                    using (var Client = new HttpClient())
                    {
                        Client.BaseAddress = new System.Uri(DocumentDomain);
                        Client.Timeout = TimeSpan.FromMinutes(90);

                        var body = new StringContent(JsonDocumentSubmissions, Encoding.UTF8, "application/json");
                        Client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Token);
                        Client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
                        {
                            NoCache = true
                        };

                        HttpResponseMessage response = await Client.PostAsync(DocumentDomain, body);
                        responseString = await response.Content.ReadAsStringAsync();
                        // Unlike receipts, a non-success status here returns without calling
                        // AddBillIntegration.
                        if (!response.IsSuccessStatusCode)
                        {
                            _logger.LogError(DocumentDomain + "  " + response.StatusCode + "API not OK response    " + responseString);
                            responseString = "";
                            return false;
                        }
                        _logger.LogInformation("senddocumne successfully" + DocumentDomain);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(DocumentDomain + "  " + ex.Message);
                    return false;
                }

                try
                {
                    // If the success response has an empty body, InvoicResponse stays the fresh
                    // instance with no submissionId and takes the status-0 branch.
                    if (responseString != "") { InvoicResponse = JsonConvert.DeserializeObject<InvoicResponse>(responseString); }
                    if (InvoicResponse != null)
                    {
                        // Accepted only when a submissionId is present and at least one accepted
                        // document exists; the first accepted document's uuid is recorded with
                        // status 1 under integration type "1".
                        if (!string.IsNullOrEmpty(InvoicResponse.submissionId) && InvoicResponse.invoiceAcceptedDocuments != null && InvoicResponse.invoiceAcceptedDocuments.Any())
                        {
                            var Uuid = InvoicResponse.invoiceAcceptedDocuments[0].uuid;


                            _logger.LogInformation("before  add bill to database    " + Documentsubmissionsobj.documents[0].BillID.ToString());
                            EgyptianIntServiceQuery.AddBillIntegration(_logger,"1", Documentsubmissionsobj.documents[0].BillID, Documentsubmissionsobj.documents[0].internalID,
                                null, 1,
                            Uuid, UserInfoobj.SettingInfoList[1], "");


                            _logger.LogInformation("after add bill to database    " + Documentsubmissionsobj.documents[0].BillID.ToString());
                        }
                        else
                        {
                            _logger.LogError(Documentsubmissionsobj.documents[0].BillID.ToString() + "Egyptian invoice API    submissionId null with error    " + responseString);
                            // Rejections record status 0 with an empty uuid and put the response
                            // body in the last argument, whereas receipts put it in the uuid
                            // argument.
                            EgyptianIntServiceQuery.AddBillIntegration(_logger,"1", Documentsubmissionsobj.documents[0].BillID, Documentsubmissionsobj.documents[0].internalID,
                               null, 0,
                           "", UserInfoobj.SettingInfoList[1],responseString);
                        }
                    }
                    else
                    {
                        _logger.LogError(Documentsubmissionsobj.documents[0].BillID.ToString() + "Egyptian invoice API    submissionId null with error    " + responseString);
                        EgyptianIntServiceQuery.AddBillIntegration(_logger,"1", Documentsubmissionsobj.documents[0].BillID, Documentsubmissionsobj.documents[0].internalID,
                              null, 0,
                          "", UserInfoobj.SettingInfoList[1], responseString);
                    }
                }
                catch (Exception ex)
                {
                    // An exception here happens after the document was already posted, so false
                    // can mean "sent but not recorded".
                    _logger.LogError("خطا بعد ارسال الفاتورة معالجتها  "+ DocumentDomain + Documentsubmissionsobj.documents[0].BillID.ToString() + "  " + ex.Message);

                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Ejyptian error SendReceiptDoc    " + ex.Message);
                return false;
            }
            // Also returned after a recorded rejection.
            return true;
        }
        #endregion
        /// <summary>
        /// Sends the items in order, awaiting each, and logs any exception from one item before
        /// moving on to the next. The bool results of SendInvoiceDoc and SendReceiptDoc are not
        /// inspected, so this returns true unless a list is null, in which case Count() or Count
        /// throws and the outer catch returns false. If only the receipt list is null, the invoices
        /// have already been sent by then.
        /// </summary>
        public static async Task<bool> SendBills(List<Documentsubmissions> documentsubmissions_List,
            List<ReceiptList> ReceiptDocumentData_List, string CurrentPath)
        {
            try
            {

                for (int i = 0; i < documentsubmissions_List.Count(); i++)
                {
                    try
                    {
                        await SendInvoiceDoc(documentsubmissions_List[i]);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError("Ejyptian error  SendInvoiceDoc  billid= " + documentsubmissions_List[i].documents[0].BillID.ToString() + ex.Message);
                    }

                }
                // Receipts run strictly one after another, which the previousUUID chain file
                // requires, since each send reads the uuid written by the previous one.
                for (int i = 0; i < ReceiptDocumentData_List.Count; i++)
                {
                    try
                    {
                        await SendReceiptDoc(ReceiptDocumentData_List[i], CurrentPath);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError("Ejyptian error  SendReceiptDoc  billid= " + ReceiptDocumentData_List[i].receipts[0].BillID.ToString()
                            + "  error :" + ex.Message);
                    }

                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Ejyptian error SendReceiptDoc  or SendInvoiceDoc  " + ex.Message);
                return false;


            }
            return true;
        }

}
}
