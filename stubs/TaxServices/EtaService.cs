// Stand-in for Egypt's Tax Authority (ETA) e-invoicing: the identity server (client-credentials tokens for the
// configured clients only) and the API that takes invoice and receipt submissions, checks each document's CMS
// signature or each receipt's uuid against ETA's canonical serialization and its place in the device's receipt
// chain, stores them with uuids, and reports their status from what it stored.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace TaxServicesStandIn
{
    public class EtaConfig
    {
        /// <summary>client_id → client_secret.</summary>
        public Dictionary<string, string> Clients { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>A stored document or receipt: its JSON, status (Submitted, Valid, Invalid) and the errors that made it Invalid.</summary>
    public class EtaDocument
    {
        public JsonObject Json;
        public string Status = "Submitted";
        public List<string> Errors = new List<string>();
    }

    public class EtaService
    {
        readonly EtaConfig config;
        readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();
        public readonly ConcurrentDictionary<string, EtaDocument> Documents = new ConcurrentDictionary<string, EtaDocument>();
        public readonly ConcurrentDictionary<string, EtaDocument> Receipts = new ConcurrentDictionary<string, EtaDocument>();
        /// <summary>The uuid of each POS device's last accepted receipt: the next one must name it as its previousUUID.</summary>
        readonly ConcurrentDictionary<string, string> lastReceipts = new ConcurrentDictionary<string, string>();

        public EtaService(EtaConfig config)
        {
            this.config = config;
        }

        public void Map(WebApplication app)
        {
            app.MapPost("/connect/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (form["grant_type"] != "client_credentials" || !config.Clients.TryGetValue(form["client_id"].ToString(), out var secret) || secret != form["client_secret"])
                {
                    return Results.Json(new { error = "invalid_client" }, statusCode: 400);
                }
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
                // Each token is kept with no expiry, so it stays valid for the life of the process
                // even though expires_in reports 3600 seconds; a real client-credentials token is
                // refused once that time has passed.
                tokens[token] = true;
                return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 3600, scope = form["scope"].ToString() });
            });
            app.MapPost("/api/v1/documentsubmissions", (HttpRequest request) => Authorized(request, () => SubmitDocuments(request)));
            app.MapPost("/api/v1/receiptsubmissions", (HttpRequest request) => Authorized(request, () => SubmitReceipts(request)));
            app.MapGet("/api/v1/documents/{uuid}/raw", (HttpRequest request, string uuid) => Authorized(request, () => Task.FromResult(Raw(Documents, uuid, false))));
            app.MapGet("/api/v1/receipts/{uuid}/raw", (HttpRequest request, string uuid) => Authorized(request, () => Task.FromResult(Raw(Receipts, uuid, true))));
        }

        async Task<IResult> Authorized(HttpRequest request, Func<Task<IResult>> answer)
        {
            string token = Program.Bearer(request);
            return token != null && tokens.ContainsKey(token) ? await answer() : Results.Unauthorized();
        }

        async Task<IResult> SubmitDocuments(HttpRequest request)
        {
            var body = (await JsonNode.ParseAsync(request.Body)).AsObject();
            var accepted = new JsonArray();
            var rejected = new JsonArray();
            foreach (JsonObject document in body["documents"].AsArray().Select(d => d.AsObject()))
            {
                string internalId = document["internalID"]?.ToString();
                if (Documents.Values.Any(d => d.Json["internalID"]?.ToString() == internalId && d.Status != "Invalid"))
                {
                    rejected.Add(new JsonObject { ["internalId"] = internalId, ["error"] = new JsonObject { ["message"] = "Document with the same internalID already submitted" } });
                    continue;
                }
                var stored = new EtaDocument { Json = document.DeepClone().AsObject() };
                string signature = document["signatures"]?.AsArray().FirstOrDefault(s => s["signatureType"]?.ToString() == "I")?["value"]?.ToString();
                var unsigned = document.DeepClone().AsObject();
                unsigned.Remove("signatures");
                byte[] canonical = Encoding.UTF8.GetBytes(Canonical(unsigned));
                // Only the issuer signature and the two totals below are checked here; ETA's own
                // validation also covers the document's items, codes and parties.
                if (!SignatureHolds(signature, canonical)) stored.Errors.Add("The issuer signature is missing or does not match the document");
                double net = Number(document, "totalSalesAmount") - Number(document, "totalDiscountAmount");
                double taxes = document["taxTotals"]?.AsArray().Sum(t => Number(t.AsObject(), "amount")) ?? 0;
                if (Math.Abs(net - Number(document, "netAmount")) > 0.01) stored.Errors.Add("netAmount is not totalSalesAmount less totalDiscountAmount");
                if (Math.Abs(net + taxes - Number(document, "extraDiscountAmount") - Number(document, "totalAmount")) > 0.01) stored.Errors.Add("totalAmount does not add up");
                // The status is settled inside the submission call, so a raw fetch made right
                // after already shows Valid or Invalid; ETA validates after accepting, and a
                // document can stay Submitted for a while.
                stored.Status = stored.Errors.Count == 0 ? "Valid" : "Invalid";
                string uuid = Hex(SHA256.HashData(canonical)).Substring(0, 26);
                Documents[uuid] = stored;
                accepted.Add(new JsonObject { ["uuid"] = uuid, ["longId"] = Hex(RandomNumberGenerator.GetBytes(16)), ["internalId"] = internalId });
            }
            // A submission with nothing accepted has no submissionId and no acceptedDocuments, only its rejections.
            return Results.Json(accepted.Count == 0 ? new JsonObject { ["rejectedDocuments"] = rejected }
                : new JsonObject { ["submissionId"] = Hex(RandomNumberGenerator.GetBytes(13)), ["acceptedDocuments"] = accepted, ["rejectedDocuments"] = rejected }, statusCode: 202);
        }

        async Task<IResult> SubmitReceipts(HttpRequest request)
        {
            var body = (await JsonNode.ParseAsync(request.Body)).AsObject();
            var accepted = new JsonArray();
            var rejected = new JsonArray();
            foreach (JsonObject receipt in body["receipts"].AsArray().Select(r => r.AsObject()))
            {
                string uuid = receipt["header"]?["uuid"]?.ToString() ?? "";
                var blank = receipt.DeepClone().AsObject();
                blank["header"]["uuid"] = "";
                string expected = Hex(SHA256.HashData(Encoding.UTF8.GetBytes(Canonical(blank))));
                string number = receipt["header"]?["receiptNumber"]?.ToString();
                string device = receipt["seller"]?["deviceSerialNumber"]?.ToString() ?? "";
                lastReceipts.TryGetValue(device, out var last);
                string error = !uuid.Equals(expected, StringComparison.OrdinalIgnoreCase) || Receipts.ContainsKey(uuid) ? "uuid does not match the receipt"
                    : (receipt["header"]?["previousUUID"]?.ToString() ?? "") != (last ?? "") ? "previousUUID is not the uuid of the device's last receipt" : null;
                if (error != null)
                {
                    rejected.Add(new JsonObject { ["receiptNumber"] = number, ["uuid"] = uuid, ["error"] = new JsonObject { ["message"] = error } });
                    continue;
                }
                lastReceipts[device] = uuid;
                // A receipt is stored as Valid once its uuid and chain hold; none of its amounts
                // are checked, unlike the real service.
                Receipts[uuid] = new EtaDocument { Json = receipt.DeepClone().AsObject(), Status = "Valid" };
                accepted.Add(new JsonObject { ["uuid"] = uuid, ["longId"] = Hex(RandomNumberGenerator.GetBytes(16)), ["receiptNumber"] = number });
            }
            return Results.Json(accepted.Count == 0 ? new JsonObject { ["rejectedDocuments"] = rejected }
                : new JsonObject { ["submissionUUID"] = Hex(RandomNumberGenerator.GetBytes(13)), ["acceptedDocuments"] = accepted, ["rejectedDocuments"] = rejected }, statusCode: 202);
        }

        static IResult Raw(ConcurrentDictionary<string, EtaDocument> store, string uuid, bool receipt)
        {
            if (!store.TryGetValue(uuid, out var stored)) return Results.NotFound();
            var raw = stored.Json.DeepClone().AsObject();
            raw["uuid"] = uuid;
            raw["status"] = stored.Status;
            var steps = new JsonArray(stored.Errors.Select(e => (JsonNode)new JsonObject
            {
                ["name"] = "Validator", ["status"] = "Invalid",
                ["error"] = new JsonObject { ["error"] = e, ["innerError"] = new JsonArray(new JsonObject { ["error"] = e }) },
            }).ToArray());
            raw["validationResults"] = new JsonObject { ["status"] = stored.Status, ["validationSteps"] = steps };
            return Results.Json(receipt ? new JsonObject { ["receipt"] = raw } : raw);
        }

        static bool SignatureHolds(string signature, byte[] content)
        {
            try
            {
                var cms = new SignedCms(new ContentInfo(content), true);
                cms.Decode(Convert.FromBase64String(signature));
                cms.CheckSignature(true);
                return true;
            }
            catch (Exception ex) when (ex is CryptographicException || ex is FormatException || ex is ArgumentNullException)
            {
                return false;
            }
        }

        static double Number(JsonObject json, string name) => json[name]?.GetValue<double>() ?? 0;

        static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();

        /// <summary>ETA's canonical serialization: each member as "NAME" and its value in quotes, array items under their array's name.</summary>
        static string Canonical(JsonNode node)
        {
            if (node is JsonValue value)
            {
                return "\"" + (value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString()) + "\"";
            }
            var text = new StringBuilder();
            foreach (var member in node.AsObject())
            {
                string name = "\"" + member.Key.ToUpperInvariant() + "\"";
                text.Append(name);
                if (member.Value is JsonArray items) foreach (var item in items) text.Append(name).Append(Canonical(item));
                else text.Append(member.Value == null ? "\"\"" : Canonical(member.Value));
            }
            return text.ToString();
        }
    }
}
