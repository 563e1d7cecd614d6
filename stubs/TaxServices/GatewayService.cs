// Stand-in for the Elbevia gateway: logs in the configured integration users (the token is the plain answer) and
// lists, for a bearer of such a token, the subscriptions it holds for a company.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace TaxServicesStandIn
{
    public class GatewayConfig
    {
        /// <summary>user name → password.</summary>
        public Dictionary<string, string> Users { get; set; } = new Dictionary<string, string>();
        /// <summary>company name → its subscriptions (ApplicationsId, IsActive, OId, minorVersion).</summary>
        public Dictionary<string, JsonArray> Subscriptions { get; set; } = new Dictionary<string, JsonArray>();
    }

    public class GatewayService
    {
        readonly GatewayConfig config;
        readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();

        public GatewayService(GatewayConfig config)
        {
            this.config = config;
        }

        public void Map(WebApplication app)
        {
            app.MapPost("/api/User/apiAuth", async (HttpRequest request) =>
            {
                var login = await JsonNode.ParseAsync(request.Body);
                if (!config.Users.TryGetValue(login?["userName"]?.ToString() ?? "", out var password) || password != login["password"]?.ToString())
                {
                    return Results.Unauthorized();
                }
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
                tokens[token] = true;
                return Results.Text(token);
            });
            app.MapGet("/api/GateWay/GetSubscriptionsForElbeviaIntegration/{company}", (HttpRequest request, string company) =>
            {
                string token = Program.Bearer(request);
                if (token == null || !tokens.ContainsKey(token)) return Results.Unauthorized();
                return Results.Json(config.Subscriptions.TryGetValue(company, out var list) ? list : new JsonArray());
            });
        }
    }
}
