/*
 * Reads each project's progress figure from a stored procedure and builds FusionCharts column XML
 * with one bar per project, green above 74 and red otherwise. The chart is rendered into FCLiteral
 * on every request, postbacks included.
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

public partial class OnTime : System.Web.UI.Page
{
    #region Structures...
    /// <summary>
    /// Holds one row of GetIssueProgress. Rows are boxed into an ArrayList and unboxed by cast when
    /// the XML is built.
    /// </summary>
    private struct IssueProgress
    {
        public string WebName;
        public int ProgressCount;
    }
    #endregion

    #region PageLoad...
    protected void Page_Load(object sender, EventArgs e)
    {
        FCLiteral.Text = CreateIssueOnTimeChart();
    }
    public string CreateIssueOnTimeChart()
    {
        string ConnectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
        SqlConnection myConnection = new SqlConnection(ConnectionString);
        SqlCommand myCommand = new SqlCommand("GetIssueProgress", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;

        myConnection.Open();

        SqlDataReader myReader = myCommand.ExecuteReader();

        ArrayList projects = new ArrayList();
        IssueProgress ProjectCount;

        while (myReader.Read())
        {
            ProjectCount = new IssueProgress();
            ProjectCount.WebName = (string)myReader["WebName"];
            // These casts need a non-null WebName and an int Progress, and a DBNull or any other
            // numeric type throws InvalidCastException.
            ProjectCount.ProgressCount = (int)myReader["Progress"];
            projects.Add(ProjectCount);
        }

        // Closing the connection also ends the reader, so all rows are copied into the list first.
        myConnection.Close();

        // The '%' prefix and the fixed maximum of 100 present each value as a percentage out of
        // 100.
        string strXML = "<graph caption='Issues On-Time Progress' numberPrefix='%' xAxisName='Resources' yAxisMaxValue='100' decimalPrecision='0' areaBorderColor='FFFFFF' showValues='0' numVDivLines='10' palette='5'>";

        //Iterate through the ArrayList
        for (int i = 0; i < projects.Count; i++)
        {
            IssueProgress temp = (IssueProgress)projects[i];
            // For example, a progress of 75 gets a green bar, while 74 or lower gets a red one.
            if (temp.ProgressCount > 74)
            {
                // The name is escaped, so a quote in WebName stays inside the attribute.
                strXML = strXML + "<set name='" + System.Security.SecurityElement.Escape(temp.WebName) + "' value='" + temp.ProgressCount.ToString() + "' color='006F00' />";
            }
            else
            {
                strXML = strXML + "<set name='" + System.Security.SecurityElement.Escape(temp.WebName) + "' value='" + temp.ProgressCount.ToString() + "' color='FF0000' />";
            }
        }

        //Close <graph> element
        strXML += "</graph>";

        //Create the chart - FCF_Column3D Chart with data from strXML
        return InfoSoftGlobal.FusionCharts.RenderChart("../FusionCharts/FCF_Column3D.swf", "", strXML, "productSales", "450", "300", false, false);
    }
    #endregion
}
