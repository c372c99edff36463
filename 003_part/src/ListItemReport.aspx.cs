/*
 * On first load, fills the project and status drop-downs from two stored procedures, and puts
 * "All" at the top of each list. On submit, it runs a stored procedure for the project list and
 * binds the rows to a repeater; the chosen project is passed as a parameter unless "All" is
 * picked. For each repeater row, R1_ItemDataBound runs a task query for that row's WebName, adds
 * the chosen status unless it is "All", and binds the result to the row's nested GridView. So the
 * status filter is read only while binding after submit, and each project row makes its own
 * database round trip.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.SqlClient;

public class ListItemReport : System.Web.UI.Page
{
    protected DropDownList ddlProject;
    protected DropDownList ddlStatus;
    protected Button btnSubmit;
    protected Repeater Repeater1;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The lists are filled only on the first request; on postbacks view state keeps their
        // items and selections.
        if (!IsPostBack)
        {
            string connectionString;
            connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
            SqlConnection myConnection = new SqlConnection(connectionString);
            SqlCommand cmdProject = new SqlCommand("GetTasksProjectNames", myConnection);
            cmdProject.CommandType = CommandType.StoredProcedure;

            ddlProject.DataTextField = "WebName";
            ddlProject.DataValueField = "WebName";
            myConnection.Open();
            ddlProject.DataSource = cmdProject.ExecuteReader();
            ddlProject.DataBind();
            // "All" is inserted after binding, at index 0, so it becomes the default selection and
            // is the value the other handlers test to leave out a filter parameter.
            ddlProject.Items.Insert(0, "All");
            myConnection.Close();

            SqlCommand cmdStatus = new SqlCommand("GetTasksProjectStatus", myConnection);
            cmdStatus.CommandType = CommandType.StoredProcedure;

            ddlStatus.DataTextField = "Status";
            ddlStatus.DataValueField = "Status";
            // The same connection object is opened again after the project list closed it.
            myConnection.Open();
            ddlStatus.DataSource = cmdStatus.ExecuteReader();
            ddlStatus.DataBind();
            ddlStatus.Items.Insert(0, "All");
            myConnection.Close();
        }
    }

    protected void R1_ItemDataBound(Object Sender, RepeaterItemEventArgs e)
    {
        string strWebName = System.Convert.ToString(DataBinder.Eval(e.Item.DataItem, "WebName"));

        // Only data rows get a task grid; header, footer and separator items are passed over.
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {

            string connectionString;
            connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
            SqlConnection myConnection = new SqlConnection(connectionString);
            SqlCommand myCommand = new SqlCommand("GetTasks", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@WebName", strWebName));


            // With "All" chosen, no @Status parameter is added, so the procedure receives only
            // @WebName for this project.
            if (ddlStatus.SelectedValue != "All")
            {
                myCommand.Parameters.Add(new SqlParameter("@Status", ddlStatus.SelectedValue));

            }

            myConnection.Open();

            ((GridView)e.Item.FindControl("GridView1")).DataSource = myCommand.ExecuteReader();
            ((GridView)e.Item.FindControl("GridView1")).DataBind();

            myConnection.Close();

        }
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        string connectionString;
        connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
        SqlConnection myConnection = new SqlConnection(connectionString);
        SqlCommand cmdWebs = new SqlCommand("GetTasksProjects", myConnection);
        cmdWebs.CommandType = CommandType.StoredProcedure;

        // For example, picking "All" sends no @WebName and binds every row the procedure returns,
        // while picking one name passes it as @WebName.
        if (ddlProject.SelectedValue != "All")
        {
            cmdWebs.Parameters.Add(new SqlParameter("@WebName", ddlProject.SelectedValue));
        }

        myConnection.Open();
        // Binding the repeater raises R1_ItemDataBound for each row, and each of those calls opens
        // its own connection while this reader is still open.
        Repeater1.DataSource = cmdWebs.ExecuteReader();
        Repeater1.DataBind();
        myConnection.Close();
    }
}
