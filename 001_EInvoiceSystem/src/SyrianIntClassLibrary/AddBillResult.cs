/*
 * Shape of the answer to a bill submission: a success flag, a message, and the returned code,
 * random number and bill date; data starts as an empty object.
 */
using System;

namespace SyrianIntClassLibrary
{
    /// <summary>The tax system's answer to AddFullBill.</summary>
    public class AddBillResult
    {
        public bool succeed { get; set; }
        public string message { get; set; }
        public AddBillData data { get; set; } = new AddBillData();
    }

    public class AddBillData
    {
        public string code { get; set; }
        public string randomNumber { get; set; }
        public DateTime billDate { get; set; }
    }
}
