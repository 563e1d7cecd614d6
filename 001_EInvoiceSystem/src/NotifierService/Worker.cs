/*
 * On start it reads its settings once, hands the certificate path and password to the static
 * signing fields, gets a gateway token and uses it to fetch and log the subscriptions of the first
 * settings entry. It then calls the sync once a minute until stopping; the stopping token ends the
 * delay early, so shutdown does not wait out the minute.
 */
using ClassLibrary;
using EgyptianIntClassLibrary;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace EgyptianIntegService
{
    /// <summary>Loads UserInfo.json beside the service, reads the company's gateway subscriptions, then runs the Egyptian sync every minute (the sync keeps its own schedule).</summary>
    public class Worker : BackgroundService
    {
        private readonly ILogger<Worker> _logger;
        /// <summary>
        /// BaseDirectory ends with a directory separator, so the plain string concatenation below
        /// forms valid paths.
        /// </summary>
        public string CurrentPath = AppContext.BaseDirectory;

        public Worker(ILogger<Worker> logger)
        {
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var UserInfoobj = JsonConvert.DeserializeObject<UserInfoDTO>(File.ReadAllText(CurrentPath + "UserInfo.json"));
            // Path.Combine makes a relative certificatePath relative to the service folder, while
            // an absolute one replaces the base folder entirely.
            DigitalSignature.CertificatePath = Path.Combine(CurrentPath, UserInfoobj.EgyptSetting.certificatePath);
            DigitalSignature.CertificatePassword = UserInfoobj.EgyptSetting.certificatePassword;

            var api = new Api();
            var token = await api.ApiAuth(_logger, UserInfoobj);
            var subscribe = await api.GetSubscriptionsByName(_logger, UserInfoobj.SettingInfoList[0], token);
            _logger.LogInformation("subscriptions of " + UserInfoobj.SettingInfoList[0].FormInfo.CompanyName + ": " + string.Join(",", subscribe.OId));

            while (!stoppingToken.IsCancellationRequested)
            {
                await EgyptianIntServiceSync.EgyptianServiceIntSync(UserInfoobj, CurrentPath + "EgyptHistory.json", CurrentPath, _logger);
                await Task.Delay(TimeSpan.FromMinutes(1), stoppingToken);
            }
        }
    }
}
