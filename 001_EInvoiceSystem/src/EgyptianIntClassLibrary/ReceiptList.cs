/*
 * Holds the receipts in one list so that several can be sent in one request.
 */
using System.Collections.Generic;

namespace EgyptianIntClassLibrary
{
    /// <summary>Body of ETA's POST /api/v1/receiptsubmissions.</summary>
    public class ReceiptList
    {
        public List<ReceiptDocumentData> receipts { get; set; } = new List<ReceiptDocumentData>();
    }
}
