/*
 * Both modes first reduce the JSON to a canonical string that leaves out the signatures member.
 * Mode 2 returns the lowercase hex SHA-256 of that string, and any other mode returns a detached
 * CMS signature in Base64. The static certificate path and password must be set before signing. A
 * failure in any step is logged and returns an empty string.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace EgyptianIntClassLibrary
{
    /// <summary>
    /// ETA's signing over the canonical serialization of a document: mode 1 signs an invoice (CMS, SHA-256, detached)
    /// with the signer certificate (a PKCS#12 file stands in for the USB token), mode 2 gives a receipt's uuid.
    /// </summary>
    public static class DigitalSignature
    {
        public static ILogger _logger;
        public static string CertificatePath;
        public static string CertificatePassword;

        public static string DigitalSignetureService(string json, int mode)
        {
            try
            {
                // DateParseHandling.None keeps date strings exactly as written, so the canonical
                // text uses the JSON's own text and not a reformatted DateTime.
                JToken document = JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                // A wrapper of the form {"documents":[...]} is reduced to its first document; any
                // later documents are ignored.
                if (document["documents"] is JArray documents)
                {
                    document = documents[0].DeepClone();
                }
                ((JObject)document).Remove("signatures");
                byte[] canonical = Encoding.UTF8.GetBytes(Serialize(document));
                if (mode == 2)
                {
                    using (var sha = SHA256.Create())
                    {
                        return string.Concat(sha.ComputeHash(canonical).Select(b => b.ToString("x2")));
                    }
                }
                using (var certificate = new X509Certificate2(CertificatePath, CertificatePassword))
                {
                    // With detached set to true the content is left out of the encoded CMS, so the
                    // output carries only the signature over the canonical bytes.
                    var cms = new SignedCms(new ContentInfo(canonical), true);
                    var signer = new CmsSigner(certificate) { DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1") };
                    signer.SignedAttributes.Add(new Pkcs9SigningTime(DateTime.UtcNow));
                    cms.ComputeSignature(signer);
                    return Convert.ToBase64String(cms.Encode());
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError("DigitalSignetureService " + ex.Message);
                return "";
            }
        }

        /// <summary>ETA's canonical form: "NAME" then the value for each member; each array item repeats its array's name.</summary>
        private static string Serialize(JToken token)
        {
            // Strings are quoted as they are, with no escaping, null becomes "", and other values
            // use their compact JSON text; for example, 12.5 gives "12.5" and true gives "true".
            if (token is JValue value)
            {
                return "\"" + (value.Type == JTokenType.String ? (string)value : value.Type == JTokenType.Null ? "" : value.ToString(Formatting.None)) + "\"";
            }
            var text = new StringBuilder();
            foreach (JProperty property in ((JObject)token).Properties())
            {
                // Names are upper-cased; for example, {"a":[1,2]} becomes "A""A""1""A""2", and
                // {"b":{"c":"x"}} becomes "B""C""x".
                string name = "\"" + property.Name.ToUpperInvariant() + "\"";
                text.Append(name);
                if (property.Value is JArray array)
                {
                    foreach (JToken item in array)
                    {
                        text.Append(name).Append(Serialize(item));
                    }
                }
                else
                {
                    text.Append(Serialize(property.Value));
                }
            }
            return text.ToString();
        }
    }
}
