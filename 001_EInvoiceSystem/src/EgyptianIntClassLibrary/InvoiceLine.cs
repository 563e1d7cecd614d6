/*
 * Models one invoice line with its unit value, discount and taxes. The nested objects and the list
 * are created up front, so a new line serializes with an empty unitValue, a zero discount and no
 * taxes instead of nulls.
 */
using System.Collections.Generic;

namespace EgyptianIntClassLibrary
{
    public class InvoiceLine
    {
        public string description { get; set; }
        public string itemType { get; set; }
        public string itemCode { get; set; }
        public string unitType { get; set; }
        public double quantity { get; set; }
        public string internalCode { get; set; }
        public double salesTotal { get; set; }
        public double total { get; set; }
        public double netTotal { get; set; }
        public UnitValue unitValue { get; set; } = new UnitValue();
        public Discount discount { get; set; } = new Discount();
        public List<TaxableItem> taxableItems { get; set; } = new List<TaxableItem>();
    }

    public class UnitValue
    {
        public string currencySold { get; set; }
        public double amountEGP { get; set; }
        /// <summary>
        /// Nullable, so these serialize as null when unset, while amountEGP serializes as 0.
        /// </summary>
        public double? amountSold { get; set; }
        public double? currencyExchangeRate { get; set; }
    }

    public class Discount
    {
        public double amount { get; set; }
    }

    /// <summary>A tax of an invoice line or a receipt item.</summary>
    public class TaxableItem
    {
        public string taxType { get; set; }
        public double amount { get; set; }
        public string subType { get; set; }
        public double rate { get; set; }
    }
}
