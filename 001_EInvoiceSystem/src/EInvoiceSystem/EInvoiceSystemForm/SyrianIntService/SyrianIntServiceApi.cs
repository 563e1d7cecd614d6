/*
 * Sends bills that are not yet synced to a remote tax service and records each outcome in the
 * database. SendAllBillNotSync loads company settings through SyrianIntServiceQuery and logs in to
 * get a token. GetAllBillNotSync then reads the pending bills and posts each one through
 * AddBillSyrianTaxSys. The instance fields bills, token and companyInformation carry state between
 * these calls: posting reads the URL and token set earlier and writes each response back into
 * bills, so SendAllBillNotSync is the entry point that sets them up in order. Caught errors are
 * logged and turned into false, empty-string or partial-list results.
 */
using ClassLibrary;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SyrianIntClassLibrary;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;


namespace SyrianIntService
{
    public class SyrianIntServiceApi
    {

        /// <summary>
        /// Bills from the latest GetAllBillNotSync call. AddBillSyrianTaxSys finds entries here by
        /// bill ID and replaces them with the version that carries the service response.
        /// </summary>
        private List<BillWithDataRespons> bills = new List<BillWithDataRespons>();
        public JsonSettingInfo JsonSettingInfo = new JsonSettingInfo();
        public LoginInfo loginInfo = new LoginInfo();
        /// <summary>
        /// Set by SendAllBillNotSync and sent with every AddFullBill post. An empty value means
        /// login failed.
        /// </summary>
        public string token = "";
        public string baseUrl = "";
        public CompanyInformation companyInformation = new CompanyInformation();
        SyrianIntServiceQuery syrianIntServiceQuery = new SyrianIntServiceQuery();
        
        /// <summary>
        /// The other methods take their logger as a parameter. AddBillSyrianTaxSys has no logger
        /// parameter and logs through this field, so the field must be assigned before bills are
        /// posted.
        /// </summary>
        public ILogger _logger;


        public async Task<bool> SendAllBillNotSync(ILogger _logger)
        {


            try
            {

                // Loads the service URL used by both requests, plus the tax number and company
                // name that later go into the verification code. It also refreshes the static sync
                // start date.
                companyInformation = syrianIntServiceQuery.GetCompanyInfo(_logger, JsonSettingInfo);


                loginInfo.userName = companyInformation.Account;
                loginInfo.passWord = companyInformation.Password;
                loginInfo.taxNumber = companyInformation.TaxNum;


                // Assigning the field here is what lets AddBillSyrianTaxSys authorize its posts.
                token = await LoginOnSyrianTaxSys(_logger);

                // An empty token means the login failed or threw, so no bills are read and the
                // method returns false.
                if (token != "")
                {
                    await GetAllBillNotSync(_logger);

                }
                else
                {


                    _logger.LogError("syrian Error on  Token ,token is empty");
                    return false;
                }




            }
            catch (Exception ex)
            {
                _logger.LogError("syrian SendAllBillNotSync " + ex.Message);

                return false;
            }



            return true;
        }

        /// <summary>
        /// Posts each pending bill in order and records successes through AddBillIntegration, while
        /// failures are recorded inside AddBillSyrianTaxSys. An exception stops the loop, and the
        /// list is still returned with the later bills unsent.
        /// </summary>
        public async Task<List<BillWithDataRespons>> GetAllBillNotSync(ILogger _logger)
        {
            try
            {
                // Replaces the bills field, so the indexes that AddBillSyrianTaxSys looks up refer
                // to this list.
                bills = syrianIntServiceQuery.GetAllBillNotSync(_logger, JsonSettingInfo);


                for (int i = 0; i < bills.Count; i++)
                {
                    _logger.LogInformation("bill id" + bills[i].Bill.ID);


                    var IsSend = await AddBillSyrianTaxSys(bills[i]);

                    // A non-empty result is the code from a succeeded response, and every failure
                    // path returns an empty string.
                    if (IsSend != "")
                    {
                        syrianIntServiceQuery.AddBillIntegration(_logger, bills[i], JsonSettingInfo, companyInformation);

                    }

                }

                return bills;

            }
            catch (Exception ex)
            {
                _logger.LogError("GetAllBillNotSync " + ex.Message);
                return bills;
            }
        }

