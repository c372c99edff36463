/*
 * Builds a column chart of per-project on-time progress on every request. Rows from
 * GetTaskProgress are copied into a list of TaskProgress values and the connection is closed. Each
 * row then becomes a set element whose colour depends on a threshold. The finished graph XML goes
 * to FusionCharts.RenderChart, and the markup it returns becomes the literal's text.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

using InfoSoftGlobal;

public class OnTime : System.Web.UI.Page
{
    protected Literal FCLiteral;
    protected HtmlForm form1;

    /// <summary>
    /// Holds one row of the progress result: a project name and its progress value.
    /// </summary>
    private struct TaskProgress        
    {
        public string WebName;
        public int ProgressCount;
        
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // This runs on postbacks too, so the chart is read from the database again on each
        // request.
        FCLiteral.Text = CreateTaskOnTimeChart();
    }

    

    public string CreateTaskOnTimeChart()
    {

        string connectionString;
        connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
        SqlConnection myConnection = new SqlConnection(connectionString);
        SqlCommand cmdProgress = new SqlCommand("GetTaskProgress", myConnection);
        cmdProgress.CommandType = CommandType.StoredProcedure;
        myConnection.Open();

        SqlDataReader reader = cmdProgress.ExecuteReader();

        TaskProgress tp;
        ArrayList alTasks = new ArrayList();


        while (reader.Read())
        {
            tp = new TaskProgress();
            tp.WebName = (string)reader["WebName"];
            // The cast needs Progress to be a non-null int column; a DBNull or another type throws
            // InvalidCastException.
            tp.ProgressCount = (int)reader["Progress"];
            alTasks.Add(tp);
        }

        myConnection.Close();

        string strProgressChart = "<graph caption='Tasks On-Time Progress' numberPrefix='%' xAxisName='Resources' yAxisMaxValue='100' decimalPrecision='0' areaBorderColor='FFFFFF' showValues='0' numVDivLines='10' palette='5'>";
        
        for (int i = 0; i < alTasks.Count; i++)
        {
            TaskProgress tpCount = (TaskProgress)alTasks[i];
            // Values of 75 and above are drawn green and 74 or below red; for example, 75 gives
            // color '006F00' and 74 gives 'FF0000'.
            if (tpCount.ProgressCount > 74)
            {
                // WebName is escaped, so a quote in a project name stays inside the attribute.
                strProgressChart = strProgressChart + "<set name='" + System.Security.SecurityElement.Escape(tpCount.WebName) + "' value='" + tpCount.ProgressCount.ToString() + "' color='006F00' />";
            }
            else
            {
                strProgressChart = strProgressChart + "<set name='" + System.Security.SecurityElement.Escape(tpCount.WebName) + "' value='" + tpCount.ProgressCount.ToString() + "' color='FF0000' />";
            }
        }

        // The closing tag is appended after the loop, so an empty result still yields a
        // well-formed graph element with no sets.
        strProgressChart = strProgressChart + "</graph>";

        return FusionCharts.RenderChart("../FusionCharts/FCF_Column3D.swf", "", strProgressChart, "productSales", "450", "300", false, false);

    }
}
