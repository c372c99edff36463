/*
 * Fills a project and a status drop-down from stored procedures, each topped by an "All" entry.
 * Submitting binds Repeater1 to the projects, narrowed to the chosen one unless "All" is picked.
 * For each bound row, the item handler queries that row's WebName, narrowed by the chosen status
 * unless "All", and binds the result into the row's GridView1. Each query opens and closes its own
 * connection around its bind.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;



public partial class ListItemReport : System.Web.UI.Page
{
    #region Load...
    protected void Page_Load(object sender, EventArgs e)
    {		
        // Binding only on the first request lets view state keep the lists and the user's
        // selections across postbacks.
        if (!IsPostBack)
        {
            string ConnectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
            SqlConnection myConnection = new SqlConnection(ConnectionString);
            SqlCommand myCommand = new SqlCommand("GetIssuesProjectNames", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            //Projects...
            ddlProject.DataTextField = "WebName";
            ddlProject.DataValueField = "WebName";

            myConnection.Open();
            ddlProject.DataSource = myCommand.ExecuteReader();
            ddlProject.DataBind();
            
            // "All" is inserted after binding so the bound rows don't replace it, and the handlers
            // skip a filter when they see this exact text.
            ddlProject.Items.Insert(0, "All");
            
            myConnection.Close();
            

            //Status...
            SqlCommand myCommand2 = new SqlCommand("GetIssuesProjectStatus", myConnection);
            myCommand2.CommandType = CommandType.StoredProcedure;

            ddlStatus.DataTextField = "Status";
            ddlStatus.DataValueField = "Status";
            
            myConnection.Open();
            ddlStatus.DataSource = myCommand2.ExecuteReader();
            ddlStatus.DataBind();

            ddlStatus.Items.Insert(0, "All");
            
            myConnection.Close();

        }
    }
    #endregion


    #region "Repeater1_ItemDataBound"...
    protected void R1_ItemDataBound(object Sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
    {
        string Web = System.Convert.ToString(DataBinder.Eval(e.Item.DataItem, "WebName"));

        // Only item and alternating-item rows hold a data row and the grid, so other row types are
        // skipped.
        if (e.Item.ItemType == ListItemType.Item ||
        e.Item.ItemType == ListItemType.AlternatingItem)
        {
            string ConnectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
            SqlConnection myConnection = new SqlConnection(ConnectionString);
            SqlCommand myCommand = new SqlCommand("GetIssues", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@WebName", Web));

            // With "All" chosen, the @Status parameter is left off and only @WebName is sent.
            if (ddlStatus.SelectedValue != "All")
            {
                myCommand.Parameters.Add(new SqlParameter("@Status", ddlStatus.SelectedValue));
            }
            
            myConnection.Open();

            (e.Item.FindControl("GridView1") as GridView).DataSource = myCommand.ExecuteReader();
            (e.Item.FindControl("GridView1") as GridView).DataBind();

            // The connection is closed only after DataBind, which reads the reader to its end.
            myConnection.Close();
        }
    }
    #endregion

    #region "Submit Button"...
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        string ConnectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
        SqlConnection myConnection = new SqlConnection(ConnectionString);
        SqlCommand myCommand = new SqlCommand("GetIssuesProjects", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;

        if (ddlProject.SelectedValue != "All")
        {
            myCommand.Parameters.Add(new SqlParameter("@WebName", ddlProject.SelectedValue));
        }
        
        myConnection.Open();
        Repeater1.DataSource = myCommand.ExecuteReader();
        // Binding raises the item handler once per row, and each call opens its own connection
        // while this reader is still open.
        Repeater1.DataBind();
        myConnection.Close();
    }
    #endregion
}
