/*
 * Shows row counts from the SQL Server database named by the "BelroVik" connection string, and
 * rebuilds that data from SharePoint lists on request. Page_Load always calls UpdateProjectData,
 * which runs six count procedures over one connection and writes them into ProjectLiteral. On a
 * button postback, Page_Load runs before btnUpdate_Click, so the handler's second
 * UpdateProjectData call replaces the counts read before the rebuild. The rebuild empties the
 * tables, then walks every project site and passes its four lists to AddListItems on the same open
 * connection.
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
using Microsoft.SharePoint;

namespace FastPMOSite.ControlTemplates.FastPMOSite
{
    public class FastProjectAdmin : UserControl
    {
        /// <summary>
        /// Receives the counts as raw HTML lines joined by "&lt;br&gt;".
        /// </summary>
        protected Literal ProjectLiteral;
        protected Button btnUpdate;

        protected void Page_Load(object sender, EventArgs e)
        {
            UpdateProjectData();
        }
        private void UpdateProjectData()
        {
            try
            {
                string connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
                SqlConnection connection = new SqlConnection(connectionString);
                connection.Open();

                SqlCommand cmdProjects = new SqlCommand("GetProjectsCount", connection);
                cmdProjects.CommandType = CommandType.StoredProcedure;
                // The first count is assigned with "=" and the rest appended, so each call
                // replaces earlier text. The cast needs the procedure to return an int; a null or
                // other type throws, and the catch below writes the message.
                ProjectLiteral.Text = "Projects - " + Convert.ToString((int)cmdProjects.ExecuteScalar()) + "<br>";

                SqlCommand cmdUsers = new SqlCommand("GetUsersCount", connection);
                cmdUsers.CommandType = CommandType.StoredProcedure;
                ProjectLiteral.Text += "Users - " + Convert.ToString((int)cmdUsers.ExecuteScalar()) + "<br>";

                SqlCommand cmdDelivs = new SqlCommand("GetDeliverablesCount", connection);
                cmdDelivs.CommandType = CommandType.StoredProcedure;
                ProjectLiteral.Text += "Deliverables - " + Convert.ToString((int)cmdDelivs.ExecuteScalar()) + "<br>";

                SqlCommand cmdTasks = new SqlCommand("GetTasksCount", connection);
                cmdTasks.CommandType = CommandType.StoredProcedure;
                ProjectLiteral.Text += "Tasks - " + Convert.ToString((int)cmdTasks.ExecuteScalar()) + "<br>";

                SqlCommand cmdIssues = new SqlCommand("GetIssuesCount", connection);
                cmdIssues.CommandType = CommandType.StoredProcedure;
                ProjectLiteral.Text += "Issues - " + Convert.ToString((int)cmdIssues.ExecuteScalar()) + "<br>";

                SqlCommand cmdRisks = new SqlCommand("GetRisksCount", connection);
                cmdRisks.CommandType = CommandType.StoredProcedure;
                ProjectLiteral.Text += "Risks - " + Convert.ToString((int)cmdRisks.ExecuteScalar());
                connection.Close();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing "BelroVik" connection string, ends the method
                // here, leaving whatever lines were already built in ProjectLiteral.
                Response.Write(ex.Message);
            }
        } //Method UpdateProjectData ends here
        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
            SqlConnection connection = new SqlConnection(connectionString);
            SPWeb projWeb = SPContext.Current.Web;
            SPList projectsList = projWeb.Lists["Projects"];
            connection.Open();
            // Tables are emptied before any insert, so each run reloads all items rather than
            // adding to earlier rows.
            SqlCommand cmdClearListData = new SqlCommand("TruncateListTables", connection);
            cmdClearListData.CommandType = CommandType.StoredProcedure;
            cmdClearListData.ExecuteNonQuery();

            foreach (SPListItem project in projectsList.Items)
            {
                // ProjectSiteUrl is read as a path without a leading slash; for example "projA"
                // becomes "/projA". The opened web is disposed after its four lists are copied,
                // while the context web is left alone.
                SPWeb web = SPContext.Current.Site.OpenWeb("/" + (string)project["ProjectSiteUrl"]);
                SPList deliverablesList = web.Lists["Deliverables"];
                AddListItems(web, deliverablesList, "InsertDeliverable", connection);
                SPList taskList = web.Lists["Tasks"];
                AddListItems(web, taskList, "InsertTask", connection);
                SPList issuesList = web.Lists["Issues"];
                AddListItems(web, issuesList, "InsertIssue", connection);
                SPList riskList = web.Lists["Risks"];
                AddListItems(web, riskList, "InsertRisk", connection);
                web.Dispose();
            }
            connection.Close();
            UpdateProjectData();
        }//Method ends here

        /// <summary>
        /// Expects con to be already open; it only creates commands on it. Each item is inserted in
        /// its own try, so one bad item is reported and skipped while the loop continues.
        /// </summary>
        private void AddListItems(SPWeb web, SPList list, string cmdName, SqlConnection con)
        {
            foreach(SPListItem item in list.Items)
            {
                try
                {
                    SqlCommand cmd = new SqlCommand(cmdName, con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    // "Assigned To" is split at ";#": "7;#Owner" gives UserID "7" and UserName
                    // "Owner". A value without ";#" makes IndexOf return -1 and Substring throw,
                    // skipping the item.
                    String assignedTo = (item["Assigned To"]).ToString();
                    cmd.Parameters.Add(new SqlParameter("@WebID", web.ID));
                    cmd.Parameters.Add(new SqlParameter("@WebName", web.Name));
                    cmd.Parameters.Add(new SqlParameter("@UserID", assignedTo.Substring(0,assignedTo.IndexOf(";#"))));
                    cmd.Parameters.Add(new SqlParameter("@UserName", assignedTo.Substring(assignedTo.IndexOf(";#")+2)));
                    cmd.Parameters.Add(new SqlParameter("@ListID", list.ID));
                    cmd.Parameters.Add(new SqlParameter("@ListName", list.Title));
                    cmd.Parameters.Add(new SqlParameter("@ItemID", item.ID));
                    cmd.Parameters.Add(new SqlParameter("@ItemName", item.Title));
                    // All four lists get the same parameter set, so Deliverables, Issues and Risks
                    // must also supply "Start Date", "Due Date" and "Task Status" for their items
                    // to be inserted.
                    cmd.Parameters.Add(new SqlParameter("@StartDate", item["Start Date"]));
                    cmd.Parameters.Add(new SqlParameter("@EndDate", item["Due Date"]));
                    cmd.Parameters.Add(new SqlParameter("@Status", item["Task Status"]));
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Response.Write(ex.Message);
                }
            }
        }//Method ends here
    }//End of Class
}
