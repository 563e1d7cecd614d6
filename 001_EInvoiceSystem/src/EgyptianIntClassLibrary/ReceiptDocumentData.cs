/*
 * Models one e-receipt in its JSON form: a header holding its own uuid and the previous one, the
 * type, seller, buyer, item lines with their discounts and taxes, and the totals. The nested
 * objects are created up front except the seller, so an incomplete receipt still serializes its
 * full shape, with nulls where nothing was set. BillID stays out of the JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EgyptianIntClassLibrary
{
    /// <summary>One ETA e-receipt.</summary>
    public class ReceiptDocumentData
    {
        [JsonIgnore]
        public Guid BillID { get; set; }
        public ReceiptHeader header { get; set; } = new ReceiptHeader();
        public ReceiptDocumentType documentType { get; set; } = new ReceiptDocumentType();
        /// <summary>
        /// Starts as null, unlike the buyer, so it must be assigned before the seller appears as an
        /// object in the JSON.
        /// </summary>
        public ReceiptSeller seller { get; set; }
        public ReceiptBuyer buyer { get; set; } = new ReceiptBuyer();
        public List<ReceiptItemData> itemData { get; set; } = new List<ReceiptItemData>();
        public double totalSales { get; set; }
        public double totalCommercialDiscount { get; set; }
        public List<ReceiptDiscount> extraReceiptDiscountData { get; set; } = new List<ReceiptDiscount>();
        public double netAmount { get; set; }
        public double totalAmount { get; set; }
        public List<TaxTotal> taxTotals { get; set; } = new List<TaxTotal>();
        public string paymentMethod { get; set; }
    }

    public class ReceiptHeader
    {
        /// <summary>
        /// A string and not a DateTime, so the exact text set here is what gets serialized and
        /// canonicalized.
        /// </summary>
        public string dateTimeIssued { get; set; }
        public string receiptNumber { get; set; }
        /// <summary>
        /// Serialized even when null; if this receipt's JSON goes through DigitalSignature mode 2,
        /// a null uuid adds "UUID""" to the canonical text.
        /// </summary>
        public string uuid { get; set; }
        public string previousUUID { get; set; }
        public string currency { get; set; }
    }

    public class ReceiptDocumentType
    {
        public string receiptType { get; set; }
        /// <summary>
        /// Defaults to "1.2", while the invoice's documentTypeVersion defaults to "1.0".
        /// </summary>
        public string typeVersion { get; set; } = "1.2";
    }

    public class ReceiptSeller
    {
        public string rin { get; set; }
        public string companyTradeName { get; set; }
        public string branchCode { get; set; }
        public Address branchAddress { get; set; }
        public string deviceSerialNumber { get; set; }
        public string activityCode { get; set; }
    }

    public class ReceiptBuyer
    {
        public string type { get; set; }
        public string name { get; set; }
    }

    public class ReceiptItemData
    {
        public string internalCode { get; set; }
        public string description { get; set; }
        public string itemType { get; set; }
        public string itemCode { get; set; }
        public string unitType { get; set; }
        public double quantity { get; set; }
        public double unitPrice { get; set; }
        public double netSale { get; set; }
        public double totalSale { get; set; }
        public double total { get; set; }
        public List<ReceiptDiscount> commercialDiscountData { get; set; } = new List<ReceiptDiscount>();
        public List<TaxableItem> taxableItems { get; set; } = new List<TaxableItem>();
    }

    public class ReceiptDiscount
    {
        public double amount { get; set; }
    }
}
