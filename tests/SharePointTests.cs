/*
 * Checks the totals that the admin control shows before and after the shared fixture's single
 * Update, and how the viewer web part turns its ChartURL query value into an iframe source.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The admin control and the reports viewer web part on the SharePoint host's page.</summary>
[Collection("program")]
public class SharePointTests(TheProgram program)
{
    const string Totals = "Projects - 2<br>Users - 3<br>Deliverables - 3<br>Tasks - 7<br>Issues - 6<br>Risks - 4";

    [Fact]
    public void TheAdminControlShowsTheTotals()
    {
        Assert.Contains(Totals, TheProgram.Http.GetStringAsync("").Result);
    }

    [Fact]
    public void UpdateCopiesBothProjectSitesAndRefreshesTheTotals()
    {
        // BeforeUpdate was read before the fixture pressed Update, so every count is zero then.
        Assert.Contains("Projects - 0<br>Users - 0<br>Deliverables - 0<br>Tasks - 0<br>Issues - 0<br>Risks - 0", program.BeforeUpdate);
        Assert.Contains(Totals, program.AfterUpdate);
    }

    [Fact]
    public void AnItemWithNoAssignedToIsReportedAndSkipped()
    {
        // Both the error text and the full Issues count must appear: the item without an
        // AssignedTo value is reported, and the other issues are still copied.
        Assert.Contains("Object reference not set to an instance of an object", program.AfterUpdate);
        Assert.Contains("Issues - 6", program.AfterUpdate);
    }

    [Fact]
    public void TheViewerShowsThePageAtChartUrl()
    {
        Assert.Equal("/Issues/OnTime.aspx", FrameSource("/Issues/OnTime.aspx"));
    }

    [Theory]
    [InlineData("http://127.0.0.1:8090/Tasks/Status.aspx", "http://127.0.0.1:8090/Tasks/Status.aspx")]
    [InlineData("HTTPS://reports.example/chart?a=1&b=2", "HTTPS://reports.example/chart?a=1&b=2")]
    [InlineData("Status.aspx?from=10:30", "Status.aspx?from=10:30")]
    [InlineData("javascript:alert(1)", "")]
    [InlineData("java\tscript:alert(1)", "")]
    public void TheViewerKeepsWebUrlsAndEmptiesOtherSchemes(string chartUrl, string shown)
    {
        Assert.Equal(shown, FrameSource(chartUrl));
    }

    static string FrameSource(string chartUrl)
    {
        string page = TheProgram.Http.GetStringAsync("default.aspx?ChartURL=" + Uri.EscapeDataString(chartUrl)).Result;
        // The src attribute is HTML-decoded so that the comparison sees the URL as it was given; a
        // page with no iframe gives an empty string.
        return WebUtility.HtmlDecode(Regex.Match(page, "<iframe src=\"([^\"]*)\"").Groups[1].Value);
    }
}
