/*
 * Plain settable data with no behaviour; every member is a string, so a value such as the tax
 * number keeps any leading zeros or formatting exactly as stored.
 */
namespace SyrianIntClassLibrary
{
    /// <summary>The company as mnrFileinfo describes it, with its tax-system account.</summary>
    public class CompanyInformation
    {
        public string City { get; set; }
        public string Street { get; set; }
        public string Building { get; set; }
        public string EmailAddress { get; set; }
        public string CompanyActivity { get; set; }
        public string TaxNum { get; set; }
        public string CompanyName { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public string Url { get; set; }
    }
}
