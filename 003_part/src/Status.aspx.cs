/*
 * Builds a stacked column chart of task counts by status for each project, rebuilt on every
 * request. Rows from GetTaskStatus are copied into TaskStatus values and the connection is closed.
 * One pass then adds a category for each project and one set to each of five status datasets. Each
 * dataset gets exactly one set per category in the same order, so the nth value in every series
 * belongs to the nth project. The assembled XML is passed to FusionCharts.RenderChart, and its
 * result is placed in the literal.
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

public class Status : System.Web.UI.Page
{
    protected Literal FCLiteral;
    protected HtmlForm form1;

    /// <summary>
    /// Holds one row of the status result: a project name and its task count for each of five
    /// statuses.
    /// </summary>
    private struct TaskStatus
    {
        public string WebName;
        public int NotStarted;
        public int InProgress;
        public int Completed;
        public int Deferred;
        public int Waiting;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        FCLiteral.Text = CreateTaskStatusChart();
    }


    public string CreateTaskStatusChart()
    {

        string connectionString;
        connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
        SqlConnection myConnection = new SqlConnection(connectionString);
        SqlCommand cmdStatus = new SqlCommand("GetTaskStatus", myConnection);
        cmdStatus.CommandType = CommandType.StoredProcedure;
        myConnection.Open();

        SqlDataReader reader = cmdStatus.ExecuteReader();


        ArrayList alTasks = new ArrayList();
        TaskStatus tp;


        while (reader.Read())
        {
            tp = new TaskStatus();
            tp.WebName = (string)reader["WebName"];
            // Each count column must be a non-null int, or the cast throws InvalidCastException.
            tp.NotStarted = (int)reader["NotStarted"];
            tp.InProgress = (int)reader["InProgress"];
            tp.Completed = (int)reader["Completed"];
            tp.Deferred = (int)reader["Deferred"];
            tp.Waiting = (int)reader["Waiting"];
            alTasks.Add(tp);
        }

        myConnection.Close();


        // yAxisMaxValue is set from the number of project rows; for example, three rows give
        // yAxisMaxValue='3'.
        string strStatusChart = "<graph caption='Breakdown of Tasks' subCaption='(By Status)' xAxisName='Projects' yAxisMaxValue='" + alTasks.Count.ToString() + "' decimalPrecision='0' areaBorderColor='FFFFFF' showValues='0' numVDivLines='5' palette='5'>";

        string categories = "<categories>";
        string series1 = "<dataset seriesName='Not Started' color='999999'>";
        string series2 = "<dataset seriesName='In Progress' color='0099FF'>";
        string series3 = "<dataset seriesName='Completed' color='006F00'>";
        string series4 = "<dataset seriesName='Deferred' color='FF66CC'>";
        string series5 = "<dataset seriesName='Waiting' color='FF0000'>";


        // For example, two projects give two category elements and two set elements in each of the
        // five datasets.
        for (int i = 0; i < alTasks.Count; i++)
        {
            TaskStatus tpChart = (TaskStatus)alTasks[i];

            // The project name is escaped, so quotes or angle brackets in it keep the XML whole.
            categories = categories + "<category name='" + System.Security.SecurityElement.Escape(tpChart.WebName) + "' />";
            series1 = series1 + "<set value='" + tpChart.NotStarted.ToString() + "' />";
            series2 = series2 + "<set value='" + tpChart.InProgress.ToString() + "' />";
            series3 = series3 + "<set value='" + tpChart.Completed.ToString() + "' />";
            series4 = series4 + "<set value='" + tpChart.Deferred.ToString() + "' />";
            series5 = series5 + "<set value='" + tpChart.Waiting.ToString() + "' />";
        }

        // Closing tags are added once after the loop, so an empty result still gives well-formed,
        // empty categories and datasets.
        categories = categories + "</categories>";
        series1 = series1 + "</dataset>";
        series2 = series2 + "</dataset>";
        series3 = series3 + "</dataset>";
        series4 = series4 + "</dataset>";
        series5 = series5 + "</dataset>";

        // Categories go in before the datasets, and the datasets follow in the order Not Started,
        // In Progress, Completed, Deferred, Waiting.
        strStatusChart = strStatusChart + categories;
        strStatusChart = strStatusChart + series1;
        strStatusChart = strStatusChart + series2;
        strStatusChart = strStatusChart + series3;
        strStatusChart = strStatusChart + series4;
        strStatusChart = strStatusChart + series5;
        strStatusChart = strStatusChart + "</graph>";

        return FusionCharts.RenderChart("../FusionCharts/FCF_StackedColumn3D.swf", "", strStatusChart, "productSales", "450", "300", false, false);

    }


}
