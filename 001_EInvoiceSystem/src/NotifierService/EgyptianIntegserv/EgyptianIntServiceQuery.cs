/*
 * Loads issuer settings, customer data and pending bills from SQL Server, turns them into
 * e-invoice documents and e-receipts, then records and refreshes each bill's submission status.
 * Every member is static, so the methods share one SqlConnection, a logger, the issuer and
 * receipt-seller records, and two lists that GetBillsInfo rebuilds on each call. GetBillsInfo
 * depends on what GetIssuerInfo produces: the sync start date, the filled seller record, and the
 * returned Issuer once it has been stored in issuerrec. GetBillsInfo reads bill headers and then
 * their line items from one stored procedure, and attaches each line to its header by BillID.
 * AddBillIntegration replaces a bill's tracking row in mnrBillIntegration. UpdateStatus asks the
 * remote API about rows still marked unknown and rewrites each one through AddBillIntegration.
 */
using System;
using EgyptianIntClassLibrary;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Hosting;
using ClassLibrary;
using System.Data.SqlClient;
using System.Data;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace EgyptianIntegService
{
    /// <summary>
    /// All members are static, so the records and lists below keep their contents between calls and
    /// are shared by every caller in the process.
    /// </summary>
    public class EgyptianIntServiceQuery
    {
        /// <summary>
        /// Every query and stored-procedure call in this class runs on this connection, so it must
        /// be open before any method here is called.
        /// </summary>
        public  static SqlConnection connection;
        /// <summary>
        /// GetIssuerInfo, GetBillsInfo and UpdateStatus log through this field. GetReceiverInfo and
        /// AddBillIntegration take a logger parameter of the same name, which hides this field
        /// inside them.
        /// </summary>
        public  static ILogger _logger;
        /// <summary>
        /// Prefixed directly onto "PreviousUUID.txt" with no separator added, so a directory value
        /// needs its trailing path separator.
        /// </summary>
        public static string CurrentPath = "";
        public static string apiBaseUrl;
        public static string Token;
        /// <summary>
        /// UpdateStatus reads SettingInfoList[1] from this object, so it must be set, with at least
        /// two settings, before UpdateStatus runs.
        /// </summary>
        public static UserInfoDTO UserInfoobj;
        public static string DateStartSync = "2024-01-01";
        /// <summary>
        /// GetBillsInfo reads MatDefaultUnit, the item-code settings and the issuer data from here.
        /// GetIssuerInfo returns a new Issuer and never assigns this field, so the caller has to
        /// store that result here first.
        /// </summary>
        public static Issuer issuerrec = new Issuer();
        /// <summary>
        /// GetIssuerInfo writes straight into this record. GetBillsInfo then assigns it as the
        /// seller of each receipt it builds.
        /// </summary>
        public static ReceiptSeller receiptSellerRec = new ReceiptSeller();

        /// <summary>
        /// Rebuilt by GetBillsInfo: one entry per invoice header, and each entry holds exactly one
        /// document. The line-matching code depends on that single document being at documents[0].
        /// </summary>
        public static List<Documentsubmissions> documentsubmissions_List = new List<Documentsubmissions>();
        /// <summary>
        /// Rebuilt by GetBillsInfo: one entry per receipt header, and each entry holds exactly one
        /// receipt. Line matching looks only at receipts[0].
        /// </summary>
        public static List<ReceiptList> ReceiptDocumentData_List = new List<ReceiptList>();



        /// <summary>
        /// Builds an Issuer from the key/value rows of mnrFileinfo and, along the way, fills the
        /// shared receiptSellerRec and may change DateStartSync. The Issuer is returned rather than
        /// stored, and nothing is cached, so each call reads the table again.
        /// </summary>
        public static Issuer GetIssuerInfo()
        {
            Issuer issuerobj = null;
            try
            {
                issuerobj = new Issuer();
                string Query = "";
                DataTable dt = new DataTable();
                // Each row of mnrFileinfo is one setting: the Type column names it and the Value
                // column holds it as text.
                Query = "SELECT *  FROM mnrFileinfo ";
                using (var cmd = new SqlCommand(Query, connection))
                {
                    using (SqlDataReader Data = cmd.ExecuteReader())
                    {
                        string fileinfoType="";
                        string fileinfoValue = "";

                        // Rows are applied in read order, so if a scalar Type appears twice, the
                        // later row's value overwrites the earlier one.
                        while (Data.Read())
                        {
                            fileinfoType = Data["Type"].ToString();
                            fileinfoValue = Data["Value"].ToString();
                            // A Type with no case here is skipped without any log entry.
                            switch (fileinfoType)
                            {
                                case "COMPANY_COUNTRY":
                                    issuerobj.address.governate = fileinfoValue;
                                    break;

                                case "COMPANY_CITY":
                                    issuerobj.address.regionCity = fileinfoValue;
                                    break;

                                case "COMPANY_STREET":
                                    issuerobj.address.street = fileinfoValue;
                                    break;

                                case "COMPANY_BUILDING":
                                    issuerobj.address.buildingNumber = fileinfoValue;
                                    break;

                                case "COMPANY_EMAILADDRESS":
                                    issuerobj.address.postalCode = fileinfoValue;
                                    break;

                                case "COMPANY_UNITNUM":
                                    issuerobj.address.room = fileinfoValue;
                                    break;

                                case "COMPANY_EXTRANUM":
                                    issuerobj.address.landmark = fileinfoValue;
                                    break;

                                case "COMPANY_NOTES":
                                    issuerobj.address.additionalInformation = fileinfoValue;
                                    break;

                                case "COMPANY_ACTIVITY":
                                    issuerobj.type = fileinfoValue;
                                    break;

                                case "COMPANY_TAXNUM":
                                    // The chained assignment stores the same text in both the
                                    // seller record and the issuer.
                                    receiptSellerRec.rin = issuerobj.id = fileinfoValue;
                                    break;

                                case "COMPANY_NAME":
                                    receiptSellerRec.companyTradeName = issuerobj.name = fileinfoValue;
                                    break;

                                case "COMPANY_ACTIVITYTYPECODE":
                                    receiptSellerRec.activityCode = issuerobj.taxpayerActivityCode = fileinfoValue;
                                    break;

                                case "COMPANY_COMMERCIALREG":
                                    // The commercial registration value goes only into the
                                    // seller's branchCode; the Issuer gets nothing from this row.
                                    receiptSellerRec.branchCode = fileinfoValue;
                                    break;
                                // These two settings are kept as list entries instead of fields.
                                // GetBillsInfo picks the first entry of each Type with Find, so if
                                // the table holds two EINVOICE_EGYPTMATTYPE rows, say "2" then
                                // "5", only "2" takes effect.
                                case "EINVOICE_EGYPTMATTYPE":
                                    FileInfoa fileInfoElements = new FileInfoa();
                                    fileInfoElements.FileInfoType = fileinfoType;
                                    fileInfoElements.FileInfoValue = fileinfoValue;
                                    issuerobj.FileInfoList.Add(fileInfoElements);
                                    break;
                                case "EINVOICE_EGYPTITEMCODE":
                                    FileInfoa fileInfoElements2 = new FileInfoa();
                                    fileInfoElements2.FileInfoType = fileinfoType;
                                    fileInfoElements2.FileInfoValue = fileinfoValue;
                                    issuerobj.FileInfoList.Add(fileInfoElements2);
                                    break;
                                case "EINVOICE_EGYPTMATDEFAULTCODE":
                                    // GetBillsInfo passes this unit, through issuerrec, to the
                                    // stored procedure as @MatDefaultUnit.
                                    issuerobj.MatDefaultUnit = fileinfoValue;
                                    break;
                                case "EINVOICE_DATESTARTSYNC":
                                    // Changes the shared sync start date that GetBillsInfo sends
                                    // to the stored procedure.
                                    DateStartSync = fileinfoValue;
                                    break;
                                case "EINVOICE_SERIALNUMBER":
                                    receiptSellerRec.deviceSerialNumber = fileinfoValue;
                                    break;
                            }
                        }
                    }
                }
                // Set after the loop, so the seller's branch address reflects every address row
                // read, whatever order the rows came in.
                receiptSellerRec.branchAddress = issuerobj.address;
                return issuerobj;
            }
            catch (Exception e)
            {
                _logger.LogError("GetIssuerInfo SELECT *  FROM mnrFileinfo error    " + e.Message);
                // If the read fails partway, the caller gets the partly filled Issuer and
                // receiptSellerRec keeps whatever it was given. branchAddress is not assigned on
                // this path.
                return issuerobj;
            }
        }
        /// <summary>
        /// Fills documentsobj.receiver from the customer row whose ID matches CustID. If no row
        /// matches, the receiver is left exactly as passed in. Errors are logged, not thrown.
        /// </summary>
        public static void GetReceiverInfo(ILogger _logger, JsonSettingInfo JsonSettingInfo, ref Documents documentsobj, System.Guid CustID)
        {
            try
            {
                string Query = "";
                DataTable dt = new DataTable();
                // The GUID is written into the SQL text in its standard hyphenated form. TOP 1
                // with ORDER BY Number picks the lowest-numbered row if the ID is not unique, so
                // the loop body runs at most once.
                Query = "SELECT TOP 1 *  FROM mnrCust  WHERE ID = '" + CustID + "' ORDER BY Number";
                using (var cmd = new SqlCommand(Query, connection))
                {
                    using (SqlDataReader Data = cmd.ExecuteReader())
                    {
                        while (Data.Read())
                        {
                            // A NULL column comes back as DBNull, not null, so the ?? fallback
                            // does not apply; DBNull's ToString already gives an empty string.
                            documentsobj.receiver.address.governate = Data["Country"]?.ToString() ?? "";
                            documentsobj.receiver.address.regionCity = Data["City"]?.ToString() ?? "";
                            documentsobj.receiver.address.street = Data["Street"]?.ToString() ?? "";
                            documentsobj.receiver.address.additionalInformation = Data["Notes"]?.ToString() ?? "";
                            // A NULL or non-numeric ActivityType gives a string int.Parse rejects.
                            // The exception is caught below, after the address fields have been
                            // set, so id, type and name keep their earlier values.
                            int PersonType = int.Parse(Data["ActivityType"]?.ToString());
                            documentsobj.receiver.id = Data["TaxNum"]?.ToString() ?? "";
                            // An empty tax number forces "P" even when ActivityType is non-zero.
                            // For example, ActivityType 2 with TaxNum "" gives "P", while
                            // ActivityType 2 with a tax number gives "B".
                            if (PersonType == 0 || documentsobj.receiver.id == "")
                            {
                                //مصری
                                documentsobj.receiver.type = "P";
                            }
                            else
                            {//شرکت
                                documentsobj.receiver.type = "B";
                            }
                            documentsobj.receiver.name = Data["Name"]?.ToString() ?? "";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError("GetReceiverInfo() SELECT TOP 1 *  FROM mnrCust error    " + e.Message);
            }
        }

        /// <summary>
        /// Runs mnrPrcEgyptianIntGetBills and rebuilds both lists from its two result sets: bill
        /// headers first, then line items. It returns true when both sets were read without an
        /// exception. On any failure it logs and returns false, and the lists keep whatever had
        /// been built so far.
        /// </summary>
        public static bool GetBillsInfo()
        {
            // Cleared before reading, so a failed run never leaves bills from an earlier call
            // mixed with new ones.
            documentsubmissions_List.Clear();
            ReceiptDocumentData_List.Clear();
            // File from which each receipt's previous UUID is read.
            string path = CurrentPath + "PreviousUUID.txt";
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = connection;
                // A timeout of zero removes the command time limit, so a slow procedure run blocks
                // this call until it finishes.
                cmd.CommandTimeout = 0;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "mnrPrcEgyptianIntGetBills";
                // Both values come from the shared state that GetIssuerInfo fills, so calling this
                // method before GetIssuerInfo sends the defaults.
                cmd.Parameters.AddWithValue("@DateStartSync", DateStartSync);
                cmd.Parameters.AddWithValue("@MatDefaultUnit", issuerrec.MatDefaultUnit);
                using (SqlDataReader data = cmd.ExecuteReader())
                {
                    string type;
                    //read bills info
                    while (data.Read())
                    {
                        // The type column decides the output: "B" rows become invoice documents,
                        // "P" rows become receipts, and any other value is logged and skipped.
                        type = data["type"].ToString();
                        _logger.LogInformation("bill type is    " + type);
                        if (type == "B")
                        {
                            Documentsubmissions documentobj = new Documentsubmissions();
                            Documents documentsobj = new Documents();
                            // A NULL BillID reads as an empty string, not null, so Guid.Parse
                            // throws and the whole load fails. The Guid.Empty fallback is never
                            // reached from a DBNull.
                            documentsobj.BillID = System.Guid.Parse(data["BillID"]?.ToString() ?? System.Guid.Empty.ToString());
                            documentsobj.issuer = issuerrec;
                            documentsobj.taxpayerActivityCode = issuerrec.taxpayerActivityCode;
                            // The issue date is today's UTC date at midnight, not a date read from
                            // the bill.
                            documentsobj.dateTimeIssued = DateTime.UtcNow.Date;
                            // Parsed with double.Parse, so a NULL or non-numeric bill number
                            // throws and ends the load.
                            documentsobj.internalID = double.Parse(data["BNumber"]?.ToString() ?? "0"); //invoice number
                            documentsobj.documentType = data["documentType"]?.ToString() ?? "";
                            _logger.LogInformation("customer info  begin    ");
                            documentsobj.receiver.address.governate = data["governate"].ToString();
                            documentsobj.receiver.address.regionCity = data["regionCity"].ToString();
                            documentsobj.receiver.address.street = data["street"].ToString();
                            documentsobj.receiver.address.buildingNumber = data["BuildingNumber"].ToString();
                            documentsobj.receiver.address.additionalInformation = data["additionalInformation"].ToString();
                            // The same type column has already been checked to equal "B" on this
                            // branch, so every invoice receiver gets type "B".
                            documentsobj.receiver.type = data["type"].ToString();
                            documentsobj.receiver.name = data["name"].ToString();
                            documentsobj.receiver.id = data["id"].ToString();
                            _logger.LogInformation("customer info  finish    ");
                            // Each amount is rounded to five decimals, with a midpoint in the
                            // fifth place rounding away from zero rather than to even. A NULL
                            // amount reads as an empty string, which double.Parse rejects.
                            documentsobj.totalSalesAmount = Math.Round(double.Parse(data["BTotalItem"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            documentsobj.totalDiscountAmount = Math.Round(double.Parse(data["BTotalItemDisc"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            documentsobj.netAmount = Math.Round(double.Parse(data["BNetAmount"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            documentsobj.extraDiscountAmount = Math.Round(double.Parse(data["BTotalDisc"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            documentsobj.totalAmount = Math.Round(double.Parse(data["BTotal"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            // Each submission gets exactly one document; the line-item pass relies
                            // on this by looking only at documents[0].
                            documentobj.documents.Add(documentsobj);
                            documentsubmissions_List.Add(documentobj);
                        }
                        else if (type == "P")
                        {
                            ReceiptList listobj = new ReceiptList();
                            ReceiptDocumentData RecptDocDataObj = new ReceiptDocumentData();
                            RecptDocDataObj.BillID = System.Guid.Parse(data["BillID"]?.ToString() ?? System.Guid.Empty.ToString());
                            // UtcNow.Date is already UTC, so ToUniversalTime does not shift it.
                            // The custom format copies the T and the Z as literal characters, so
                            // the time part is always "T00:00:00Z".
                            RecptDocDataObj.header.dateTimeIssued = DateTime.UtcNow.Date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                            _logger.LogInformation("dateTimeIssued    " + RecptDocDataObj.header.dateTimeIssued);
                            // The receipt number is kept as text. Its "0" fallback applies only to
                            // a null value, and a NULL column yields an empty string instead.
                            RecptDocDataObj.header.receiptNumber = data["BNumber"]?.ToString() ?? "0";
                            RecptDocDataObj.header.currency = data["CurrencyIsoCode"]?.ToString() ?? "";
                            // Left empty when the receipt is built.
                            RecptDocDataObj.header.uuid = "";
                            // Every receipt in this run reads its previous UUID from the same file
                            // at path, through EgyptianInt.GetPerviousUUid.
                            RecptDocDataObj.header.previousUUID = EgyptianInt.GetPerviousUUid(_logger, path);
                            RecptDocDataObj.documentType.receiptType = data["ReceiptType"]?.ToString() ?? "";
                            RecptDocDataObj.paymentMethod = data["paymentMethod"]?.ToString() ?? "";
                            // Every receipt takes its seller from the shared record filled by
                            // GetIssuerInfo, so seller data from mnrFileinfo has to be loaded
                            // before this runs.
                            RecptDocDataObj.seller = receiptSellerRec;
                            _logger.LogInformation("cust info begin     ");
                            // As on the invoice branch, this column was just checked to equal "P",
                            // so every buyer type here is "P".
                            RecptDocDataObj.buyer.type = data["type"]?.ToString() ?? "";
                            RecptDocDataObj.buyer.name = data["name"]?.ToString() ?? "";
                            RecptDocDataObj.totalSales = Math.Round(double.Parse(data["BTotalItem"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            RecptDocDataObj.netAmount = Math.Round(double.Parse(data["BNetAmount"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            RecptDocDataObj.totalCommercialDiscount = Math.Round(double.Parse(data["BTotalItemDisc"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            RecptDocDataObj.totalAmount = Math.Round(double.Parse(data["BTotal"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            // The header-level extra discount, BTotalDisc, becomes the receipt's
                            // only extra discount entry.
                            ReceiptDiscount receiptDisObj = new ReceiptDiscount();
                            receiptDisObj.amount = Math.Round(double.Parse(data["BTotalDisc"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            RecptDocDataObj.extraReceiptDiscountData.Add(receiptDisObj);
                            listobj.receipts.Add(RecptDocDataObj);
                            ReceiptDocumentData_List.Add(listobj);
                        }
                    }
                    //read bill materials
                    data.NextResult();
                    _logger.LogInformation("bill materials    ");
                    string type1;
                    while (data.Read())
                    {
                        // Each line carries its own type, which picks the list to search for its
                        // parent bill.
                        type1 = data["type"].ToString();
                        _logger.LogInformation("mat bill type    " + type1);
                        if (type1 == "B")
                        {
                            InvoiceLine invoiceLin = new InvoiceLine();
                            TaxableItem taxItemObj = new TaxableItem();
                            System.Guid ItemBillID = System.Guid.Parse(data["BillID"]?.ToString() ?? System.Guid.Empty.ToString());
                            // Looks up the parent invoice by comparing BillID with each
                            // submission's single document. A line whose BillID has no "B" header
                            // gives -1, and indexing the list with -1 below throws, which ends the
                            // load with false.
                            int Itemindex = documentsubmissions_List?.FindIndex(a => a.documents[0].BillID == ItemBillID) ?? -1;
                            _logger.LogInformation("Itemindex   " + ItemBillID.ToString() + Itemindex.ToString());
                            _logger.LogInformation("mat invoiceLine begin    " + type1);
                            invoiceLin.description = data["MatName"]?.ToString() ?? "";
                            invoiceLin.unitType = data["Unit"]?.ToString() ?? "";
                            invoiceLin.internalCode = data["mtCode"]?.ToString() ?? "";
                            invoiceLin.quantity = double.Parse(data["biQty"]?.ToString() ?? "0");
                            invoiceLin.unitValue.currencySold = data["matCurrencyIsoCode"]?.ToString() ?? "";
                            invoiceLin.unitValue.amountEGP = Math.Round(double.Parse(data["amountEGP"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            // The comparison is exact and case-sensitive. For EGP lines,
                            // amountSold and currencyExchangeRate are never set and keep whatever
                            // default InvoiceLine gives them.
                            if (invoiceLin.unitValue.currencySold != "EGP")
                            {
                                // These two columns have no fallback, so a NULL value on a non-EGP
                                // line makes double.Parse throw.
                                invoiceLin.unitValue.amountSold = Math.Round(double.Parse(data["amountSold"].ToString()), 5, MidpointRounding.AwayFromZero);
                                invoiceLin.unitValue.currencyExchangeRate = Math.Round(double.Parse(data["currencyExchangeRate"].ToString()), 5, MidpointRounding.AwayFromZero);
                            }
                            invoiceLin.salesTotal = Math.Round(double.Parse(data["biTotalItem"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            invoiceLin.discount.amount = Math.Round(double.Parse(data["biDisc"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            invoiceLin.netTotal = Math.Round(double.Parse(data["biNetTotal"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            invoiceLin.total = Math.Round(double.Parse(data["biTotal"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            // Item type and item code are taken from the columns chosen by the two
                            // EINVOICE settings. Without those settings, both fields keep their
                            // defaults.
                            if (issuerrec.FileInfoList.Count > 0)
                            {
                                if (issuerrec.FileInfoList.Exists(f => f.FileInfoType == "EINVOICE_EGYPTMATTYPE"))
                                {
                                    // The first EINVOICE_EGYPTMATTYPE value picks the material
                                    // column, "0" through "12". Cases "2" and "4" both read
                                    // mtColor. A value of "11", or any unlisted value, leaves
                                    // itemType unset.
                                    switch (issuerrec.FileInfoList.Find(f => f.FileInfoType == "EINVOICE_EGYPTMATTYPE").FileInfoValue)
                                    {
                                        case "0":
                                            invoiceLin.itemType = data["mtOrigin"]?.ToString() ?? "";
                                            break;
                                        case "1":
                                            invoiceLin.itemType = data["mtSize"]?.ToString() ?? "";
                                            break;
                                        case "2":
                                            invoiceLin.itemType = data["mtColor"]?.ToString() ?? "";
                                            break;
                                        case "3":
                                            invoiceLin.itemType = data["mtModel"]?.ToString() ?? "";
                                            break;
                                        case "4":
                                            invoiceLin.itemType = data["mtColor"]?.ToString() ?? "";
                                            break;
                                        case "5":
                                            invoiceLin.itemType = data["mtVendor"]?.ToString() ?? "";
                                            break;
                                        case "6":
                                            invoiceLin.itemType = data["mtLocation"]?.ToString() ?? "";
                                            break;
                                        case "7":
                                            invoiceLin.itemType = data["mtShasseh"]?.ToString() ?? "";
                                            break;
                                        case "8":
                                            invoiceLin.itemType = data["mtProducer"]?.ToString() ?? "";
                                            break;
                                        case "9":
                                            invoiceLin.itemType = data["mtQuality"]?.ToString() ?? "";
                                            break;
                                        case "10":
                                            invoiceLin.itemType = data["mtBrand"]?.ToString() ?? "";
                                            break;
                                        case "12":
                                            invoiceLin.itemType = data["mtProvenance"]?.ToString() ?? "";
                                            break;
                                    }
                                }
                                if (issuerrec.FileInfoList.Exists(f => f.FileInfoType == "EINVOICE_EGYPTITEMCODE"))
                                {
                                    // The first EINVOICE_EGYPTITEMCODE value picks the code
                                    // column, "0" through "14". Cases "5" and "7" both read
                                    // mtColor. Any other value leaves itemCode unset.
                                    switch (issuerrec.FileInfoList.Find(f => f.FileInfoType == "EINVOICE_EGYPTITEMCODE").FileInfoValue)
                                    {
                                        case "0":
                                            invoiceLin.itemCode = data["mtCode"]?.ToString() ?? "";
                                            break;
                                        case "1":
                                            invoiceLin.itemCode = data["mtOldCode"]?.ToString() ?? "";
                                            break;
                                        case "2":
                                            invoiceLin.itemCode = data["mtNewCode"]?.ToString() ?? "";
                                            break;
                                        case "3":
                                            invoiceLin.itemCode = data["mtOrigin"]?.ToString() ?? "";
                                            break;
                                        case "4":
                                            invoiceLin.itemCode = data["mtSize"]?.ToString() ?? "";
                                            break;
                                        case "5":
                                            invoiceLin.itemCode = data["mtColor"]?.ToString() ?? "";
                                            break;
                                        case "6":
                                            invoiceLin.itemCode = data["mtModel"]?.ToString() ?? "";
                                            break;
                                        case "7":
                                            invoiceLin.itemCode = data["mtColor"]?.ToString() ?? "";
                                            break;
                                        case "8":
                                            invoiceLin.itemCode = data["mtVendor"]?.ToString() ?? "";
                                            break;
                                        case "9":
                                            invoiceLin.itemCode = data["mtLocation"]?.ToString() ?? "";
                                            break;
                                        case "10":
                                            invoiceLin.itemCode = data["mtShasseh"]?.ToString() ?? "";
                                            break;
                                        case "11":
                                            invoiceLin.itemCode = data["mtProducer"]?.ToString() ?? "";
                                            break;
                                        case "12":
                                            invoiceLin.itemCode = data["mtQuality"]?.ToString() ?? "";
                                            break;
                                        case "13":
                                            invoiceLin.itemCode = data["mtBrand"]?.ToString() ?? "";
                                            break;
                                        case "14":
                                            invoiceLin.itemCode = data["mtProvenance"]?.ToString() ?? "";
                                            break;
                                    }
                                }
                            }
                            _logger.LogInformation("vat begin    " + type1);
                            // Invoice lines take their tax type and subtype from the TaxType and
                            // TaxCode columns; receipt lines use other columns below.
                            taxItemObj.taxType = data["TaxType"]?.ToString() ?? "0";
                            taxItemObj.amount = Math.Round(double.Parse(data["biVAT"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            taxItemObj.subType = data["TaxCode"].ToString();
                            taxItemObj.rate = Math.Round(double.Parse(data["biVATRatio"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            invoiceLin.taxableItems.Add(taxItemObj);
                            _logger.LogInformation("vat end    " + type1);
                            // A separate TaxTotal is built so that later additions to the document
                            // total never change this line's own taxable item.
                            TaxTotal ItemtaxTotals = new TaxTotal();
                            ItemtaxTotals.taxType = taxItemObj.taxType;
                            ItemtaxTotals.amount = taxItemObj.amount;
                            // Keeps one total per tax type on the parent document. For example,
                            // two lines of type "T1" with tax 14 and 7 leave a single T1 total of
                            // 21, while a line of a new type adds a second total.
                            int taxObjIndex = documentsubmissions_List[Itemindex].documents[0].taxTotals?.FindIndex(a => a.taxType == ItemtaxTotals.taxType) ?? -1;
                            if (taxObjIndex == -1)
                            {
                                documentsubmissions_List[Itemindex].documents[0].taxTotals.Add(ItemtaxTotals);
                            }
                            else
                            {
                                documentsubmissions_List[Itemindex].documents[0].taxTotals[taxObjIndex].amount += Math.Round(ItemtaxTotals.amount, 5, MidpointRounding.AwayFromZero);
                            }
                            // Lines are appended in result-set order, so the procedure's row order
                            // becomes the invoice's line order.
                            documentsubmissions_List[Itemindex].documents[0].invoiceLines.Add(invoiceLin);
                        }
                        else if (type1 == "P")
                        {
                            ReceiptItemData receiptMatsObj = new ReceiptItemData();
                            ReceiptDiscount discountMatObj = new ReceiptDiscount();
                            TaxableItem taxItemObj = new TaxableItem();

                            System.Guid ItemBillID = System.Guid.Parse(data["BillID"]?.ToString() ?? System.Guid.Empty.ToString());
                            // Parent receipts are matched the same way, through receipts[0]. A
                            // line whose BillID has no "P" header gives -1, and the indexing below
                            // then throws.
                            int Itemindex = ReceiptDocumentData_List?.FindIndex(a => a.receipts[0].BillID == ItemBillID) ?? -1;
                            receiptMatsObj.internalCode = data["mtCode"]?.ToString() ?? "";
                            receiptMatsObj.description = data["MatName"]?.ToString() ?? "";
                            _logger.LogInformation("before check issuerrec.FileInfoList    ");
                            // Uses the same setting-to-column mapping as the invoice branch, so
                            // both branches have to change together.
                            if (issuerrec.FileInfoList.Count > 0)
                            {
                                _logger.LogInformation("before check issuerrec.FileInfoList 0  FileInfoType ");
                                if (issuerrec.FileInfoList.Exists(f => f.FileInfoType == "EINVOICE_EGYPTMATTYPE"))
                                {
                                    switch (issuerrec.FileInfoList.Find(f => f.FileInfoType == "EINVOICE_EGYPTMATTYPE").FileInfoValue)
                                    {
                                        case "0":
                                            receiptMatsObj.itemType = data["mtOrigin"]?.ToString() ?? "";
                                            break;
                                        case "1":
                                            receiptMatsObj.itemType = data["mtSize"]?.ToString() ?? "";
                                            break;
                                        case "2":
                                            receiptMatsObj.itemType = data["mtColor"]?.ToString() ?? "";
                                            break;
                                        case "3":
                                            receiptMatsObj.itemType = data["mtModel"]?.ToString() ?? "";
                                            break;
                                        case "4":
                                            receiptMatsObj.itemType = data["mtColor"]?.ToString() ?? "";
                                            break;
                                        case "5":
                                            receiptMatsObj.itemType = data["mtVendor"]?.ToString() ?? "";
                                            break;
                                        case "6":
                                            receiptMatsObj.itemType = data["mtLocation"]?.ToString() ?? "";
                                            break;
                                        case "7":
                                            receiptMatsObj.itemType = data["mtShasseh"]?.ToString() ?? "";
                                            break;
                                        case "8":
                                            receiptMatsObj.itemType = data["mtProducer"]?.ToString() ?? "";
                                            break;
                                        case "9":
                                            receiptMatsObj.itemType = data["mtQuality"]?.ToString() ?? "";
                                            break;
                                        case "10":
                                            receiptMatsObj.itemType = data["mtBrand"]?.ToString() ?? "";
                                            break;
                                        case "12":
                                            receiptMatsObj.itemType = data["mtProvenance"]?.ToString() ?? "";
                                            break;
                                    }
                                }
                                _logger.LogInformation("after check issuerrec.FileInfoList 0  FileInfoType ");
                                _logger.LogInformation("before check issuerrec.FileInfoList 1 FileInfoType  ");
                                if (issuerrec.FileInfoList.Exists(f => f.FileInfoType == "EINVOICE_EGYPTITEMCODE"))
                                {
                                    switch (issuerrec.FileInfoList.Find(f => f.FileInfoType == "EINVOICE_EGYPTITEMCODE").FileInfoValue)
                                    {
                                        case "0":
                                            receiptMatsObj.itemCode = data["mtCode"]?.ToString() ?? "";
                                            break;
                                        case "1":
                                            receiptMatsObj.itemCode = data["mtOldCode"]?.ToString() ?? "";
                                            break;
                                        case "2":
                                            receiptMatsObj.itemCode = data["mtNewCode"]?.ToString() ?? "";
                                            break;
                                        case "3":
                                            receiptMatsObj.itemCode = data["mtOrigin"]?.ToString() ?? "";
                                            break;
                                        case "4":
                                            receiptMatsObj.itemCode = data["mtSize"]?.ToString() ?? "";
                                            break;
                                        case "5":
                                            receiptMatsObj.itemCode = data["mtColor"]?.ToString() ?? "";
                                            break;
                                        case "6":
                                            receiptMatsObj.itemCode = data["mtModel"]?.ToString() ?? "";
                                            break;
                                        case "7":
                                            receiptMatsObj.itemCode = data["mtColor"]?.ToString() ?? "";
                                            break;
                                        case "8":
                                            receiptMatsObj.itemCode = data["mtVendor"]?.ToString() ?? "";
                                            break;
                                        case "9":
                                            receiptMatsObj.itemCode = data["mtLocation"]?.ToString() ?? "";
                                            break;
                                        case "10":
                                            receiptMatsObj.itemCode = data["mtShasseh"]?.ToString() ?? "";
                                            break;
                                        case "11":
                                            receiptMatsObj.itemCode = data["mtProducer"]?.ToString() ?? "";
                                            break;
                                        case "12":
                                            receiptMatsObj.itemCode = data["mtQuality"]?.ToString() ?? "";
                                            break;
                                        case "13":
                                            receiptMatsObj.itemCode = data["mtBrand"]?.ToString() ?? "";
                                            break;
                                        case "14":
                                            receiptMatsObj.itemCode = data["mtProvenance"]?.ToString() ?? "";
                                            break;
                                    }
                                }
                                _logger.LogInformation("after check issuerrec.FileInfoList 1 FileInfoType  ");
                            }
                            _logger.LogInformation("after check issuerrec.FileInfoList    ");
                            receiptMatsObj.unitType = data["Unit"]?.ToString() ?? "";
                            // Quantity and unit price are parsed but not rounded, unlike the
                            // totals below.
                            receiptMatsObj.quantity = double.Parse(data["biQty"]?.ToString() ?? "0");
                            receiptMatsObj.unitPrice = double.Parse(data["biPrice"]?.ToString() ?? "0");
                            receiptMatsObj.totalSale = Math.Round(double.Parse(data["biTotalItem"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            receiptMatsObj.netSale = Math.Round(double.Parse(data["biNetTotal"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            receiptMatsObj.total = Math.Round(double.Parse(data["biTotal"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            // This discount has no "0" fallback; an empty or missing value makes
                            // double.Parse throw.
                            discountMatObj.amount = Math.Round(double.Parse(data["biDisc"]?.ToString()), 5, MidpointRounding.AwayFromZero);
                            receiptMatsObj.commercialDiscountData.Add(discountMatObj);
                            _logger.LogInformation("before vat");
                            // Receipt lines take their tax type from mtStatus and their subtype
                            // from mtSpec, not from the TaxType and TaxCode columns used for
                            // invoices.
                            taxItemObj.taxType = data["mtStatus"]?.ToString() ?? "0";
                            taxItemObj.amount = Math.Round(double.Parse(data["biVAT"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            taxItemObj.subType = data["mtSpec"]?.ToString() ?? "";
                            taxItemObj.rate = Math.Round(double.Parse(data["biVATRatio"]?.ToString() ?? "0"), 5, MidpointRounding.AwayFromZero);
                            receiptMatsObj.taxableItems.Add(taxItemObj);

                            TaxTotal ItemtaxTotals = new TaxTotal();
                            ItemtaxTotals.taxType = taxItemObj.taxType;
                            ItemtaxTotals.amount = taxItemObj.amount;
                            // Tax totals on the parent receipt are summed per tax type, as on the
                            // invoice branch.
                            int taxObjIndex = ReceiptDocumentData_List[Itemindex].receipts[0].taxTotals?.FindIndex(a => a.taxType == ItemtaxTotals.taxType) ?? -1;
                            if (taxObjIndex == -1)
                            {
                                ReceiptDocumentData_List[Itemindex].receipts[0].taxTotals.Add(ItemtaxTotals);
                            }
                            else
                            {
                                ReceiptDocumentData_List[Itemindex].receipts[0].taxTotals[taxObjIndex].amount += Math.Round(ItemtaxTotals.amount, 5, MidpointRounding.AwayFromZero);
                            }
                            ReceiptDocumentData_List[Itemindex].receipts[0].itemData.Add(receiptMatsObj);
                        }
                    }
                    _logger.LogInformation("mat invoiceLine end    ");
                }
            }
            catch (Exception e)
            {
                _logger.LogError("mnrPrcEgyptianIntGetBills error    " + e.Message);
                // Both lists may already hold some bills and lines when false is returned.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Records one bill's submission outcome in mnrBillIntegration under SystemFlag 3. It first
        /// deletes any existing SystemFlag 3 row for the bill, then inserts a new one, so each call
        /// replaces that row. Errors are logged, not thrown.
        /// </summary>
        public static void AddBillIntegration(ILogger _logger, string InvoiceType, Guid BillID, double BillNumber, GetDocumentResponse DocumentStatus, int Status, string BillApiResponse, JsonSettingInfo JsonSettingInfo, string Response)
        {
            string Query = "";
            string StatusResponse = "";
            try
            {
                var reason = "";
                // By default, the stored reason is the raw API response text.
                reason = Response;
                // Only invalid results (Status 2) get their validation messages added to the
                // reason.
                if (Status == 2)
                {
                    try
                    {
                        _logger.LogInformation("Status==2 ivalid billid= " + BillID.ToString());
                        // UpdateStatus passes a null DocumentStatus for receipts. Reading
                        // validationResults on it then throws, which the inner catch logs, and the
                        // reason stays the raw response.
                        if (DocumentStatus.validationResults != null)
                        {
                            if (DocumentStatus.validationResults.validationSteps.Count > 0)
                            {
                                // Each inner error's text is appended on a new line. A step with
                                // no inner errors resets the reason to the raw response, dropping
                                // messages gathered from earlier steps. For example, steps with
                                // errors [A, B] and then [] store only the response.
                                for (int i = 0; i < DocumentStatus.validationResults.validationSteps.Count; i++)
                                {
                                    if (DocumentStatus.validationResults.validationSteps[i].error.innerError.Count > 0)
                                    {
                                        for (int j = 0; j < DocumentStatus.validationResults.validationSteps[i].error.innerError.Count; j++)
                                        {
                                            reason = reason + Environment.NewLine + DocumentStatus.validationResults.validationSteps[i].error.innerError[j].error;
                                        }
                                    }
                                    else
                                    {
                                        reason = Response;
                                    }
                                }
                            }
                            else
                            {
                                reason = Response;
                            }
                        }
                        else
                        {
                            reason = Response;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure while building the reason is only logged, and the row is still
                        // written with whatever reason holds.
                        _logger.LogError("AddBillIntegration method Status=2 error    " + e.Message);
                    }
                }
                string Sday, Smonth, Syear, date;
                Sday = DateTime.UtcNow.Day.ToString("D2"); Smonth = DateTime.UtcNow.Month.ToString("D2"); Syear = DateTime.UtcNow.Year.ToString();
                // Builds today's UTC date as yyyy-MM-dd text for the Date column.
                date = Syear + "-" + Smonth + "-" + Sday;

                Query = "DELETE FROM mnrBillIntegration where billID ='" + BillID.ToString() + "' and SystemFlag = 3";
                _logger.LogInformation("DELETE INTO mnrBillIntegration     " + Query);
                using (SqlCommand cmd = new SqlCommand(Query, connection))
                {
                    // The delete runs before any parameters are added, because the same command
                    // object is reused for the insert. If the insert below then fails, the bill is
                    // left with no SystemFlag 3 row.
                    cmd.ExecuteNonQuery();
                    int Number = 0;
                    try
                    {
                        // If numbering fails, the row is inserted with Number 0.
                        Number = Utility.GetNumber(_logger, "mnrBillIntegration", connection);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(" Utility.GetNumber mnrBillIntegration " + e.Message);
                    }
                    // Maps the numeric status to its label. Any value outside 1–4 stores an empty
                    // StatusResponse.
                    switch (Status)
                    {
                        case 1:
                            StatusResponse = "Unknown";
                            break;
                        case 2:
                            StatusResponse = "Invalid";
                            break;
                        case 3:
                            StatusResponse = "Submitted";
                            break;
                        case 4:
                            StatusResponse = "Valid";
                            break;
                    }
                    Guid BillIntegrationID=Guid.NewGuid();
                    cmd.CommandText = "INSERT INTO mnrBillIntegration(ID,Number,BillID,Date,SystemFlag,BillApiResponse,Status,Notes,Response,StatusResponse) VALUES(@ID, @Number, @BillID, @Date,@SystemFlag,@BillApiResponse,@Status,@Notes,@Response,@StatusResponse)";
                    cmd.Parameters.AddWithValue("@ID", BillIntegrationID);
                    cmd.Parameters.AddWithValue("@Number", Number);
                    cmd.Parameters.AddWithValue("@BillID", BillID);
                    cmd.Parameters.AddWithValue("@Date", date);
                    cmd.Parameters.AddWithValue("@SystemFlag", 3);
                    // The submission UUID is stored here; UpdateStatus reads it back to ask the
                    // API about this bill.
                    cmd.Parameters.AddWithValue("@BillApiResponse", BillApiResponse);
                    cmd.Parameters.AddWithValue("@Status", Status);
                    // The invoice type goes into Notes. UpdateStatus reads "1" there as a document
                    // and "2" as a receipt, so callers have to pass one of those values.
                    cmd.Parameters.AddWithValue("@Notes", InvoiceType);
                    cmd.Parameters.AddWithValue("@Response", reason);
                    cmd.Parameters.AddWithValue("@StatusResponse", StatusResponse);
                    _logger.LogInformation("INSERT INTO mnrBillIntegration     " + cmd.CommandText);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                _logger.LogError("INSERT INTO mnrBillIntegration error    " + e.Message);
            }
        }

        /// <summary>
        /// Rechecks every SystemFlag 3 row still at Status 1 against the remote API and rewrites
        /// each row with the new status. Rows are handled one at a time, each API call awaited
        /// before the next. It returns false if any exception ends the loop.
        /// </summary>
        public async static Task<bool> UpdateStatus()
        {
            try
            {
                string Query = "";

                // Only rows still at Status 1 (unknown) are picked up, in Number order. Once a row
                // is rewritten as Submitted, Valid or Invalid, later calls no longer poll it.
                Query = "SELECT * FROM mnrBillIntegration   WHERE Status = 1 AND SystemFlag = 3 ORDER BY Number ";
                _logger.LogInformation("update status : " + Query);
                DataTable dt = new DataTable();
                using (var cmd = new SqlCommand(Query, connection))
                {
                    using (SqlDataReader Data =cmd.ExecuteReader())
                    {
                        while (Data.Read())
                        {
                            // Stays 1 unless the API reports a status it knows, so the row is
                            // polled again on the next call.
                            int Status = 1;
                            GetDocumentResponse DocumentStatus = null;
                            GetReceiptResponse GetReceiptResponseStatus = null;
                            string uuid = Data["BillApiResponse"]?.ToString() ?? "";
                            // A NULL Number reads as an empty string, which int.Parse rejects, and
                            // that ends the whole pass.
                            int Number = int.Parse(Data["Number"]?.ToString() ?? "");
                            Guid BillID =  Guid.Parse(Data["BillID"]?.ToString() ?? Guid.Empty.ToString());
                            string Type = Data["Notes"].ToString();
                            string callResut = "";
                            string DocOrReceiptStatus = "";
                            // A Notes value other than "1" or "2" makes no API call, so the row is
                            // rewritten still at Status 1 with an empty response.
                            if (Type == "1")
                            {
                                callResut = await EgyptianIntServiceApi.GetDocument(uuid);

                                if (!string.IsNullOrEmpty(callResut))
                                {
                                    DocumentStatus = Newtonsoft.Json.JsonConvert.DeserializeObject<GetDocumentResponse>(callResut);
                                    if (DocumentStatus != null)
                                    {
                                        DocOrReceiptStatus = DocumentStatus.status;
                                    }
                                }
                            }
                            else if (Type == "2")
                            {
                                callResut = await EgyptianIntServiceApi.GetReceipts(uuid);

                                if (!string.IsNullOrEmpty(callResut))
                                {
                                    GetReceiptResponseStatus = Newtonsoft.Json.JsonConvert.DeserializeObject<GetReceiptResponse>(callResut);

                                    if (GetReceiptResponseStatus != null)
                                    {
                                        // Assumes the receipt response contains a receipt object;
                                        // a missing one throws and ends the pass.
                                        DocOrReceiptStatus = GetReceiptResponseStatus.receipt.status;
                                    }
                                }
                            }

                            // Any other or empty status string leaves Status at 1.
                            switch (DocOrReceiptStatus)
                            {
                                case "Valid":
                                    Status = 4;
                                    break;
                                case "Invalid":
                                    Status = 2;
                                    break;
                                case "Submitted":
                                    Status = 3;
                                    break;

                            }
                            _logger.LogInformation("call AddBillIntegration by update status : " + Query);
                            // The same UUID is passed back as BillApiResponse, so the rewritten
                            // row can be polled again. DocumentStatus is null for receipts, so
                            // only documents get validation messages in the stored reason.
                            AddBillIntegration(_logger, Type, BillID, Number, DocumentStatus, Status, uuid, UserInfoobj.SettingInfoList[1], callResut);

                        }
                    }

                }


                // True means every selected row was processed without an exception.
                return true;
            }

            catch (Exception e)
            {
                _logger.LogError("UpdateStatus " + e.Message);
                // False means the pass stopped early; rows before the failure have already been
                // rewritten.
                return false;
            }
        }


    }
}
