/*
 * Renders a column chart of per-project risk progress into FCLiteral on every request.
 * CreateRiskOnTimeChart reads WebName and Progress rows from GetRiskProgress into an ArrayList of
 * RiskProgress values. It then builds the graph XML with one coloured set per row and passes that
 * XML to RenderChart, which returns the markup for the page.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class OnTime : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        FCLiteral.Text = CreateRiskOnTimeChart();
    }

    public string CreateRiskOnTimeChart()
    {
        // Retrieve values from DataReader into an ArrayList and build the chart XML from it
        string connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
        SqlConnection conn1 = new SqlConnection(connectionString);
        SqlCommand cmd1 = new SqlCommand("GetRiskProgress", conn1);
        cmd1.CommandType = CommandType.StoredProcedure;
        conn1.Open();
        SqlDataReader rdr = cmd1.ExecuteReader();
        ArrayList arColumnValues = new ArrayList();
        RiskProgress strctColValues;
        
        // Columns are cast directly, so Progress must be a non-null int and WebName a non-null
        // string.
        while(rdr.Read()) {
            strctColValues = new RiskProgress();
            strctColValues.WebName = (string)rdr["WebName"];
            strctColValues.ProgressCount = (int)rdr["Progress"];
            arColumnValues.Add(strctColValues); 		//Adding the StructColValue in the ArrayList
        }
        conn1.Close();
        string strXML;
        // yAxisMaxValue is fixed at 100 and numberPrefix is '%', so progress values are shown as
        // percentages.
        strXML = "<graph caption='Risks On-Time Progress' numberPrefix='%' xAxisName='Resources' yAxisMaxValue='100' decimalPrecision='0' areaBorderColor='FFFFFF' showValues='0' numVDivLines='10' palette='5'>";
        
        for (int i = 0; i < arColumnValues.Count; i++)
        {
            RiskProgress objCol = (RiskProgress)arColumnValues[i];
            // A value above 74 draws a green bar and anything else draws a red one. For example,
            // 75 gives 006F00 and 74 gives FF0000.
            if (objCol.ProgressCount > 74)
            {
                // WebName goes into a single-quoted attribute escaped, so a quote or '<' in a
                // project name keeps the XML whole.
                strXML = strXML + "<set name='" + System.Security.SecurityElement.Escape(objCol.WebName) + "' value='" + objCol.ProgressCount + "' color='006F00' />";
            }
            else
            {
                strXML = strXML + "<set name='" + System.Security.SecurityElement.Escape(objCol.WebName) + "' value='" + objCol.ProgressCount + "' color='FF0000' />";
            }
        }
        strXML = strXML + "</graph>";
        // The data URL argument is empty because the XML is passed inline; the chart is 450 by
        // 300.
        return InfoSoftGlobal.FusionCharts.RenderChart("../FusionCharts/FCF_Column3D.swf", "", strXML, "productSales", "450", "300", false, false);
    }

    /// <summary>
    /// Holds one row of GetRiskProgress, copied out of the reader so the connection can close
    /// before the XML is built.
    /// </summary>
    private struct RiskProgress {
        public string WebName;
        public int ProgressCount;
    }
}
