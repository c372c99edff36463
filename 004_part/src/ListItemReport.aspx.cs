/*
 * Builds a risk report page by filling a project and a status dropdown from stored procedures on
 * first load, each with a leading "All" entry. Clicking submit binds Repeater1 to the projects
 * from GetRisksProjects, passing @WebName only when one project is chosen. As each repeater row
 * binds, R1_ItemDataBound takes that row's WebName and fills the row's nested GridView from
 * GetRisks, adding @Status unless "All" is selected. The status filter is read during row binding,
 * so a change to it shows only after the next submit.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class ListItemReport : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Dropdowns load only on the first request, because rebinding on postback would reset the
        // selections before btnSubmit_Click reads them.
        if (!IsPostBack)
        {
            // Load 'Project' dropdown.
            string connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
            SqlConnection conn1 = new SqlConnection(connectionString);
            SqlCommand cmd1 = new SqlCommand("GetRisksProjectNames", conn1);
            cmd1.CommandType = CommandType.StoredProcedure;
            ddlProject.DataTextField = "WebName";
            ddlProject.DataValueField = "WebName";
            conn1.Open();
            ddlProject.DataSource = cmd1.ExecuteReader();
            ddlProject.DataBind();
            // "All" is inserted after DataBind, since binding replaces the item list; at index 0
            // it becomes the default selection.
            ddlProject.Items.Insert(0, "All");    // Add entry for all projects.
            // The connection is closed here so the same connection object can be reopened for the
            // second command's reader.
            conn1.Close();
            // Load 'Status' dropdown.
            SqlCommand cmd2 = new SqlCommand("GetRisksProjectStatus", conn1);
            cmd2.CommandType = CommandType.StoredProcedure;
            ddlStatus.DataTextField = "Status";
            ddlStatus.DataValueField = "Status";
            conn1.Open();
            ddlStatus.DataSource = cmd2.ExecuteReader();
            ddlStatus.DataBind();
            ddlStatus.Items.Insert(0, "All");    // Add entry for all values.
            conn1.Close();
        }
    }

    protected void R1_ItemDataBound(Object Sender, RepeaterItemEventArgs e)
    {
        string projectName = Convert.ToString(DataBinder.Eval(e.Item.DataItem, "WebName"));
        // Only data rows hold a nested GridView, so header, footer and separator items get no
        // query.
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
            SqlConnection conn1 = new SqlConnection(connectionString);
            SqlCommand cmd1 = new SqlCommand("GetRisks", conn1);
            cmd1.CommandType = CommandType.StoredProcedure;
            cmd1.Parameters.Add(new SqlParameter("@WebName", projectName));
            // Filter records depending on value of 'Status' list.
            if (ddlStatus.SelectedValue != "All")
            {
                // With "All" selected, the procedure is called with @WebName alone.
                cmd1.Parameters.Add(new SqlParameter("@Status", ddlStatus.SelectedValue));
            }
            conn1.Open();
            ((GridView)e.Item.FindControl("GridView1")).DataSource = cmd1.ExecuteReader();
            ((GridView)e.Item.FindControl("GridView1")).DataBind();
            conn1.Close();
        }
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        // Load 'Risks' records for a particular project or all projects from list.
        string connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
        SqlConnection conn1 = new SqlConnection(connectionString);
        SqlCommand cmd1 = new SqlCommand("GetRisksProjects", conn1);
        cmd1.CommandType = CommandType.StoredProcedure;
        // If 'All' has been selected, don't specify 'Project' name.
        if (ddlProject.SelectedValue != "All")
        {
            // With "All" selected, GetRisksProjects is called with no parameters.
            cmd1.Parameters.Add(new SqlParameter("@WebName", ddlProject.SelectedValue));
        }
        conn1.Open();
        Repeater1.DataSource = cmd1.ExecuteReader();
        // Binding raises ItemDataBound once per row, which runs one GetRisks query for each
        // project listed.
        Repeater1.DataBind();
        conn1.Close();
    }
}
