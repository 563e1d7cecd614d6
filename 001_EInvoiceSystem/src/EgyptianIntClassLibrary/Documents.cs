/*
 * Models one invoice as the JSON the tax system receives, with member names in the wire's camel
 * case. BillID is kept out of the JSON by JsonIgnore. The signatures list starts empty and is left
 * out of the canonical text when a document is signed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EgyptianIntClassLibrary
{
    /// <summary>One ETA invoice document.</summary>
    public class Documents
    {
        [JsonIgnore]
        public Guid BillID { get; set; }
        public Issuer issuer { get; set; }
        /// <summary>
        /// The receiver starts as an empty object while the issuer starts as null, so an issuer
        /// that is never set serializes as null.
        /// </summary>
        public Receiver receiver { get; set; } = new Receiver();
        public string documentType { get; set; }
        public string documentTypeVersion { get; set; } = "1.0";
        public DateTime dateTimeIssued { get; set; }
        public string taxpayerActivityCode { get; set; }
        /// <summary>
        /// A double, so it serializes as a JSON number such as 15.0 and not as text.
        /// </summary>
        public double internalID { get; set; }
        public List<InvoiceLine> invoiceLines { get; set; } = new List<InvoiceLine>();
        public double totalDiscountAmount { get; set; }
        public double totalSalesAmount { get; set; }
        public double netAmount { get; set; }
        public List<TaxTotal> taxTotals { get; set; } = new List<TaxTotal>();
        public double totalAmount { get; set; }
        public double extraDiscountAmount { get; set; }
        public List<Signature> signatures { get; set; } = new List<Signature>();
    }

    public class Receiver
    {
        public Address address { get; set; } = new Address();
        public string type { get; set; }
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Signature
    {
        public string signatureType { get; set; }
        public string value { get; set; }
    }

    public class TaxTotal
    {
        public string taxType { get; set; }
        public double amount { get; set; }
    }
}
