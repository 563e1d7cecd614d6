/*
 * Wraps three HTTP calls against a configured base URL: getting an authentication response,
 * reading subscriptions, and sending a general authorized request. ApiAuth posts fixed credentials
 * as JSON and returns the response body as a string, while the other two methods take a token
 * string and send it as a Bearer header. Each method creates its own HttpClient with a 90-minute
 * timeout and disposes it before returning. Failures are logged through the supplied ILogger and
 * are not thrown to the caller. No state is shared between calls.
 */
using ClassLibrary;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace EgyptianIntegService
{
    public class Api
    {
        /// <summary>
        /// The body is returned only on a success status. A non-success response, an exception
        /// while building the request, and an exception during the post all yield "", so callers
        /// cannot tell these cases apart.
        /// </summary>
        public async Task<string> ApiAuth(Microsoft.Extensions.Logging.ILogger _logger, UserInfoDTO UserInfoobj)
        {
            string httpResponseContent = "";
            try
            {
                ClassLibrary.Authentication login = new ClassLibrary.Authentication();
                login.userName = "integration.user";
                login.password = "<api-password>";
                login.periodType = 2;
                login.period = 5;
                // Only the first settings entry supplies the base URL. An empty SettingInfoList
                // throws here, and the outer catch turns that into "".
                string Domain = UserInfoobj.SettingInfoList[0].FormInfo.BaseUrl + "/api/User/apiAuth";

                using (HttpClient clientManager = new HttpClient())
                {
                    // Asks the server to close the connection after this response instead of
                    // keeping it open for reuse.
                    clientManager.DefaultRequestHeaders.ConnectionClose = true;
                    clientManager.Timeout = TimeSpan.FromMinutes(90);
                    var httpContent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(login).ToString(), Encoding.UTF8, "application/json");
                    // HTTP response message will get the response    
                    try
                    {
                        HttpResponseMessage response = await clientManager.PostAsync(Domain, httpContent);
                        var content = await response.Content.ReadAsStringAsync();

                        // If the response message response code is Success.    
                        if (response.IsSuccessStatusCode)
                        {
                            // Set the response.    
                            httpResponseContent = await response.Content.ReadAsStringAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError("ApiAuth manager manager PostAsync An error occurred: " + ex.Message);
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("ApiAuth manager ERROR" + ex.Message);
                return "";
            }

            return httpResponseContent;
        }

        /// <summary>
        /// Returns a Subscribe built from the server's list. On a failure status or an exception,
        /// the object is returned as constructed and only the error is logged.
        /// </summary>
        public async Task<Subscribe> GetSubscriptionsByName(Microsoft.Extensions.Logging.ILogger _logger, JsonSettingInfo JsonSettingInfo, string Token)
        {
            List<Subscribe> ListSubscribe = new List<Subscribe>();

            Subscribe Subscribeobj = new Subscribe();
            try
            {
                string Domain = JsonSettingInfo.FormInfo.BaseUrl + "/api/GateWay/GetSubscriptionsForElbeviaIntegration/";
                // The company name is appended to the path as-is, with no URL encoding.
                Domain = Domain + JsonSettingInfo.FormInfo.CompanyName;
                using (HttpClient clientManager = new HttpClient())
                {
                    clientManager.Timeout = TimeSpan.FromMinutes(90);

                    clientManager.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);
                    HttpResponseMessage response = await clientManager.GetAsync(Domain);

                    if (response.IsSuccessStatusCode)
                    {
                        var SubscriptionsResponse = await response.Content.ReadAsStringAsync();

                        List<Subscribe> SubscriptionsList = Newtonsoft.Json.JsonConvert.
                  DeserializeObject<List<Subscribe>>(SubscriptionsResponse);
                        // Each pass overwrites minorVersion, so the last item's value wins. An
                        // empty list leaves the constructed value unchanged.
                        foreach (Subscribe item in SubscriptionsList)
                        {
                            Subscribeobj.minorVersion = item.minorVersion;
                        }
                        // Collects 1003 and/or 1004 from active items whose ApplicationsId matches
                        // the fixed GUID, with no check for repeats. For example, matching active
                        // items with OId {1003} and {1003, 1004} give [1003, 1003, 1004].
                        foreach (Subscribe item in SubscriptionsList)
                        {
                            if (item.ApplicationsId == Guid.Parse("f1d142e8-e9b7-41e7-43a9-08d693e759b3"))
                            {
                                if (item.IsActive == true)
                                {
                                    if (item.OId.Contains(1003))
                                    {
                                        Subscribeobj.OId.Add(1003);
                                    }
                                    if (item.OId.Contains(1004))
                                    {
                                        Subscribeobj.OId.Add(1004);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        _logger.LogError("GetSubscriptionsByName manager   response.IsSuccessStatusCode  :"
                            + response.IsSuccessStatusCode.ToString()
                            + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("exception GetSubscriptionsByName api error " + ex.Message);
            }
            return Subscribeobj;
        }

        /// <summary>
        /// Sends a GET when Body is exactly "" and otherwise POSTs Body as JSON. Both requests
        /// carry a Bearer header and no-cache. Errors are logged and not thrown, so callers must
        /// inspect the returned text.
        /// </summary>
        public async Task<string> ApiRequest(Microsoft.Extensions.Logging.ILogger _logger, string Domain, string Token, string Body, int RequestType)
        {
            // The result is held as dynamic but only ever assigned strings, so the return converts
            // back to string.
            dynamic JsonData = "";
            try
            {
                using (var Client = new HttpClient())
                {
                    // Domain is also passed as the full request URI below. An absolute URI there
                    // takes precedence over BaseAddress.
                    Client.BaseAddress = new System.Uri(Domain);
                    Client.Timeout = TimeSpan.FromMinutes(90);
                    var body = new StringContent(Body, Encoding.UTF8, "application/json");

                    Client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Token);
                    Client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
                    {
                        NoCache = true
                    };
                    // GetStringAsync throws on a non-success status, so a failed GET ends in the
                    // catch and returns "".
                    if (Body == "")
                    {
                        JsonData = await Client.GetStringAsync(Domain);
                        return JsonData;

                    }
                    else
                    {
                        using (var response = await Client.PostAsync(Domain, body))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                JsonData = await response.Content.ReadAsStringAsync();
                                return JsonData;
                            }
                            else
                            {
                                // The server's error body is kept and returned after logging, so a
                                // failed POST still gives the caller the server's text rather than
                                // "".
                                JsonData = await response.Content.ReadAsStringAsync();
                                _logger.LogError(response.StatusCode + "API not OK response    " + response.Content);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
            }
            return JsonData;
        }
    }
}
