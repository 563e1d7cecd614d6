using System;

namespace SyrianIntClassLibrary
{
    /// <summary>A bill to send to the Syrian tax system and the system's answer to it.</summary>
    public class BillWithDataRespons
    {
        public Bill Bill { get; set; } = new Bill();
        public AddBillResult DataBill { get; set; } = new AddBillResult();
    }

    /// <summary>Body of the tax system's POST /liveapi/api/Bill/AddFullBill.</summary>
    public class Bill
    {
        public Guid ID { get; set; }
        public string Code { get; set; }
        public string QrCode { get; set; }
        public string BillNumber { get; set; }
        public double BillValue { get; set; }
        public DateTime Date { get; set; }
        public string Currency { get; set; }
        public string ExProgram { get; set; }
    }
}
