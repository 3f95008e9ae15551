/*
 * Exposes an ASMX SOAP service, backed by MySQL stored procedures, through which partners fetch
 * transactions, check their status and post status updates. Every web method reads rows into a
 * DataTable through a MySqlDataAdapter. Per row, it then either builds a response object or runs
 * further procedures that record the partner pull, write a history entry and update the
 * transaction. All database work goes through the single per-instance connection con, which each
 * step opens and closes in turn so commands never overlap. The private properties are scratch
 * state within one request: retval fills PartnerCode and IsProcessed, and getDetails fills
 * memberid, branch, php_amount and productcode for getPartnerTransactionUpdate.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Script.Services;
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.UI.WebControls.WebParts;

namespace RemitWCFService
{
    /// <summary>
    /// ScriptService lets script callers invoke the methods as well as SOAP clients, and each
    /// ScriptMethod attribute sets those replies to XML rather than JSON.
    /// </summary>
    [WebService(Namespace = "https://www.remitservice.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService()]
    public class RemitWebService : System.Web.Services.WebService
    {
        /// <summary>
        /// One connection per service instance, shared by every method. Opening an already-open
        /// MySqlConnection throws, so each step must close it before the next one opens it. A
        /// missing "cnstr" entry in configuration throws when the instance is created.
        /// </summary>
        public MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["cnstr"].ConnectionString);
        public string ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

        #region -- Declare Public Variables --
        /// <summary>
        /// Holds the id found in tbl_partners_pull_api for the current row, or an empty string when
        /// none exists; that emptiness is what gates the pull-record insert.
        /// </summary>
        string IsProcessed { get; set; }

        /// <summary>
        /// Partner cCode looked up from userId; it is empty when the user has no partner row and is
        /// then appended as an empty suffix to history names.
        /// </summary>
        string PartnerCode { get; set; }

        /// <summary>
        /// Current row's amount as N2-formatted text, parsed back into MyClass.amount.
        /// </summary>
        string amount { get; set; }

        /// <summary>
        /// memberid, branch, php_amount and productcode are set only by getDetails and read right
        /// after it by getPartnerTransactionUpdate.
        /// </summary>
        string memberid { get; set; }

        string branch { get; set; }

        decimal php_amount { get; set; }

        string productcode { get; set; }
        #endregion

        /// <summary>
        /// Returns the rows matched by sp_API_AnywhereTrnx. For each row whose status is neither
        /// 804 nor 805, it records the pull, writes a history entry with status 203 and runs
        /// sp_API_TrnxUpdate, then returns full details; 804 and 805 rows come back with status
        /// fields only. No rows gives an empty list.
        /// </summary>
        [WebMethod]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = ResponseFormat.Xml)]
        public List<MyClass> getTorneViaTransaction(string trnxnumber, string userId, string password)
        {
            List<MyClass> Transaction = new List<MyClass>();
            try
            {
                 // Looked up first so PartnerCode is ready for the writes in the loop; a null
                 // userId throws here, before any procedure runs.
                 PartnerCode = retval("select cCode from `tbl_partners` where `tbl_partners`.`userId`=@userId", new MySqlParameter("@userId", userId.ToString()));

               

                DataTable dt = new DataTable();

                using (MySqlCommand cmd = new MySqlCommand("sp_API_AnywhereTrnx", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Connection.Open();

                    cmd.Parameters.AddWithValue("@trnxnumber", trnxnumber.ToString());

                    cmd.Parameters.AddWithValue("@userId", userId.ToString());

                    cmd.Parameters.AddWithValue("@password", password.ToString());

                    // Fill finds the connection closed, opens it for the procedure call and closes
                    // it again, leaving it free for the per-row commands below.
                    cmd.Connection.Close();
                
                    using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                    {
                        da.Fill(dt);

                        if (dt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                // Rows with status 804 or 805 skip every write and take the else
                                // branch. A null or non-numeric status makes int.Parse throw,
                                // which aborts the call while earlier rows' writes stay done.
                                if(int.Parse(dr["status"].ToString()) != 804 && int.Parse(dr["status"].ToString()) != 805)
                                {
                                    // Rounds to two places: 1234.567 becomes "1,234.57", which
                                    // decimal.Parse under the same culture later turns into
                                    // 1234.57.
                                    amount = string.Format("{0:N2}", decimal.Parse(dr["amount"].ToString()));

                                    // retval gives an empty string both when no row exists and
                                    // when id is NULL, so either case counts as not yet recorded.
                                    IsProcessed = retval("select id from tbl_partners_pull_api where trnxnumber=@trnxnumber", new MySqlParameter("@trnxnumber", dr["trnxnumber"].ToString().Trim()));

                                    if (string.IsNullOrEmpty(IsProcessed.ToString()))
                                    {
                                        // Skipped whenever tbl_partners_pull_api already holds the
                                        // number, so repeated fetches add no second pull record;
                                        // the history and update steps below still run every time.
                                        using (MySqlCommand transaction = new MySqlCommand("sp_API_PULL_Trnx", con))
                                        {
                                            transaction.CommandType = CommandType.StoredProcedure;

                                            // Opening works here because Fill and retval both
                                            // leave the shared connection closed.
                                            transaction.Connection.Open();


                                            transaction.Parameters.AddWithValue("@partnerCode", PartnerCode.ToString());

                                            transaction.Parameters.AddWithValue("@trnxnumber", dr["trnxnumber"].ToString());

                                            // Passes the unrounded amount, whereas the response
                                            // carries the two-decimal value.
                                            transaction.Parameters.AddWithValue("@pesoamount", decimal.Parse(dr["amount"].ToString()));

                                            transaction.Parameters.AddWithValue("@ipaddress", ip.ToString());

                                            transaction.Parameters.AddWithValue("@userId", userId.ToString());

                                            transaction.ExecuteNonQuery();

                                            transaction.Connection.Close();

                                        }
                                    }


                                    // Written on every fetch of a qualifying row, so fetching the
                                    // same number twice produces two history entries.
                                    using (MySqlCommand trnxhistory = new MySqlCommand("sp_CreateTrnxHistory", con))
                                    {
                                        trnxhistory.CommandType = CommandType.StoredProcedure;

                                        trnxhistory.Connection.Open();

                                        trnxhistory.Parameters.AddWithValue("@memberid", dr["memberid"].ToString());

                                        trnxhistory.Parameters.AddWithValue("@branch", dr["branch"].ToString());

                                        trnxhistory.Parameters.AddWithValue("@productcode", dr["productcode"].ToString());

                                        trnxhistory.Parameters.AddWithValue("@trnxnumber", dr["trnxnumber"].ToString().Trim());

                                        // Fixed status 203. With cCode "ABC" and userId "u1", the
                                        // entry gets status_name "PROCESSSED-ABC" and postedbyname
                                        // "u1-ABC".
                                        trnxhistory.Parameters.AddWithValue("@status", 203);

                                        trnxhistory.Parameters.AddWithValue("@status_name", "PROCESSSED-" +PartnerCode.ToString());

                                        trnxhistory.Parameters.AddWithValue("@php_value", decimal.Parse(dr["amount"].ToString()));

                                        trnxhistory.Parameters.AddWithValue("@postedby", userId.ToString());

                                        trnxhistory.Parameters.AddWithValue("@postedbyname", userId.ToString()+"-"+PartnerCode.ToString());

                                        trnxhistory.ExecuteNonQuery();

                                        trnxhistory.Connection.Close();
                                    }

                                    // Runs after the history insert, for the same trimmed number,
                                    // posted by the calling userId.
                                    using (MySqlCommand trnxupdate = new MySqlCommand("sp_API_TrnxUpdate", con))
                                    {
                                        trnxupdate.CommandType = CommandType.StoredProcedure;

                                        trnxupdate.Connection.Open();

                                        trnxupdate.Parameters.AddWithValue("@trnxnumber", dr["trnxnumber"].ToString().Trim());

                                        trnxupdate.Parameters.AddWithValue("@postedby", userId.ToString());

                                        trnxupdate.ExecuteNonQuery();

                                        trnxupdate.Connection.Close();
                                    }

                                   
                                    // Built only after all three writes succeed, so a failing
                                    // write leaves this row out and ends the call with the
                                    // exception.
                                    MyClass sm = new MyClass();

                                    // Most text fields are trimmed, but trnxnumber, pickuprefno,
                                    // trnxdate, membercity and trnxmessage are passed as stored.
                                    sm.trnxnumber = dr["trnxnumber"].ToString();
                                    sm.pickuprefno = dr["pickuprefno"].ToString();
                                    sm.trnxdate = dr["trnxdate"].ToString();
                                    sm.memberfirstname = dr["memberfirstname"].ToString().Trim();
                                    sm.membermiddlename = dr["membermiddlename"].ToString().Trim();
                                    sm.memberlastname = dr["memberlastname"].ToString().Trim();
                                    sm.memberaddress = dr["memberaddress"].ToString().Trim();
                                    sm.membercity = dr["membercity"].ToString();
                                    sm.memberprovince = dr["memberprovince"].ToString().Trim();
                                    sm.memberphone = dr["memberphone"].ToString().Trim();
                                    sm.memberpostalcode = dr["memberpostalcode"].ToString().Trim();
                                    sm.receiverfirstname = dr["receiverfirstname"].ToString().Trim();
                                    sm.receiverlastname = dr["receiverlastname"].ToString().Trim();
                                    sm.receivermiddlename = dr["receivermiddlename"].ToString().Trim();
                                    sm.receiverphone = dr["receiverphone"].ToString().Trim();
                                    // Uses the rounded text from above rather than the raw column.
                                    sm.amount =decimal.Parse(amount);
                                    sm.currencies = dr["currencies"].ToString().Trim();
                                    sm.vc_address = dr["vc_address"].ToString().Trim();
                                    sm.prov_name = dr["prov_name"].ToString().Trim();
                                    sm.town_name = dr["town_name"].ToString().Trim();
                                    sm.brgy_name = dr["brgy_name"].ToString().Trim();
                                    sm.trnxmessage = dr["trnxmessage"].ToString();
                                    sm.nationality = dr["nationality"].ToString().Trim();
                                    // Fixed value for every detailed row, not read from the
                                    // result.
                                    sm.countryoforigin = "CANADA";

                                    Transaction.Add(sm);
                                }
                                else
                                {
                                    // Status-only reply: the other fields stay null and amount
                                    // stays 0. posteddate is the server's current local time in
                                    // the current culture's format, not a stored date.
                                    MyClass rm = new MyClass();
                                    rm.status = int.Parse(dr["status"].ToString());
                                    rm.status_name = dr["status_name"].ToString();
                                    rm.posteddate = DateTime.Now.ToString();

                                    Transaction.Add(rm);
                                }
                            }
                        }
                    }

                    con.Close();
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack, so ASMX turns any failure into a SOAP fault
                // and the caller gets no partial list.
                throw;
            }
            return Transaction;
        }

        /// <summary>
        /// Same flow as getTorneViaTransaction, but it reads from sp_API_AnywhereTrnxV2 and returns
        /// status-only rows for four codes: 203, 804, 805 and 996. Because 203 is among them, a row
        /// the procedure reports as 203 gets no pull, history or update writes.
        /// </summary>
        [WebMethod]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = ResponseFormat.Xml)]
        public List<MyClass> pullTorneViaTransaction(string trnxnumber, string userId, string password)
        {
            List<MyClass> Transaction = new List<MyClass>();
            try
            {
                // Same partner lookup; PartnerCode is empty when userId has no tbl_partners row.
                PartnerCode = retval("select cCode from `tbl_partners` where `tbl_partners`.`userId`=@userId", new MySqlParameter("@userId", userId.ToString()));



                DataTable dt = new DataTable();

                using (MySqlCommand cmd = new MySqlCommand("sp_API_AnywhereTrnxV2", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Connection.Open();

                    cmd.Parameters.AddWithValue("@trnxnumber", trnxnumber.ToString());

                    cmd.Parameters.AddWithValue("@userId", userId.ToString());

                    cmd.Parameters.AddWithValue("@password", password.ToString());

                    // Fill reopens and closes the connection itself around the procedure call.
                    cmd.Connection.Close();

                    using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                    {
                        da.Fill(dt);

                        if (dt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                // Only codes outside 203, 804, 805 and 996 get the writes and full
                                // details; for example, status 100 is processed while 996 is
                                // returned status-only.
                                if (int.Parse(dr["status"].ToString()) != 203 && int.Parse(dr["status"].ToString()) != 804 && int.Parse(dr["status"].ToString()) != 805 && int.Parse(dr["status"].ToString()) != 996)
                                {
                                    amount = string.Format("{0:N2}", decimal.Parse(dr["amount"].ToString()));

                                    // An empty result or a NULL id lets the pull insert below run.
                                    IsProcessed = retval("select id from tbl_partners_pull_api where trnxnumber=@trnxnumber", new MySqlParameter("@trnxnumber", dr["trnxnumber"].ToString().Trim()));

                                    if (string.IsNullOrEmpty(IsProcessed.ToString()))
                                    {
                                        // Skipped when the number is already in
                                        // tbl_partners_pull_api; history and update still run.
                                        using (MySqlCommand transaction = new MySqlCommand("sp_API_PULL_Trnx", con))
                                        {
                                            transaction.CommandType = CommandType.StoredProcedure;

                                            transaction.Connection.Open();


                                            transaction.Parameters.AddWithValue("@partnerCode", PartnerCode.ToString());

                                            transaction.Parameters.AddWithValue("@trnxnumber", dr["trnxnumber"].ToString());

                                            transaction.Parameters.AddWithValue("@pesoamount", decimal.Parse(dr["amount"].ToString()));

                                            transaction.Parameters.AddWithValue("@ipaddress", ip.ToString());

                                            transaction.Parameters.AddWithValue("@userId", userId.ToString());

                                            transaction.ExecuteNonQuery();

                                            transaction.Connection.Close();

                                        }
                                    }


                                    // Adds a history entry with status 203 on every qualifying
                                    // fetch.
                                    using (MySqlCommand trnxhistory = new MySqlCommand("sp_CreateTrnxHistory", con))
                                    {
                                        trnxhistory.CommandType = CommandType.StoredProcedure;

                                        trnxhistory.Connection.Open();

                                        trnxhistory.Parameters.AddWithValue("@memberid", dr["memberid"].ToString());

                                        trnxhistory.Parameters.AddWithValue("@branch", dr["branch"].ToString());

                                        trnxhistory.Parameters.AddWithValue("@productcode", dr["productcode"].ToString());

                                        trnxhistory.Parameters.AddWithValue("@trnxnumber", dr["trnxnumber"].ToString().Trim());

                                        trnxhistory.Parameters.AddWithValue("@status", 203);

                                        trnxhistory.Parameters.AddWithValue("@status_name", "PROCESSSED-" + PartnerCode.ToString());

                                        trnxhistory.Parameters.AddWithValue("@php_value", decimal.Parse(dr["amount"].ToString()));

                                        trnxhistory.Parameters.AddWithValue("@postedby", userId.ToString());

                                        trnxhistory.Parameters.AddWithValue("@postedbyname", userId.ToString() + "-" + PartnerCode.ToString());

                                        trnxhistory.ExecuteNonQuery();

                                        trnxhistory.Connection.Close();
                                    }

                                    // Runs sp_API_TrnxUpdate for the trimmed number once history
                                    // is written.
                                    using (MySqlCommand trnxupdate = new MySqlCommand("sp_API_TrnxUpdate", con))
                                    {
                                        trnxupdate.CommandType = CommandType.StoredProcedure;

                                        trnxupdate.Connection.Open();

                                        trnxupdate.Parameters.AddWithValue("@trnxnumber", dr["trnxnumber"].ToString().Trim());

                                        trnxupdate.Parameters.AddWithValue("@postedby", userId.ToString());

                                        trnxupdate.ExecuteNonQuery();

                                        trnxupdate.Connection.Close();
                                    }

                                    // Response fields match getTorneViaTransaction, including the
                                    // rounded amount and the fixed country.
                                    MyClass sm = new MyClass();

                                    sm.trnxnumber = dr["trnxnumber"].ToString();
                                    sm.pickuprefno = dr["pickuprefno"].ToString();
                                    sm.trnxdate = dr["trnxdate"].ToString();
                                    sm.memberfirstname = dr["memberfirstname"].ToString().Trim();
                                    sm.membermiddlename = dr["membermiddlename"].ToString().Trim();
                                    sm.memberlastname = dr["memberlastname"].ToString().Trim();
                                    sm.memberaddress = dr["memberaddress"].ToString().Trim();
                                    sm.membercity = dr["membercity"].ToString();
                                    sm.memberprovince = dr["memberprovince"].ToString().Trim();
                                    sm.memberphone = dr["memberphone"].ToString().Trim();
                                    sm.memberpostalcode = dr["memberpostalcode"].ToString().Trim();
                                    sm.receiverfirstname = dr["receiverfirstname"].ToString().Trim();
                                    sm.receiverlastname = dr["receiverlastname"].ToString().Trim();
                                    sm.receivermiddlename = dr["receivermiddlename"].ToString().Trim();
                                    sm.receiverphone = dr["receiverphone"].ToString().Trim();
                                    sm.amount = decimal.Parse(amount);
                                    sm.currencies = dr["currencies"].ToString().Trim();
                                    sm.vc_address = dr["vc_address"].ToString().Trim();
                                    sm.prov_name = dr["prov_name"].ToString().Trim();
                                    sm.town_name = dr["town_name"].ToString().Trim();
                                    sm.brgy_name = dr["brgy_name"].ToString().Trim();
                                    sm.trnxmessage = dr["trnxmessage"].ToString();
                                    sm.nationality = dr["nationality"].ToString().Trim();
                                    sm.countryoforigin = "CANADA";

                                    Transaction.Add(sm);
                                }
                                else
                                {
                                    // Status-only reply with the server's current time as
                                    // posteddate.
                                    MyClass rm = new MyClass();
                                    rm.status = int.Parse(dr["status"].ToString());
                                    rm.status_name = dr["status_name"].ToString();
                                    rm.posteddate = DateTime.Now.ToString();

                                    Transaction.Add(rm);
                                }
                            }
                        }
                    }

                    con.Close();
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so the caller sees a SOAP fault.
                throw;
            }
            return Transaction;
        }

        /// <summary>
        /// Returns one status_response per row from sp_API_CheckTrnxStatus, or an empty list when
        /// the procedure returns none. It writes nothing and needs no partner lookup.
        /// </summary>
        [WebMethod]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = ResponseFormat.Xml)]
        public List<status_response> checkTransactionStatus(string trnxnumber, string userId, string password)
        {
            List<status_response> Status = new List<status_response>();

            try
            {
                DataTable dt = new DataTable();

                using (MySqlCommand cmd = new MySqlCommand("sp_API_CheckTrnxStatus", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Connection.Open();

                    cmd.Parameters.AddWithValue("@trnxNo", trnxnumber.ToString());

                    cmd.Parameters.AddWithValue("@userId", userId.ToString());

                    cmd.Parameters.AddWithValue("@password", password.ToString());

                    // Left closed so Fill can open and close the connection for the call; this
                    // method has no later con.Close.
                    cmd.Connection.Close();

                    using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                    {
                        da.Fill(dt);

                        if (dt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                status_response sm = new status_response();

                                // Echoes the caller's number rather than a column, so the response
                                // keeps the caller's spacing.
                                sm.trnxnmber = trnxnumber.ToString();
                                sm.status = int.Parse(dr["status"].ToString());
                                sm.status_name = dr["status_name"].ToString();
                                sm.reason = dr["reason"].ToString();
                                // Unlike the fetch methods, posteddate here is the stored
                                // dateposted column.
                                sm.posteddate = dr["dateposted"].ToString();

                                Status.Add(sm);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return Status;
        }

        /// <summary>
        /// Applies a caller's status change through sp_API_UpdateStatus and returns one
        /// status_response per returned row. When that row's status is neither 804 nor 805, it also
        /// loads the transaction's member details and writes a history entry through
        /// sp_API_CreateTrnxHistory.
        /// </summary>
        [WebMethod]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = ResponseFormat.Xml)]
        public List<status_response> getPartnerTransactionUpdate(string trnxnumber, string receivedbyfname, string receivedbylname, string reason, int status,string userId, string password)
        {
            List<status_response> responseMsg = new List<status_response>();
            try
            {
                // PartnerCode is needed only for the history postedbyname; for example, userId
                // "u1" with cCode "ABC" gives "u1-ABC".
                PartnerCode = retval("select cCode from `tbl_partners` where userId=@userId", new MySqlParameter("@userId", userId.ToString()));

             
                DataTable dt = new DataTable();

                using (MySqlCommand cmd = new MySqlCommand("sp_API_UpdateStatus", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Connection.Open();

                    cmd.Parameters.AddWithValue("@trnxnumber", trnxnumber.ToString());

                    cmd.Parameters.AddWithValue("@receivedbyfname", receivedbyfname.ToString());

                    cmd.Parameters.AddWithValue("@receivedbylname", receivedbylname.ToString());

                    // Status is sent as text rather than as an int. reason is not sent to this
                    // procedure; it only reaches the response and the history entry.
                    cmd.Parameters.AddWithValue("@status", status.ToString());

                    cmd.Parameters.AddWithValue("@userId", userId.ToString());

                    cmd.Parameters.AddWithValue("@password", password.ToString());

                    cmd.Connection.Close();

                    using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                    {
                        da.Fill(dt);

                        if (dt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                status_response sm = new status_response();

                                sm.trnxnmber = trnxnumber.ToString();
                                sm.status = int.Parse(dr["status"].ToString());
                                sm.status_name = dr["status_name"].ToString();
                                // Echoes the caller's reason and the current server time rather
                                // than stored values.
                                sm.reason = reason.ToString();
                                sm.posteddate = DateTime.Now.ToString();

                                // Added before the history write; if that write throws, the
                                // exception replaces the whole list.
                                responseMsg.Add(sm);


                                // The check uses the status returned by the procedure, while the
                                // history entry below stores the caller's requested status.
                                if (int.Parse(dr["status"].ToString()) != 804 && int.Parse(dr["status"].ToString()) != 805)
                                {
                                    // Called for its side effect of filling memberid, branch,
                                    // php_amount and productcode from the last matching row. If
                                    // sp_LocateTrnxNo returns nothing, memberid and the others
                                    // stay null and the ToString calls below throw.
                                    getDetails(trnxnumber.ToString());

                                    using (MySqlCommand transaction = new MySqlCommand("sp_API_CreateTrnxHistory", con))
                                    {
                                        transaction.CommandType = CommandType.StoredProcedure;

                                        transaction.Connection.Open();

                                        transaction.Parameters.AddWithValue("@memberid", memberid.ToString());

                                        transaction.Parameters.AddWithValue("@branch", branch.ToString());

                                        transaction.Parameters.AddWithValue("@productcode", productcode.ToString());

                                        transaction.Parameters.AddWithValue("@trnxnumber", trnxnumber.ToString().Trim());

                                        transaction.Parameters.AddWithValue("@receivedbyfname", receivedbyfname.ToString().Trim());

                                        transaction.Parameters.AddWithValue("@receivedbylname", receivedbylname.ToString().Trim());

                                        transaction.Parameters.AddWithValue("@reason", reason.ToString());

                                        transaction.Parameters.AddWithValue("@status", status.ToString());

                                        transaction.Parameters.AddWithValue("@status_name", dr["status_name"].ToString());

                                        // Sent as text of the unrounded amount that getDetails
                                        // parsed, using the current culture's decimal separator.
                                        transaction.Parameters.AddWithValue("@php_value", php_amount.ToString());

                                        transaction.Parameters.AddWithValue("@postedby", userId.ToString());

                                        transaction.Parameters.AddWithValue("@postedbyname", userId.ToString() + "-" + PartnerCode.ToString());

                                        transaction.ExecuteNonQuery();

                                        transaction.Connection.Close();
                                    }

                                }
                            }

                        }

                    }

                    // Together with the close below, this leaves the shared connection closed for
                    // the next call.
                    cmd.Connection.Close();

                }

                con.Close();

            }
            catch (Exception)
            {
                throw;
            }

            return responseMsg;
        }

        #region -- Custom Methods --

        /// <summary>
        /// Overload for queries without parameters; it passes an empty array to the parameterised
        /// version.
        /// </summary>
        public string retval(string query)
        {
            return retval(query, new MySqlParameter[0]);
        }

        /// <summary>
        /// Runs a text query on the shared connection and returns the first column of the first row
        /// as text. It returns an empty string when no row comes back, and a DBNull value also
        /// yields an empty string. Values go in as MySqlParameter objects matched by name in the
        /// query.
        /// </summary>
        private string retval(string query, params MySqlParameter[] parameters)
        {
            string val = string.Empty;
            DataTable dt = new DataTable();

            using (MySqlCommand cmd = new MySqlCommand(query.ToString(), con))
            {
                cmd.Parameters.AddRange(parameters);

                using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
                {
                    // Fill opens the closed connection for the query and closes it again.
                    adapter.Fill(dt);

                    if (dt.Rows.Count > 0)
                    {
                        val = dt.Rows[0][0].ToString();
                    }
                }
            }

            // Fill leaves an already-open connection open, so this close guarantees the connection
            // is closed whatever its state on entry.
            con.Close();

            return val.ToString();
        }

        /// <summary>
        /// Loads sp_LocateTrnxNo rows for a number into memberid, branch, php_amount and
        /// productcode, and also returns the table. With several rows the last one wins, and a
        /// non-numeric amount makes decimal.Parse throw.
        /// </summary>
        public DataTable getDetails(string trnxnumber)
        {   

            DataTable dt = new DataTable();

            using (MySqlCommand cmd = new MySqlCommand("sp_LocateTrnxNo", con))
            {
                cmd.CommandType = CommandType.StoredProcedure;

                // Opened before Fill, so Fill leaves it open; the closes below are needed before
                // the next command can open it.
                cmd.Connection.Open();

                cmd.Parameters.AddWithValue("@trnxNo", trnxnumber.ToString());

                using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                {
                    da.Fill(dt);

                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Overwritten on each row, so only the last row's values remain.
                            memberid = dr["memberid"].ToString().Trim();
                            branch = dr["branch"].ToString().Trim();
                            php_amount =decimal.Parse(dr["amount"].ToString());
                            productcode = dr["productcode"].ToString();
                        }
                    }
                }

                cmd.Connection.Close();

                con.Close();
            }
                
            return dt;
        }
        #endregion
    }
}
