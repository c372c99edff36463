/*
 * Checks the list item report, on-time chart and status chart pages against fixed values drawn
 * from the shared test content. The report tests fetch a page, read its drop-down options, post
 * the form back through TheProgram.PostBack and cut the reply at the submit button, so that only
 * the grids are searched. The chart tests pull the chart XML out of the embed element with
 * TheProgram.ChartXml and flatten it to one string that is compared whole.
 */
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

/// <summary>The report and chart pages, over the data that Update copied from tests/content.xml.</summary>
[Collection("program")]
public class ReportTests(TheProgram program)
{
    [Theory]
    [InlineData("Issues", "Issue", "Active,Closed,Resolved", 4, 2)]
    [InlineData("Tasks", "Task", "Completed,Deferred,In Progress,Not Started,Waiting on someone else", 4, 3)]
    [InlineData("Risks", "Risk", "Active,Closed,Postponed", 2, 2)]
    public void ReportListsProjectsAndStatusesAndSubmitShowsEveryProject(string part, string item, string statuses, int alphaItems, int betaItems)
    {
        string page = TheProgram.Http.GetStringAsync(part + "/ListItemReport.aspx").Result;
        // Options decodes HTML entities, so an encoded apostrophe still compares equal to o'hare.
        Assert.Equal("All,alpha,o'hare", Options(page, "ddlProject"));
        Assert.Equal("All," + statuses, Options(page, "ddlStatus"));

        // Splitting at the second project's heading puts alpha's grid in the first piece and
        // o'hare's in the second; this relies on alpha's grid coming first.
        string[] grids = Submit(part, page, "All", "All").Split("<h3>o'hare</h3>");
        Assert.Contains("<h3>alpha</h3>", grids[0]);
        // Items are counted by the start of their title cell, so "<td>Task A" matches Task A1,
        // Task A3 and the rest of alpha's tasks.
        Assert.Equal(alphaItems, Regex.Matches(grids[0], "<td>" + item + " A").Count);
        Assert.Equal(betaItems, Regex.Matches(grids[1], "<td>" + item + " B").Count);
    }

    [Theory]
    [InlineData("Issues", "o'hare", "Active", "Issue B1", "Issue B2")]
    [InlineData("Tasks", "alpha", "Completed", "Task A3", "Task A1")]
    [InlineData("Risks", "o'hare", "Closed", "Risk B1", "Risk B2")]
    public void AChosenProjectAndStatusNarrowTheGrids(string part, string project, string status, string shown, string hidden)
    {
        string grids = Submit(part, TheProgram.Http.GetStringAsync(part + "/ListItemReport.aspx").Result, project, status);
        Assert.Contains("<h3>" + project + "</h3>", grids);
        // Exactly one heading means only the chosen project's grid is shown.
        Assert.Single(Regex.Matches(grids, "<h3>"));
        Assert.Contains("<td>" + shown + "</td>", grids);
        Assert.DoesNotContain(hidden, grids);
    }

    /// <summary>Green from 75 (three of four on time), red below it.</summary>
    [Theory]
    [InlineData("Issues", "alpha=75:006F00,o'hare=50:FF0000")]
    [InlineData("Tasks", "alpha=75:006F00,o'hare=33:FF0000")]
    [InlineData("Risks", "alpha=50:FF0000,o'hare=100:006F00")]
    public void OnTimeChartShowsEachProjectsPercentage(string part, string bars)
    {
        XElement chart = TheProgram.ChartXml(part + "/OnTime.aspx");
        // Each bar flattens to name=value:color, so the order of the set elements, the percentage
        // and the colour are all checked in one comparison.
        Assert.Equal(bars, string.Join(",", chart.Elements("set").Select(s => s.Attribute("name").Value + "=" + s.Attribute("value").Value + ":" + s.Attribute("color").Value)));
    }

    [Theory]
    [InlineData("Issues/Status.aspx", "alpha,o'hare", "Active=2,1;Resolved=1,1;Closed=1,0")]
    [InlineData("Tasks/Status.aspx", "alpha,o'hare", "Not Started=1,0;In Progress=1,1;Completed=1,1;Deferred=1,0;Waiting=0,1")]
    [InlineData("Risks/Status.aspx", "alpha,o'hare", "Active=1,1;Postponed=1,0;Closed=0,1")]
    [InlineData("Charts/ChartDeliverableUserStatus.aspx", "Ann,Bob,Cy O'Neil", "Not Started=0,1,0;In Progress=0,0,0;Completed=1,0,0;Deferred=0,0,0;Waiting=0,0,1")]
    [InlineData("Charts/ChartRiskUserStatus.aspx", "Ann,Bob,Cy O'Neil", "Active=1,0,1;Postponed=0,1,0;Closed=0,0,1")]
    [InlineData("Charts/ChartIssueUserStatus.aspx", "Ann,Bob,Cy O'Neil", "Active=1,2,0;Resolved=1,0,1;Closed=0,0,1")]
    [InlineData("Charts/ChartTaskUserStatus.aspx", "Ann,Bob,Cy O'Neil", "Not Started=1,0,0;In Progress=1,1,0;Completed=0,0,2;Deferred=1,0,0;Waiting=0,1,0")]
    public void StatusChartShowsTheCountsPerStatus(string url, string categories, string series)
    {
        XElement chart = TheProgram.ChartXml(url);
        Assert.Equal(categories, string.Join(",", chart.Element("categories").Elements("category").Select(c => c.Attribute("name").Value)));
        // Each dataset becomes seriesName=counts, with the counts in category order; for example,
        // Active=2,1 means two for the first category and one for the second.
        Assert.Equal(series, string.Join(";", chart.Elements("dataset").Select(d => d.Attribute("seriesName").Value + "=" + string.Join(",", d.Elements("set").Select(s => s.Attribute("value").Value)))));
    }

    /// <summary>
    /// The select is found by its name attribute, and each option's text up to the next tag is
    /// taken in document order; a missing select gives an empty string.
    /// </summary>
    static string Options(string page, string list) =>
        string.Join(",", Regex.Matches(Regex.Match(page, "<select name=\"" + list + "\".*?</select>", RegexOptions.Singleline).Value, "<option[^>]*>([^<]*)<").Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)));

    /// <summary>Submits the report's form and returns what follows the button: the grids.</summary>
    static string Submit(string part, string page, string project, string status)
    {
        // PostBack adds the page's hidden fields, such as the view state, so ASP.NET handles the
        // request as a postback from that page.
        string result = TheProgram.PostBack(part + "/ListItemReport.aspx", page, new() { ["ddlProject"] = project, ["ddlStatus"] = status, ["btnSubmit"] = "Submit" });
        // Cutting at the button drops the drop-downs, whose option texts also hold project names,
        // so the Contains checks that follow see only the grids.
        return result[result.IndexOf("name=\"btnSubmit\"")..];
    }
}
