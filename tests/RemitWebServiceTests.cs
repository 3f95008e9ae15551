/*
 * Drives the remittance web methods end to end by posting hand-built SOAP envelopes to a service
 * already listening on local port 8080, then asserting on the rows it answers. Call does the
 * transport and unwraps the result element. Pull and Update add the partner credentials and fixed
 * arguments, and Field reads one child value. AssertStatusAndRefusedByV2 pairs a status check with
 * a pullTorneViaTransaction call, and the tests that change a status reuse it.
 */
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace RemitWCFService.Tests;

// Calls the web methods over SOAP, as partners do, on the service that `./serve test` starts
// with the stand-in data of stubs/sample-data.sql. Each test uses transactions of its own.
public class RemitWebServiceTests
{
    static readonly XNamespace Ns = "https://www.remitservice.example/";
    /// <summary>
    /// One client is shared by all tests; each call builds its own request message, so the client
    /// holds no per-test state.
    /// </summary>
    static readonly HttpClient Http = new();

    static async Task<List<XElement>> Call(string method, params (string Name, string Value)[] args)
    {
        // Each argument becomes a child element in the service namespace, kept in the given order,
        // so ("trnxnumber", "TRX1001") yields a trnxnumber element holding TRX1001.
        var body = new XElement(Ns + method, args.Select(a => new XElement(Ns + a.Name, a.Value)));
        var envelope = $"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>{body}</soap:Body></soap:Envelope>";
        var request = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1:8080/RemitWebService.asmx")
        {
            Content = new StringContent(envelope, Encoding.UTF8, "text/xml")
        };
        request.Headers.Add("SOAPAction", $"\"{Ns}{method}\"");
        var response = await Http.SendAsync(request);
        // The body is parsed before the status check so that an error response's XML shows in the
        // assertion message; a body that is not XML throws here instead.
        var answer = XDocument.Parse(await response.Content.ReadAsStringAsync());
        Assert.True(response.IsSuccessStatusCode, answer.ToString());
        // Exactly one element named after the method plus Result must exist, and its children are
        // the answered rows.
        return answer.Descendants(Ns + method + "Result").Single().Elements().ToList();
    }

    static Task<List<XElement>> Pull(string method, string trnxnumber, string password = "secret1") =>
        Call(method, ("trnxnumber", trnxnumber), ("userId", "partner1"), ("password", password));

    static Task<List<XElement>> Update(string trnxnumber, int status, string password = "secret1") =>
        Call("getPartnerTransactionUpdate", ("trnxnumber", trnxnumber), ("receivedbyfname", " Carlos "),
            ("receivedbylname", "Cruz"), ("reason", "Paid at counter"), ("status", status.ToString()),
            ("userId", "partner1"), ("password", password));

    /// <summary>
    /// A missing element casts to null rather than throwing, so an absent field surfaces as a
    /// failed Assert.Equal.
    /// </summary>
    static string Field(XElement row, string name) => (string)row.Element(Ns + name)!;

    // checkTransactionStatus reports the status, and V2 then refuses the transaction with that status row.
    static async Task<XElement> AssertStatusAndRefusedByV2(string trnxnumber, string status)
    {
        var row = Assert.Single(await Pull("checkTransactionStatus", trnxnumber));
        Assert.Equal(status, Field(row, "status"));

        // A refused row carries the status but no trnxnumber element, which is what tells it apart
        // from an answered row.
        var refused = Assert.Single(await Pull("pullTorneViaTransaction", trnxnumber));
        Assert.Equal(status, Field(refused, "status"));
        Assert.Null(refused.Element(Ns + "trnxnumber"));
        return row;
    }

    [Fact]
    public async Task GetTorneViaTransactionAnswersTrimmedDetailsAndAmountWithCents()
    {
        var row = Assert.Single(await Pull("getTorneViaTransaction", "TRX1001"));
        Assert.Equal("TRX1001", Field(row, "trnxnumber"));
        Assert.Equal("Maria", Field(row, "memberfirstname"));
        Assert.Equal("Santos", Field(row, "receiverlastname"));
        Assert.Equal("CEBU CITY", Field(row, "town_name"));
        Assert.Equal("12345.60", Field(row, "amount"));
    }

    [Fact]
    public async Task PullTorneViaTransactionAnswersDetails()
    {
        var row = Assert.Single(await Pull("pullTorneViaTransaction", "TRX1002"));
        Assert.Equal("Pedro", Field(row, "receiverfirstname"));
        Assert.Equal("5000.75", Field(row, "amount"));
    }

    [Fact]
    public async Task CheckTransactionStatusAnswersStatusOfBookedTransaction()
    {
        var row = Assert.Single(await Pull("checkTransactionStatus", "TRX1003"));
        Assert.Equal("TRX1003", Field(row, "trnxnmber"));
        Assert.Equal("201", Field(row, "status"));
        Assert.Equal("FOR PAYOUT", Field(row, "status_name"));
        // The reason element must be present and empty, because a missing one would read as null.
        Assert.Equal("", Field(row, "reason"));
    }

    [Fact]
    public async Task PartnerUpdateToPaidIsReportedAndRefusedByV2()
    {
        // The first name is sent padded with spaces, and 996 is the status the service names PAID.
        var row = Assert.Single(await Update("TRX1004", 996));
        Assert.Equal("996", Field(row, "status"));
        Assert.Equal("PAID", Field(row, "status_name"));

        var status = await AssertStatusAndRefusedByV2("TRX1004", "996");
        Assert.Equal("Paid at counter", Field(status, "reason"));
    }

    [Fact]
    public async Task PulledTransactionIsProcessedRefusedByV2AndStillAnsweredByV1()
    {
        Assert.Equal("TRX1005", Field(Assert.Single(await Pull("getTorneViaTransaction", "TRX1005")), "trnxnumber"));

        // The getTorneViaTransaction call just above is expected to have moved the transaction to
        // 203.
        var status = await AssertStatusAndRefusedByV2("TRX1005", "203");
        Assert.Equal("PROCESSED", Field(status, "status_name"));

        Assert.Equal("TRX1005", Field(Assert.Single(await Pull("getTorneViaTransaction", "TRX1005")), "trnxnumber"));
    }

    [Fact]
    public async Task WrongPasswordGives804AndUnknownNumber805()
    {
        foreach (var method in new[] { "getTorneViaTransaction", "pullTorneViaTransaction", "checkTransactionStatus" })
        {
            Assert.Equal("804", Field(Assert.Single(await Pull(method, "TRX1003", "wrong")), "status"));
            Assert.Equal("805", Field(Assert.Single(await Pull(method, "NO-SUCH")), "status"));
        }
        // The update method must give the same codes as the three pull methods.
        Assert.Equal("804", Field(Assert.Single(await Update("TRX1003", 996, "wrong")), "status"));
        Assert.Equal("805", Field(Assert.Single(await Update("NO-SUCH", 996)), "status"));

        // Confirms that none of the rejected calls above changed TRX1003.
        Assert.Equal("201", Field(Assert.Single(await Pull("checkTransactionStatus", "TRX1003")), "status"));
    }
}
