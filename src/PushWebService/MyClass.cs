/*
 * Carries one remittance transaction row back to callers of the two fetch web methods. Those
 * methods either fill the sender, receiver, address and amount fields, or, for excluded status
 * codes, fill only status, status_name and posteddate.
 */
using System.Web;

namespace RemitWCFService
{
    public class MyClass
    {
        public string trnxnumber { get; set; }
        public string trnxdate { get; set; }
        public string memberfirstname { get; set; }
        public string memberlastname { get; set; }
        public string membermiddlename { get; set; }
        public string memberaddress { get; set; }
        public string membercity { get; set; }
        public string memberprovince { get; set; }
        public string memberphone { get; set; }
        public string memberpostalcode { get; set; }
        public string receiverfirstname { get; set; }
        public string receiverlastname { get; set; }
        public string receivermiddlename { get; set; }
        public string receiverphone { get; set; }
        /// <summary>
        /// Comes from a two-decimal rounded round trip of the source amount, so 1234.567 arrives as
        /// 1234.57.
        /// </summary>
        public decimal amount { get; set; }
        public string currencies { get; set; }
        public string vc_address { get; set; }
        public string prov_name { get; set; }
        public string town_name { get; set; }
        public string brgy_name { get; set; }
        public string trnxmessage { get; set; }
        public int status { get; set;}
        public string status_name { get; set;}
        public string posteddate { get; set; }
        public string pickuprefno { get; set; }
        public string nationality { get; set; }
        /// <summary>
        /// Always "CANADA" on detailed rows and left null on status-only rows.
        /// </summary>
        public string countryoforigin { get; set; }
    }
}
