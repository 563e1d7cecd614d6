/*
 * Reads bills and company settings from SQL Server and records the outcome of each bill's
 * submission. All commands share the static connection, which must already be open, since none of
 * these methods opens or closes it. GetCompanyInfo and GetLogInfo read the key/value rows of
 * mnrFileinfo. GetCompanyInfo also stores the sync start date in a static field that
 * GetAllBillNotSync passes to a stored procedure. AddBillNotSync and AddBillIntegration replace a
 * bill's SystemFlag 4 row in mnrBillIntegration, and a successful submission also writes a
 * verification code, built from company and response fields, into mnrBill.
 */
using ClassLibrary;
using Microsoft.Extensions.Logging;
using SyrianIntClassLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SyrianIntService
{
    public class SyrianIntServiceQuery
    {
        /// <summary>
        /// One connection shared by every instance and call. Each reader here is disposed before
        /// its method returns, which frees the connection for the next command.
        /// </summary>
        public static SqlConnection connection;
        /// <summary>
        /// Program identifier set on every bill read and placed in the verification code.
        /// </summary>
        public static string exProgram = "AlElbevia";
        /// <summary>
        /// Start date passed to mnrPrcSyrianGetBills. GetCompanyInfo overwrites it from
        /// EINVOICE_DATESTARTSYNC, and the new value stays for later calls because the field is
        /// static.
        /// </summary>
        public static string DateStartSync = "1980-01-01";

        /// <summary>
        /// Returns one BillWithDataRespons per row of the stored procedure, filling only the Bill
        /// fields.
        /// </summary>
        public List<BillWithDataRespons> GetAllBillNotSync(ILogger _logger, JsonSettingInfo JsonSettingInfo)
        {

            CompanyInformation CompanyInformation = new CompanyInformation();

            // Runs first so DateStartSync holds the configured start date before it becomes the
            // procedure parameter.
            CompanyInformation = GetCompanyInfo(_logger, JsonSettingInfo);



            List<BillWithDataRespons> bills = new List<BillWithDataRespons>();

            try
            {


                SqlCommand command = new SqlCommand();
                command.Connection = connection;

              

                command.CommandType = CommandType.StoredProcedure;
                string StoredProcedureName = "mnrPrcSyrianGetBills";
           
                 

                command.CommandText = StoredProcedureName;
                // The string goes into a DateTime parameter and is converted when the command
                // runs. A value that isn't a valid date fails there and is logged, giving an empty
                // list.
                command.Parameters.Add("@DateStartSync", System.Data.SqlDbType.DateTime).Value = DateStartSync;

                using ( SqlDataReader dr = command.ExecuteReader())
                {



                    while (dr.Read())
                    {
                        BillWithDataRespons bill = new BillWithDataRespons();

                        bill.Bill.ID = (Guid)dr["BillID"];

                        _logger.LogInformation("BillID "+ bill.Bill.ID.ToString());
                        // Code starts as the BillID text and is replaced below only if QrCode
                        // parses as a GUID.
                        bill.Bill.Code = dr["BillID"].ToString();
                        bill.Bill.QrCode = dr["QrCode"].ToString();

                        bill.Bill.BillNumber = dr["BillNumber"].ToString();
                        _logger.LogInformation("BillNumber " + (bill.Bill.BillNumber));

                        // The cast needs the column to come back as a double. Any other numeric
                        // type throws, which ends the loop and returns the bills read so far.
                        bill.Bill.BillValue = (double)dr["TotalItem"];

                        bill.Bill.Date = (DateTime)dr["TimeIn"];
                        bill.Bill.Currency = dr["ISOCode"].ToString();

                        // Rounds to ten decimal places, so a 5 in the eleventh place rounds the
                        // tenth place away from zero.
                        bill.Bill.BillValue = Math.Round(bill.Bill.BillValue, 10, MidpointRounding.AwayFromZero);

                        bill.Bill.ExProgram = exProgram;



                        // Example: a QrCode that is empty or "abc" keeps Code as the BillID text,
                        // while a GUID-formatted QrCode becomes the Code.
                        if (!string.IsNullOrEmpty(bill.Bill.QrCode))
                        {
                            if (Guid.TryParse(bill.Bill.QrCode, out Guid TestQrCode))
                            {
                                bill.Bill.Code = bill.Bill.QrCode;
                            }
                        }


                        bills.Add(bill);

                    }
                }






            }
            catch (Exception ex)
            {
                // Any failure, including one partway through the rows, is only logged, and the
                // caller receives whatever was added before it.
                _logger.LogError("mnrPrcSyrianGetBills error " + ex.Message);

            }
            return bills;
        }


        /// <summary>
        /// Records a bill as not sent, with Status 0 and the current time, replacing any earlier
        /// SystemFlag 4 row for it. Returns false on any database error.
        /// </summary>
        public bool AddBillNotSync(ILogger _logger, BillWithDataRespons bill, JsonSettingInfo JsonSettingInfo)
        {
            var Number = 0;


            try
            {


                // Number comes from Utility.GetNumber before the delete and is stored with the new
                // row.
                Number = Utility.GetNumber(_logger, "mnrBillIntegration", connection);

                // Deleting first leaves one SystemFlag 4 row per bill after the insert, instead of
                // one row per attempt.
                using (SqlCommand command = new SqlCommand("DELETE FROM mnrBillIntegration where billID = @BillID and SystemFlag = 4", connection))
                {
                    command.Parameters.AddWithValue("@BillID", bill.Bill.ID);

                    command.ExecuteNonQuery();
                    // The same command object is reused for the insert, so the delete's @BillID is
                    // cleared before the parameters are added again.
                    command.Parameters.Clear();


                    Guid ID = Guid.NewGuid();
                    command.CommandText = "INSERT INTO mnrBillIntegration(ID,Number,BillID,Date,Status,SystemFlag,BillApiResponse,StatusResponse) VALUES(@ID, @Number, @BillID, @Date,@Status,@SystemFlag , @BillApiResponse,@StatusResponse)";

                    command.Parameters.AddWithValue("@ID", ID);
                    command.Parameters.AddWithValue("@Number", Number);
                    command.Parameters.AddWithValue("@BillID", bill.Bill.ID);
                    command.Parameters.AddWithValue("@Date", DateTime.Now);
                    command.Parameters.AddWithValue("@SystemFlag", 4);
                    // When DataBill carries data, its randomNumber is stored; otherwise the column
                    // gets NULL.
                    command.Parameters.AddWithValue("@BillApiResponse", (object)bill.DataBill.data?.randomNumber ?? DBNull.Value);
                    command.Parameters.AddWithValue("@Status", 0);
                    string respons = "غير مرسلة";
                    command.Parameters.AddWithValue("@StatusResponse",  respons);

                    command.ExecuteNonQuery();

                 
                }
                       return true; 
                    }
            catch (Exception ex)
            {
                _logger.LogError("AddBillNotSync error : billid" + bill.Bill.ID.ToString() + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Writes the service outcome for a bill. A succeeded response gives Status 1 plus the
        /// EFaturaNumber update on mnrBill, and any other response gives Status 0. Unlike
        /// AddBillNotSync, the row date and randomNumber come from DataBill.data, so that data must
        /// be present; if it is not, the error is logged and false is returned.
        /// </summary>
        public bool AddBillIntegration(ILogger _logger, BillWithDataRespons bill, JsonSettingInfo JsonSettingInfo, CompanyInformation companyInformation  )
        {
            var Number = 0;


            try
            {


                Number = Utility.GetNumber(_logger, "mnrBillIntegration", connection);

                using (SqlCommand command = new SqlCommand("DELETE FROM mnrBillIntegration where billID = @BillID  and SystemFlag = 4", connection))
                {
                    command.Parameters.AddWithValue("@BillID", bill.Bill.ID);

                    command.ExecuteNonQuery();
                    command.Parameters.Clear();


                    Guid ID = Guid.NewGuid();
                    command.CommandText = "INSERT INTO mnrBillIntegration(ID,Number,BillID,Date,Status,SystemFlag,BillApiResponse,StatusResponse) VALUES(@ID, @Number, @BillID, @Date,@Status,@SystemFlag , @BillApiResponse,@StatusResponse)";

                    command.Parameters.AddWithValue("@ID", ID);
                    command.Parameters.AddWithValue("@Number", Number);
                    command.Parameters.AddWithValue("@BillID", bill.Bill.ID);
                    command.Parameters.AddWithValue("@Date", (DateTime)bill.DataBill.data.billDate);
                    command.Parameters.AddWithValue("@SystemFlag", 4);
                    command.Parameters.AddWithValue("@BillApiResponse", bill.DataBill.data.randomNumber);
                    if (bill.DataBill.succeed == true)
                    {
                        command.Parameters.AddWithValue("@Status", 1);
                        command.Parameters.AddWithValue("@StatusResponse", "مرسلة");

                    // Runs before the insert executes. Its own failures are logged inside it and
                    // do not stop the insert.
                    UpdateEFaturaNumber(_logger, bill, JsonSettingInfo, companyInformation);


                    }
                    else
                    {
                        command.Parameters.AddWithValue("@Status", 0);
                        command.Parameters.AddWithValue("@StatusResponse", "غير مرسلة");
                    }
                

                    command.ExecuteNonQuery();

                 
                }
                       return true; 
                    }
            catch (Exception ex)
            {
                _logger.LogError("AddBillIntegration sql error bill "+ bill.Bill.ID.ToString() + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Stores the code from CreateTaxVerificationCode in mnrBill.EFaturaNumber for the bill's
        /// ID. If building the code fails, the empty string it returns is written instead.
        /// </summary>
        public void UpdateEFaturaNumber(ILogger _logger, BillWithDataRespons bill, JsonSettingInfo JsonSettingInfo, CompanyInformation companyInformation)
        {

            var sql = "";
            try
            {
                var TaxVerificationCode = CreateTaxVerificationCode(_logger, bill, companyInformation);
                sql = "UPDATE mnrBill SET EFaturaNumber = @EFaturaNumber  where ID = @ID";
             

                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@EFaturaNumber", TaxVerificationCode);
                    command.Parameters.AddWithValue("@ID", bill.Bill.ID);

                    command.ExecuteNonQuery();
                }



            }
            catch (Exception ex)
            {
                _logger.LogError("UpdateEFaturaNumber sql error bill " + sql + ex.Message);

            }
        }


        /// <summary>
        /// Joins company, bill and response fields with '#' and '_' separators. Example: TaxNum
        /// 123, CompanyName ABC, BillNumber 55, BillValue 10.5, Currency SYP and response code X9
        /// give #123_ABC_001#55_&lt;billDate&gt;_10.5_SYP_&lt;exProgram&gt;#X9#. BillValue is
        /// turned into text with the current culture's number format. A missing DataBill.data
        /// throws, and the catch returns an empty string.
        /// </summary>
        public string CreateTaxVerificationCode(ILogger _logger, BillWithDataRespons bill, CompanyInformation companyInformation)
        {


            var TaxVerificationCode = "";

            try
            {
                TaxVerificationCode = "#" + companyInformation.TaxNum + "_" + companyInformation.CompanyName + "_001#" + bill.Bill.BillNumber + "_" + bill.DataBill.data.billDate + "_" + bill.Bill.BillValue + "_" + bill.Bill.Currency + "_" + exProgram + "#" + bill.DataBill.data.code + "#";

            }

            catch (Exception ex)
            {

                _logger.LogError("CreateTaxVerificationCode  " + TaxVerificationCode + ex.Message);
                return "";


            }
            return TaxVerificationCode;
        }


        /// <summary>
        /// Reads every row of mnrFileinfo and maps each recognized Type key to a field. Unknown
        /// keys are ignored, a repeated key keeps the last row read, and missing keys leave fields
        /// at their defaults. On a database error, the object filled so far is returned.
        /// </summary>
        public CompanyInformation GetCompanyInfo(ILogger _logger, JsonSettingInfo JsonSettingInfo)
        {


            CompanyInformation companyInformation = new CompanyInformation();

            try
            {


                var query = "SELECT * FROM mnrFileinfo ";

                string Value = "";
                SqlCommand command = new SqlCommand(query, connection);

                using ( SqlDataReader dr = command.ExecuteReader())
                {

                    var type = "";

                    while (dr.Read())
                    {

                        type =  dr["Type"].ToString();

                     
                        Value =  dr["Value"].ToString();

                        switch (type)
                        {
                            case "COMPANY_CITY":
                                companyInformation.City = Value;


                                break;
                            case "COMPANY_STREET":
                                companyInformation.Street = Value;

                                break;
                            case "COMPANY_BUILDING":
                                companyInformation.Building = Value;

                                break;
                            case "COMPANY_EMAILADDRESS":
                                companyInformation.EmailAddress = Value;

                                break;
                            case "COMPANY_ACTIVITY":
                                companyInformation.CompanyActivity = Value;

                                break;
                            case "COMPANY_TAXNUM":
                                companyInformation.TaxNum = Value;

                                break;
                            case "COMPANY_NAME":
                                companyInformation.CompanyName = Value;

                                break;
                            case "EINVOICE_ACCOUNT":
                                companyInformation.Account = Value;

                                break;
                            case "EINVOICE_PASSWORD":
                                companyInformation.Password = Value;


                                break;
                            case "EINVOICE_URL":
                                companyInformation.Url = Value;


                                break;

                            case "EINVOICE_DATESTARTSYNC":
                                // Besides filling the result, this writes the static start date
                                // that every later GetAllBillNotSync call uses.
                                DateStartSync = Value;


                                break;

                        }



                    }
                    return companyInformation;



                }
            }
            catch (Exception ex)
            {
                _logger.LogError("mnrFileinfo error" + ex.Message);
            }


            return companyInformation;
        }



        /// <summary>
        /// Does the same scan of mnrFileinfo as GetCompanyInfo but keeps only the three login keys.
        /// On error, the partly filled LoginInfo is returned.
        /// </summary>
        public LoginInfo GetLogInfo(ILogger _logger, JsonSettingInfo JsonSettingInfo)
        {
            LoginInfo loginInfo = new LoginInfo();
            try
            {


                var query = "SELECT * FROM mnrFileinfo ";


                string Value = "";
                SqlCommand command = new SqlCommand(query, connection);

                using ( SqlDataReader dr = command.ExecuteReader())
                {

                    var type = "";

                    while (dr.Read())
                    {

                        type =  dr["Type"].ToString();


                        Value =  dr["Value"].ToString();
                        switch (type)
                        {
                            case "COMPANY_TAXNUM":
                                loginInfo.taxNumber = Value;

                                break;
                            case "EINVOICE_ACCOUNT":
                                loginInfo.userName = Value;

                                break;
                            case "EINVOICE_PASSWORD":
                                loginInfo.passWord = Value;

                                break;
                        }




                    }
                    return loginInfo;

                }
            }
            catch (Exception ex)
            {
                _logger.LogError("sql SELECT * FROM mnrFileinfo error " + ex.Message);
                return loginInfo;
            }

        }
    }
}
