using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

/// <summary>
/// Starts the program as the README does, with the tests' own SharePoint content, and presses the
/// admin control's Update once, so that every test reads the database that Update filled.
/// </summary>
public sealed class TheProgram : IDisposable
{
    public static readonly HttpClient Http = new() { BaseAddress = new Uri("http://127.0.0.1:8090/"), Timeout = TimeSpan.FromMinutes(2) };
    readonly Process process;
    public readonly string BeforeUpdate, AfterUpdate;

    public TheProgram()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "FastPMO.slnx"))) root = Path.GetDirectoryName(root);
        var start = new ProcessStartInfo("bash", [Path.Combine(root, "start.sh")]);
        start.Environment["PORT"] = "8090";
        start.Environment["SHAREPOINT_CONTENT"] = Path.Combine(root, "tests", "content.xml");
        process = Process.Start(start);
        for (int tries = 0; ; tries++)
        {
            try
            {
                BeforeUpdate = Http.GetStringAsync("").Result;
                if (BeforeUpdate.Contains("Update")) break;
            }
            catch (AggregateException) when (tries < 120) { }
            Thread.Sleep(1000);
        }
        AfterUpdate = PostBack("default.aspx", BeforeUpdate, new() { ["ProjectAdmin$btnUpdate"] = "Update" });
    }

    public void Dispose() => process.Kill(true);

    /// <summary>Posts a page's form back with its hidden fields and the given ones.</summary>
    public static string PostBack(string url, string page, Dictionary<string, string> fields)
    {
        foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            fields.TryAdd(hidden.Groups[1].Value, WebUtility.HtmlDecode(hidden.Groups[2].Value));
        return Http.PostAsync(url, new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
    }

    /// <summary>The chart XML that a chart page hands to its chart.</summary>
    public static XElement ChartXml(string url)
    {
        string page = Http.GetStringAsync(url).Result;
        string flashVars = WebUtility.HtmlDecode(Regex.Match(page, "flashvars=\"([^\"]*)\"").Groups[1].Value);
        return XElement.Parse(WebUtility.UrlDecode(flashVars[(flashVars.IndexOf("&dataXML=") + 9)..]));
    }
}

[CollectionDefinition("program")]
public class ProgramCollection : ICollectionFixture<TheProgram> { }
