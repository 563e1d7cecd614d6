/*
 * Answer shapes for the two kinds of submission, each listing accepted documents by uuid and
 * localUUID.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EgyptianIntClassLibrary
{
    /// <summary>ETA's answer to a document submission.</summary>
    public class InvoicResponse
    {
        public string submissionId { get; set; }
        /// <summary>
        /// Maps the JSON member acceptedDocuments onto this differently named property; the list
        /// stays null when the JSON omits it.
        /// </summary>
        [JsonProperty("acceptedDocuments")]
        public List<AcceptedDocument> invoiceAcceptedDocuments { get; set; }
    }

    /// <summary>ETA's answer to a receipt submission.</summary>
    public class AC_TaxSubmissionResponseData
    {
        public string submissionUUID { get; set; }
        public List<AcceptedDocument> acceptedDocuments { get; set; }
    }

    public class AcceptedDocument
    {
        public string uuid { get; set; }
        public string localUUID { get; set; }
    }
}
