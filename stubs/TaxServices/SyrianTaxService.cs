// Stand-in for the Syrian tax system's accounting-software API: logs in the configured company accounts (user name,
// password and tax number together) and stores the bills that a logged-in company adds, answering with the bill's
// code, a random number and its date; a bill already added, without a value or without a login is refused.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace TaxServicesStandIn
{
    public class SyriaConfig
    {
        public List<SyrianAccount> Accounts { get; set; } = new List<SyrianAccount>();
    }

    public class SyrianAccount
    {
        public string userName { get; set; }
        public string passWord { get; set; }
        public string taxNumber { get; set; }
    }

    public class SyrianTaxService
    {
        readonly SyriaConfig config;
        readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();
        /// <summary>The stored bills by their code, with the tax number of the company that added them.</summary>
        public readonly ConcurrentDictionary<string, (string TaxNumber, JsonObject Bill, string RandomNumber)> Bills = new ConcurrentDictionary<string, (string, JsonObject, string)>();

        public SyrianTaxService(SyriaConfig config)
        {
            this.config = config;
        }

        static IResult Answer(bool succeed, string message, JsonObject data) =>
            Results.Json(new JsonObject { ["succeed"] = succeed, ["message"] = message, ["data"] = data });

        public void Map(WebApplication app)
        {
            app.MapPost("/liveapi/api/account/AccountingSoftwarelogin", async (HttpRequest request) =>
            {
                var login = await JsonNode.ParseAsync(request.Body);
                var account = config.Accounts.FirstOrDefault(a => a.userName == login?["userName"]?.ToString()
                    && a.passWord == login?["passWord"]?.ToString() && a.taxNumber == login?["taxNumber"]?.ToString());
                if (account == null) return Answer(false, "Wrong user name, password or tax number", null);
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
                tokens[token] = account.taxNumber;
                return Answer(true, "", new JsonObject { ["token"] = "Bearer " + token });
            });
            app.MapPost("/liveapi/api/Bill/AddFullBill", async (HttpRequest request) =>
            {
                string token = Program.Bearer(request);
                if (token == null || !tokens.TryGetValue(token, out var taxNumber)) return Results.Unauthorized();
                var bill = (await JsonNode.ParseAsync(request.Body)).AsObject();
                string code = bill["Code"]?.ToString();
                if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(bill["BillNumber"]?.ToString())) return Answer(false, "The bill has no code or number", null);
                if (!(bill["BillValue"]?.GetValue<double>() > 0)) return Answer(false, "The bill value must be above zero", null);
                string randomNumber = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                if (!Bills.TryAdd(code, (taxNumber, bill, randomNumber))) return Answer(false, "The bill was already added", null);
                return Answer(true, "", new JsonObject { ["code"] = code, ["randomNumber"] = randomNumber, ["billDate"] = bill["Date"]?.ToString() });
            });
        }
    }
}
