/*
 * Reports one transaction's status code, name, reason and posting time to status-check and update
 * callers.
 */
using System.Web;

namespace RemitWCFService
{
    public class status_response
    {
        public string trnxnmber { get; set; }
        public int status { get; set; }
        public string status_name { get; set; }
        public string reason { get; set; }
        public string posteddate { get; set; }
    }
}
