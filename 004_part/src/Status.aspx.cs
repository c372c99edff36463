/*
 * Renders a stacked column chart of risk counts per project, split by status, into FCLiteral.
 * CreateRiskStatusChart loads GetRiskStatus rows into RiskStatus values. It then builds one
 * categories block and three datasets (Active, Postponed, Closed) in the same loop, so the nth set
 * in each dataset lines up with the nth category. The pieces are joined in a fixed order and
 * passed to RenderChart, whose markup Page_Load places in the literal.
 */
using System;
using System.Collections;
using System.Linq;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using InfoSoftGlobal;

public partial class Status : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        FCLiteral.Text = CreateRiskStatusChart();
    }

    public string CreateRiskStatusChart()
    {
        // Retrieve values from DataReader into an ArrayList and build the chart XML from it.
        string connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
        SqlConnection conn1 = new SqlConnection(connectionString);
        SqlCommand cmd1 = new SqlCommand("GetRiskStatus", conn1);
        cmd1.CommandType = CommandType.StoredProcedure;
        conn1.Open();
        SqlDataReader rdr = cmd1.ExecuteReader();
        ArrayList arColumnValues = new ArrayList();
        RiskStatus strctColValues;

        while (rdr.Read()) {
            strctColValues = new RiskStatus();
            // Each column is cast directly, so WebName must be a non-null string and the three
            // counts non-null ints.
            strctColValues.WebName = (string)rdr["WebName"];
            strctColValues.Active = (int)rdr["Active"];
            strctColValues.Postponed = (int)rdr["Postponed"];
            strctColValues.Closed = (int)rdr["Closed"];
            arColumnValues.Add(strctColValues); 		//Adding the StructColValue in the ArrayList
        }
        conn1.Close();
        string strXML;
        // yAxisMaxValue is set to the number of projects returned, not to any risk count. For
        // example, three rows give a maximum of 3.
        strXML = "<graph caption='Breakdown of Risks' subCaption='(By Status)' xAxisName='Projects' yAxisMaxValue='" + arColumnValues.Count.ToString() + "' decimalPrecision='0' areaBorderColor='FFFFFF' showValues='0' numVDivLines='5' palette='5'>";
        string strCat;
        strCat = "<categories>";
        string strActive;
        strActive = "<dataset seriesName='Active' color='999999'>";
        string strPostponed;
        strPostponed = "<dataset seriesName='Postponed' color='0099FF'>";
        string strClosed;
        strClosed = "<dataset seriesName='Closed' color='006F00'>";
        // A single pass appends to all four strings, keeping categories and sets aligned by
        // position. An empty result leaves each block with only its opening and closing tags.
        for (int i = 0; i < arColumnValues.Count; i++) {
            RiskStatus objCol = (RiskStatus)arColumnValues[i];
            // Only the project name is escaped, because the counts are ints and contain no XML
            // characters.
            strCat = strCat + "<category name='" + System.Security.SecurityElement.Escape(objCol.WebName) + "' />";
            strActive = strActive + "<set value='" + objCol.Active.ToString() + "' />";
            strPostponed = strPostponed + "<set value='" + objCol.Postponed.ToString() + "' />";
            strClosed = strClosed + "<set value='" + objCol.Closed.ToString() + "' />";
        }

        strCat = strCat + "</categories>";

        strActive = strActive + "</dataset>";
        strPostponed = strPostponed + "</dataset>";
        strClosed = strClosed + "</dataset>";

        // The categories block is joined first, followed by the Active, Postponed and Closed
        // datasets, each closed before joining.
        strXML = strXML + strCat;
        strXML = strXML + strActive;
        strXML = strXML + strPostponed;
        strXML = strXML + strClosed;

        strXML = strXML + "</graph>";
        
        return FusionCharts.RenderChart("../FusionCharts/FCF_StackedColumn3D.swf",
            "", strXML, "productSales", "450", "300", false, false);
    }

    /// <summary>
    /// Holds one project's three status counts, read from one row of GetRiskStatus.
    /// </summary>
    private struct RiskStatus {
        public string WebName;
        public int Active;
        public int Postponed;
        public int Closed;
    }
}
