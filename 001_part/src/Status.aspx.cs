/*
 * Reads per-project counts of active, resolved and closed issues from a stored procedure and
 * renders them as a stacked 3D column chart in FCLiteral on every request. The rows are first
 * copied into a list. One pass then builds a categories element and three dataset strings in step,
 * and these are appended to the graph XML after its header.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class Status : System.Web.UI.Page
{
    #region Structures...
    /// <summary>
    /// Holds one row of GetIssueStatus, and each of the three counts feeds its own chart series.
    /// </summary>
    private struct IssueStatus
    {
        public string WebName;
        public int Active;
        public int Resolved;
        public int Closed;
    }
    #endregion

    #region PageLoad...
    protected void Page_Load(object sender, EventArgs e)
    {
        FCLiteral.Text = CreateIssueStatusChart();
    }
    public string CreateIssueStatusChart()
    {
        string ConnectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
        SqlConnection myConnection = new SqlConnection(ConnectionString);
        SqlCommand myCommand = new SqlCommand("GetIssueStatus", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;

        myConnection.Open();

        
        SqlDataReader myReader = myCommand.ExecuteReader();

        ArrayList projects = new ArrayList();
        IssueStatus ProjectCount;

        while (myReader.Read())
        {
            ProjectCount = new IssueStatus();
            ProjectCount.WebName = (string)myReader["WebName"];
            ProjectCount.Active = (int)myReader["Active"];
            ProjectCount.Resolved = (int)myReader["Resolved"];
            // Each cast needs a non-null int column, and a DBNull value throws
            // InvalidCastException.
            ProjectCount.Closed = (int)myReader["Closed"];
            projects.Add(ProjectCount);
        }

        // Closing the connection ends the reader, so every row is read into the list before this
        // point.
        myConnection.Close();

        // The axis maximum is the number of projects, not an issue total: for example, four rows
        // give yAxisMaxValue='4'.
        string strXML = "<graph caption='Breakdown of Issues' subCaption='(By Status)' xAxisName='Projects' yAxisMaxValue='" + projects.Count.ToString() + "' decimalPrecision='0' areaBorderColor='FFFFFF' showValues='0' numVDivLines='5' palette='5'>";

        //Initialize <categories> element - necessary to generate a multi-series chart
        string strCategories = "<categories>";

        //Initiate <dataset> elements
        string strDataActive = "<dataset seriesName='Active' color='999999'>";
        string strDataResolved = "<dataset seriesName='Resolved' color='0099FF'>";
        string strDataClosed = "<dataset seriesName='Closed' color='006F00'>";

        //Iterate through the ArrayList
        for (int i = 0; i < projects.Count; i++)
        {
            // Each project adds one category and one set to every dataset, so the i-th set in each
            // series lines up with the i-th category name.
            IssueStatus temp = (IssueStatus)projects[i];

            //Append <category name='...' /> to strCategories
            strCategories += "<category name='" + System.Security.SecurityElement.Escape(temp.WebName) + "' />";
            //Add <set value='...' /> to each of the datasets
            strDataActive += "<set value='" + temp.Active.ToString() + "' />";
            strDataResolved += "<set value='" + temp.Resolved.ToString() + "' />";
            strDataClosed += "<set value='" + temp.Closed.ToString() + "' />";
        }

        //Close <categories> element
        strCategories += "</categories>";

        //Close <dataset> elements
        strDataActive += "</dataset>";
        strDataResolved += "</dataset>";
        strDataClosed += "</dataset>";

        //Assemble the entire XML now
        strXML += strCategories;

        strXML += strDataActive;
        strXML += strDataResolved;
        strXML += strDataClosed;

        //Close <graph> element
        strXML += "</graph>";
 

        //Create the chart - FCF_StackedColumn3D Chart with data from strXML
        return InfoSoftGlobal.FusionCharts.RenderChart("../FusionCharts/FCF_StackedColumn3D.swf", "", strXML, "productSales", "450", "300", false, false);

    }
    #endregion
}
