/*
 * Partial shapes for reading status lookups: JSON members these classes lack are skipped, and
 * members absent from the JSON keep their defaults. A validation result holds named steps, each
 * with an optional error whose innerError list nests further errors.
 */
using System.Collections.Generic;

namespace EgyptianIntClassLibrary
{
    /// <summary>ETA's GET /api/v1/documents/{uuid}/raw, as far as the status is read.</summary>
    public class GetDocumentResponse
    {
        public string status { get; set; }
        public ValidationResults validationResults { get; set; }
    }

    public class ValidationResults
    {
        public string status { get; set; }
        public List<ValidationStep> validationSteps { get; set; } = new List<ValidationStep>();
    }

    public class ValidationStep
    {
        public string name { get; set; }
        public string status { get; set; }
        public ValidationError error { get; set; }
    }

    public class ValidationError
    {
        public string error { get; set; }
        /// <summary>
        /// Starts empty, so nested errors can be walked without a null check unless the JSON sets
        /// the list to null.
        /// </summary>
        public List<ValidationError> innerError { get; set; } = new List<ValidationError>();
    }

    /// <summary>ETA's GET /api/v1/receipts/{uuid}/raw, as far as the status is read.</summary>
    public class GetReceiptResponse
    {
        public ReceiptStatus receipt { get; set; }
    }

    public class ReceiptStatus
    {
        public string status { get; set; }
    }
}