        public async Task<string> AddBillSyrianTaxSys(BillWithDataRespons billWithDataRespons)
        {

            try
            {


                var uri = companyInformation.Url + "/liveapi/api/Bill/AddFullBill";

                using (var clientManager = new HttpClient())
                {



                    StringContent contentManager = new StringContent(JsonConvert.SerializeObject(billWithDataRespons.Bill).ToString(), Encoding.UTF8, "application/json");

                    // The header uses the token field, so these posts depend on SendAllBillNotSync
                    // having logged in first.
                    clientManager.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    var resultManager = await clientManager.PostAsync(uri, contentManager);



                    // Locates the same bill in the bills field by ID so that the stored entry gets
                    // the response too.
                    int indexToUpdate = bills?.FindIndex(a => a.Bill.ID == billWithDataRespons.Bill.ID) ?? -1;

                    // Only a success status is read as an AddBillResult. Otherwise the reason
                    // phrase goes into the bill's DataBill message before the bill is recorded as
                    // not sent.
                    if (resultManager.IsSuccessStatusCode)
                    {

                        string resultStringManager = await resultManager.Content.ReadAsStringAsync();


                        AddBillResult AddBillRespons = JsonConvert.DeserializeObject<AddBillResult>(resultStringManager);

                        billWithDataRespons.DataBill = AddBillRespons;

                        bills[indexToUpdate] = billWithDataRespons;

                        // Only a succeeded response yields a code, and the caller uses it solely
                        // as a non-empty signal.
                        if (AddBillRespons.succeed)
                        {
                            return AddBillRespons.data.code.ToString();
                        }
                        else
                        {
                            // The service answered but reported failure, so the bill is written as
                            // not sent and the method falls through to return an empty string.
                            syrianIntServiceQuery.AddBillNotSync(_logger, bills[indexToUpdate], JsonSettingInfo);

                            _logger.LogError("AddBillSyrianTaxSys AddFullBill" + AddBillRespons.message);

                        }


                    }
                    else
                    {



                        billWithDataRespons.DataBill.message = resultManager.ReasonPhrase;
                        bills[indexToUpdate] = billWithDataRespons;

                        syrianIntServiceQuery.AddBillNotSync(_logger, bills[indexToUpdate], JsonSettingInfo);


                        _logger.LogError($"AddBillSyrianTaxSys AddFullBill " + resultManager.ReasonPhrase);

                    }




                }
            }
            catch (Exception ex)
            {
                _logger.LogError("AddBillSyrianTaxSys AddFullBill " + ex.Message);
            }

            // Reached by every path that doesn't return a code, including caught exceptions.
            return "";

        }
        /// <summary>
        /// Posts the credentials that GetLogInfo reads fresh from the settings table, not the
        /// loginInfo field. Returns the token, or an empty string on any failure.
        /// </summary>
        public async Task<string> LoginOnSyrianTaxSys(ILogger _logger)
        {

            string token = "";

            try
            {
                var uri = companyInformation.Url + "/liveapi/api/account/AccountingSoftwarelogin";

                SyrianIntServiceQuery SyrianIntServiceQuery = new SyrianIntServiceQuery();
                LoginInfo LoginInfo = SyrianIntServiceQuery.GetLogInfo(_logger, JsonSettingInfo);

                using (var client = new HttpClient())
                {
                    StringContent content = new StringContent(JsonConvert.SerializeObject(LoginInfo).ToString(), Encoding.UTF8, "application/json");


                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    var result = await client.PostAsync(uri, content);


                    if (result.IsSuccessStatusCode)
                    {

                        string resultString = await result.Content.ReadAsStringAsync();


                        LoginResult LoginRespons = JsonConvert.DeserializeObject<LoginResult>(resultString);

                        if (LoginRespons.succeed)
                        {
                            token = LoginRespons.data.token;

                            // Drops the first seven characters of the returned token, and
                            // AddBillSyrianTaxSys sends what remains under the Bearer scheme. A
                            // token shorter than seven characters throws here, and the catch
                            // returns an empty string.
                            token = token.Substring(7);
                        }
                        else
                        {

                            _logger.LogError($"LoginOnSyrianTaxSys " + LoginRespons.message);

                        }


                    }
                    else
                    {


                        _logger.LogError($"LoginOnSyrianTaxSys " + result.ReasonPhrase);

                    }

                }
                return token;
            }
            catch (Exception ex)
            {
                _logger.LogError("LoginOnSyrianTaxSys " + ex.Message);

                return "";
            }
        }
    }
}
