// Stand-in for the licence-file library (License.Load and its validation chain) that the
// Crosslight core calls. A licence is an XML document <License> whose child elements carry its
// values and whose <Signature> element holds an ECDSA (SHA-256, DER) signature, in base 64, over
// the document without that element. No licence and no key ship with it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace Licensing
{
    public class License
    {
        private readonly XElement body;
        private readonly string signature;

        private License(XElement body, string signature)
        {
            this.body = body;
            this.signature = signature;
        }

        public static License Load(string xmlData)
        {
            var element = XElement.Parse(xmlData);
            var signatureElement = element.Element("Signature");
            string signature = null;

            if (signatureElement != null)
            {
                signature = signatureElement.Value;
                signatureElement.Remove();
            }

            return new License(element, signature);
        }

        /// <summary>
        /// Gets the value of the licence element with the specified name, or null.
        /// </summary>
        public string Get(string name)
        {
            var element = body.Element(name);
            return element != null ? element.Value : null;
        }

        internal bool VerifySignature(string publicKey)
        {
            if (string.IsNullOrEmpty(signature))
                return false;

            var key = (AsymmetricKeyParameter)PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey));
            var signer = SignerUtilities.GetSigner("SHA256withECDSA");
            var data = Encoding.UTF8.GetBytes(body.ToString(SaveOptions.DisableFormatting));

            signer.Init(false, key);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.VerifySignature(Convert.FromBase64String(signature));
        }
    }

    public interface IValidationFailure
    {
        string Message { get; }

        string HowToResolve { get; }
    }

    public class ValidationFailure : IValidationFailure
    {
        public ValidationFailure(string message, string howToResolve)
        {
            Message = message;
            HowToResolve = howToResolve;
        }

        public string Message { get; private set; }

        public string HowToResolve { get; private set; }
    }

    public interface IStartValidationChain
    {
        IValidationChain AssertThat(Func<License, bool> predicate, IValidationFailure failure);
    }

    public interface IValidationChain
    {
        IStartValidationChain And();

        IEnumerable<IValidationFailure> AssertValidLicense();
    }

    public static class LicenseValidationExtensions
    {
        public static IStartValidationChain Validate(this License license)
        {
            return new ValidationChain(license);
        }

        public static IValidationChain Signature(this IStartValidationChain chain, string publicKey)
        {
            return chain.AssertThat(license => license.VerifySignature(publicKey),
                new ValidationFailure("Invalid signature", "The licence signature does not match the product's public key."));
        }

        private class ValidationChain : IStartValidationChain, IValidationChain
        {
            private readonly License license;
            private readonly List<Tuple<Func<License, bool>, IValidationFailure>> checks = new List<Tuple<Func<License, bool>, IValidationFailure>>();

            internal ValidationChain(License license)
            {
                this.license = license;
            }

            public IValidationChain AssertThat(Func<License, bool> predicate, IValidationFailure failure)
            {
                checks.Add(Tuple.Create(predicate, failure));
                return this;
            }

            public IStartValidationChain And()
            {
                return this;
            }

            public IEnumerable<IValidationFailure> AssertValidLicense()
            {
                return checks.Where(o => !o.Item1(license)).Select(o => o.Item2).ToList();
            }
        }
    }
}
