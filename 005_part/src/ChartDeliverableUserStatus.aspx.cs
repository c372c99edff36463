/*
 * Four ASP.NET pages each draw a per-user stacked 3D column chart, for deliverables, risks, issues
 * and tasks. Each page takes the same path: Page_Load calls its Create…Chart method, which runs a
 * parameterless stored procedure and copies each row into a private struct kept in an ArrayList.
 * The method then walks that list once to build one categories element and one dataset element per
 * status column. It joins these into a graph XML string and hands it to FusionCharts.RenderChart,
 * whose HTML becomes the text of FCLiteral. The pages share no state, and each call opens and
 * closes its own connection.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using System.Xml.Serialization;
using System.Web.Security;
using Microsoft.Win32;
using InfoSoftGlobal;

/// <summary>
/// Deliverable page: one stacked column per row of GetDeliverableStatusByUser, split into five
/// status counts.
/// </summary>
public class DeliverableStatus : System.Web.UI.Page
{
	protected System.Web.UI.WebControls.Literal FCLiteral;
	protected System.Web.UI.HtmlControls.HtmlForm form1;
	
	/// <summary>
	/// Casts the request's profile to DefaultProfile; the cast throws InvalidCastException if the
	/// configured profile is of another type.
	/// </summary>
	protected new System.Web.Profile.DefaultProfile Profile
	{
		get
		{
			return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
		}
	}

	/// <summary>
	/// Hands back the HttpApplication serving the current request, read directly from the
	/// HttpContext.
	/// </summary>
	protected System.Web.HttpApplication ApplicationInstance
	{
		get
		{
			return this.Context.ApplicationInstance;
		}
	}
	

	/// <summary>
	/// Runs on every load, postbacks included, so the database is queried and the chart rebuilt
	/// each time.
	/// </summary>
	protected void Page_Load(System.Object sender, System.EventArgs e)
	{
		FCLiteral.Text = this.CreateDeliverableStatusChart();
	}

	/// <summary>
	/// Builds the chart XML from the procedure's rows and returns the HTML from RenderChart for the
	/// stacked column SWF at 450 by 300. The empty second argument means the chart takes its data
	/// from the XML string passed third, not from a URL.
	/// </summary>
	public string CreateDeliverableStatusChart() 
	{
		// If no connection string with this name is configured, the indexer yields null and
		// reading ConnectionString throws NullReferenceException before any query runs.
		string connectionString = ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;
		System.Data.SqlClient.SqlConnection dbConnection		= new System.Data.SqlClient.SqlConnection(connectionString);
		System.Data.SqlClient.SqlCommand dbCommand				= new System.Data.SqlClient.SqlCommand("GetDeliverableStatusByUser", dbConnection);			
		// No parameters are added, so a single call returns rows for every user the procedure
		// reports.
		dbCommand.CommandType									= CommandType.StoredProcedure;

		dbConnection.Open();
		// The reader is forward-only and needs the connection open until the loop below has read
		// every row.
		System.Data.SqlClient.SqlDataReader dr					= dbCommand.ExecuteReader();

		ArrayList DeliverableStatusDataList						= new ArrayList();
		_DeliverableStatus DeliverableItem;

		// Each cast must match the column exactly. A NULL comes back as DBNull, and a column of
		// another SQL type such as bigint comes back as another .NET type. Either makes the cast
		// throw InvalidCastException, and the page fails with no chart.
		while (dr.Read())
		{
			// A new struct per row. Add boxes a copy, so reusing the variable on the next row
			// leaves earlier entries unchanged.
			DeliverableItem										= new _DeliverableStatus();

			DeliverableItem.UserName							= (string) dr["UserName"];
			DeliverableItem.NotStarted							= (int) dr["NotStarted"];
			DeliverableItem.InProgress							= (int) dr["InProgress"];
			DeliverableItem.Completed							= (int) dr["Completed"];
			DeliverableItem.Deferred							= (int) dr["Deferred"];
			DeliverableItem.Waiting								= (int) dr["Waiting"];
			
			DeliverableStatusDataList.Add(DeliverableItem);
		}
		// All rows are already copied into the list, so closing here leaves nothing that still
		// needs the reader.
		dbConnection.Close();



		
		string strXML											= "";
		// The root tag is opened first. The categories and datasets are appended inside it later,
		// and its closing tag comes last.
		strXML													= "<graph caption='Breakdown of Deliverables' subCaption='(By User)' xAxisName='Projects' yAxisMaxValue='" + DeliverableStatusDataList.Count.ToString() + "' decimalPrecision='0' areaBorderColor='FFFFFF' showValues='0' numVDivLines='5' palette='5'>";
		
		string strCategory										= "<categories>";
		// Each series is built in its own string so that its set elements can be appended row by
		// row in the loop below.
		string strSeriesNotStarted								= "<dataset seriesName='Not Started' color='999999'>";
		string strSeriesInProgress								= "<dataset seriesName='In Progress' color='0099FF'>";
		string strSeriesCompleted								= "<dataset seriesName='Completed' color='006F00'>";
		string strSeriesDeferred								= "<dataset seriesName='Deferred' color='FF66CC'>";
		string strSeriesWaiting									= "<dataset seriesName='Waiting' color='FF0000'>";

		// The loop adds row i to the categories and to every dataset, so the k-th set of each
		// series belongs to the k-th category. For example, rows A (3, 1, 0, 0, 2) and B (0, 4, 1,
		// 0, 0) give categories A, B; Not Started sets 3, 0; and Waiting sets 2, 0. With zero
		// rows, every element stays empty.
		for (int i=0; i < DeliverableStatusDataList.Count; i++)
		{
			// The cast unboxes a copy of the stored struct; changing DeliverableItem here would
			// not change the list entry.
			DeliverableItem						= (_DeliverableStatus) DeliverableStatusDataList[i];
			// UserName goes into a single-quoted attribute escaped, so quotes or markup characters
			// in it stay inside the attribute.
			strCategory							= strCategory+"<category name='" + System.Security.SecurityElement.Escape(DeliverableItem.UserName) + "' />";

			strSeriesNotStarted					= strSeriesNotStarted+"<set value='" + DeliverableItem.NotStarted.ToString() + "' />";
			strSeriesInProgress					= strSeriesInProgress+"<set value='" + DeliverableItem.InProgress.ToString() + "' />";
			strSeriesCompleted					= strSeriesCompleted+"<set value='" + DeliverableItem.Completed.ToString() + "' />";
			strSeriesDeferred					= strSeriesDeferred+"<set value='" + DeliverableItem.Deferred.ToString() + "' />";
			strSeriesWaiting					= strSeriesWaiting+"<set value='" + DeliverableItem.Waiting.ToString() + "' />";
		}

		//Close <categories> and <dataset> elements
		strCategory				= strCategory + "</categories>";
		// Every dataset must be closed before it is appended, or the graph element would nest
		// wrongly.
		strSeriesNotStarted		= strSeriesNotStarted + "</dataset>";
		strSeriesInProgress		= strSeriesInProgress + "</dataset>";
		strSeriesCompleted		= strSeriesCompleted + "</dataset>";
		strSeriesDeferred		= strSeriesDeferred + "</dataset>";
		strSeriesWaiting		= strSeriesWaiting + "</dataset>";

		//Assemble the entire XML now
		strXML					= strXML + strCategory;
		
		// The datasets go into the XML in this order: Not Started, In Progress, Completed,
		// Deferred, Waiting.
		strXML					= strXML + strSeriesNotStarted;
		strXML					= strXML + strSeriesInProgress;
		strXML					= strXML + strSeriesCompleted;
		strXML					= strXML + strSeriesDeferred;
		strXML					= strXML + strSeriesWaiting;
		
		// Close <graph> element
		strXML					= strXML + "</graph>";

		//Create the chart - Stacked Column 3D Chart with data from strXML variable using dataXML method	

		return FusionCharts.RenderChart("../FusionCharts/FCF_StackedColumn3D.swf", "", strXML, "productSales", "450", "300", false, false);					
	}	


	/// <summary>
	/// One procedure row. The field names mirror the reader's column names, and the five counts
	/// feed the five datasets.
	/// </summary>
	struct _DeliverableStatus 
	{
		public string UserName;
		public int NotStarted;
		public int InProgress;
		public int Completed;
		public int Deferred;
		public int Waiting;
	}
}


/// <summary>
/// Risk page: the same pipeline as the deliverable page, but fed by GetRiskStatusByUser and split
/// into Active, Postponed and Closed counts.
/// </summary>
public class RiskStatus : System.Web.UI.Page
{
	protected System.Web.UI.WebControls.Literal FCLiteral;
	protected System.Web.UI.HtmlControls.HtmlForm form1;
	
	protected new System.Web.Profile.DefaultProfile Profile
	{
		get
		{
			return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
		}
	}

	protected System.Web.HttpApplication ApplicationInstance
	{
		get
		{
			return this.Context.ApplicationInstance;
		}
	}
	

	protected void Page_Load(System.Object sender, System.EventArgs e)
	{
		FCLiteral.Text = this.CreateRiskStatusChart();
	}

	/// <summary>
	/// Reads every row into the list, closes the connection, then builds three datasets whose sets
	/// line up with the categories by index, and returns the RenderChart HTML.
	/// </summary>
	public string CreateRiskStatusChart() 
	{
		string connectionString			= ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;			
		System.Data.SqlClient.SqlConnection dbConnection		= new System.Data.SqlClient.SqlConnection(connectionString);
		System.Data.SqlClient.SqlCommand dbCommand				= new System.Data.SqlClient.SqlCommand("GetRiskStatusByUser", dbConnection);			
		dbCommand.CommandType									= CommandType.StoredProcedure;

		dbConnection.Open();
		System.Data.SqlClient.SqlDataReader dr					= dbCommand.ExecuteReader();

		ArrayList RiskStatusDataList						= new ArrayList();
		_RiskStatus RiskItem;

		// The UserName, Active, Postponed and Closed columns must each be present with a matching
		// non-NULL type, or the cast throws.
		while (dr.Read())
		{
			RiskItem										= new _RiskStatus();

			RiskItem.UserName							= (string) dr["UserName"];
			RiskItem.Active								= (int) dr["Active"];
			RiskItem.Postponed							= (int) dr["Postponed"];
			RiskItem.Closed								= (int) dr["Closed"];
			
			RiskStatusDataList.Add(RiskItem);
		}
		dbConnection.Close();



		
		string strXML											= "";
		// The root tag keeps the same attributes as the other pages and differs only in its
		// caption.
		strXML													= "<graph caption='Breakdown of Risks' subCaption='(By User)' xAxisName='Projects' yAxisMaxValue='" + RiskStatusDataList.Count.ToString() + "' decimalPrecision='0' areaBorderColor='FFFFFF' showValues='0' numVDivLines='5' palette='5'>";
		
		string strCategory										= "<categories>";
		string strSeriesActive								= "<dataset seriesName='Active' color='999999'>";
		string strSeriesPostponed							= "<dataset seriesName='Postponed' color='0099FF'>";
		string strSeriesClosed								= "<dataset seriesName='Closed' color='006F00'>";

		// One pass appends the user's category and one set to each of the three datasets. A user
		// with Active 2, Postponed 0 and Closed 5 adds sets 2, 0 and 5 at the same index.
		for (int i=0; i < RiskStatusDataList.Count; i++)
		{
			RiskItem						= (_RiskStatus) RiskStatusDataList[i];
			// UserName cannot be null at this point, because the earlier cast of a DBNull value
			// would already have thrown.
			strCategory							= strCategory+"<category name='" + System.Security.SecurityElement.Escape(RiskItem.UserName) + "' />";

			strSeriesActive						= strSeriesActive+"<set value='" + RiskItem.Active.ToString() + "' />";
			strSeriesPostponed					= strSeriesPostponed+"<set value='" + RiskItem.Postponed.ToString() + "' />";
			strSeriesClosed						= strSeriesClosed+"<set value='" + RiskItem.Closed.ToString() + "' />";
		
		}

		//Close <categories> and <dataset> elements
		strCategory				= strCategory + "</categories>";
		// Closing the datasets here keeps every set inside its own dataset before they are joined.
		strSeriesActive			= strSeriesActive + "</dataset>";
		strSeriesPostponed		= strSeriesPostponed + "</dataset>";
		strSeriesClosed			= strSeriesClosed + "</dataset>";

		//Assemble the entire XML now
		strXML					= strXML + strCategory;
		
		// The datasets are appended after the categories, in the order Active, Postponed, Closed.
		strXML					= strXML + strSeriesActive;
		strXML					= strXML + strSeriesPostponed;
		strXML					= strXML + strSeriesClosed;
		
		
		// Close <graph> element
		strXML					= strXML + "</graph>";

		//Create the chart - Stacked Column 3D Chart with data from strXML variable using dataXML method	

		return FusionCharts.RenderChart("../FusionCharts/FCF_StackedColumn3D.swf", "", strXML, "productSales", "450", "300", false, false);					
	}	


	/// <summary>
	/// One risk row, with a count for each of the three series.
	/// </summary>
	struct _RiskStatus 
	{
		public string UserName;
		public int Active;
		public int Postponed;
		public int Closed;
	}

}

/// <summary>
/// Issue page: the same pipeline, fed by GetIssueStatusbyUser and split into Active, Resolved and
/// Closed counts.
/// </summary>
public class IssueStatus : System.Web.UI.Page
{
	protected System.Web.UI.WebControls.Literal FCLiteral;
	protected System.Web.UI.HtmlControls.HtmlForm form1;
	
	protected new System.Web.Profile.DefaultProfile Profile
	{
		get
		{
			return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
		}
	}

	protected System.Web.HttpApplication ApplicationInstance
	{
		get
		{
			return this.Context.ApplicationInstance;
		}
	}
	

	protected void Page_Load(System.Object sender, System.EventArgs e)
	{
		FCLiteral.Text = this.CreateIssueStatusChart();
	}

	/// <summary>
	/// Follows the same sequence as the risk chart: read all rows, close the connection, build
	/// aligned categories and datasets, then render.
	/// </summary>
	public string CreateIssueStatusChart() 
	{
		string connectionString			= ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;			
		System.Data.SqlClient.SqlConnection dbConnection		= new System.Data.SqlClient.SqlConnection(connectionString);
		System.Data.SqlClient.SqlCommand dbCommand				= new System.Data.SqlClient.SqlCommand("GetIssueStatusbyUser", dbConnection);			
		dbCommand.CommandType									= CommandType.StoredProcedure;

		dbConnection.Open();
		System.Data.SqlClient.SqlDataReader dr					= dbCommand.ExecuteReader();

		ArrayList IssueDataList						= new ArrayList();
		_IssueStatus IssueItem;

		while (dr.Read())
		{
			IssueItem										= new _IssueStatus();

			// The column names read here must match the procedure's result set exactly; a missing
			// column makes the indexer throw IndexOutOfRangeException.
			IssueItem.UserName							= (string) dr["UserName"];
			IssueItem.Active							= (int) dr["Active"];
			IssueItem.Resolved							= (int) dr["Resolved"];
			IssueItem.Closed							= (int) dr["Closed"];
			
			IssueDataList.Add(IssueItem);
		}
		dbConnection.Close();



		
		string strXML											= "";
		// The graph root for the issue chart, using the same axis and style attributes as the
		// other pages.
		strXML													= "<graph caption='Breakdown of Issues' subCaption='(By USer)' xAxisName='Projects' yAxisMaxValue='" + IssueDataList.Count.ToString() + "' decimalPrecision='0' areaBorderColor='FFFFFF' showValues='0' numVDivLines='5' palette='5'>";
		
		string strCategory										= "<categories>";
		string strSeriesActive								= "<dataset seriesName='Active' color='999999'>";
		string strSeriesResolved							= "<dataset seriesName='Resolved' color='0099FF'>";
		string strSeriesClosed								= "<dataset seriesName='Closed' color='006F00'>";

		// Category and set order follow the order in which the procedure returned the rows, since
		// the list is never sorted.
		for (int i=0; i < IssueDataList.Count; i++)
		{
			IssueItem						= (_IssueStatus) IssueDataList[i];
			strCategory							= strCategory+"<category name='" + System.Security.SecurityElement.Escape(IssueItem.UserName) + "' />";

			strSeriesActive						= strSeriesActive+"<set value='" + IssueItem.Active.ToString() + "' />";
			strSeriesResolved					= strSeriesResolved+"<set value='" + IssueItem.Resolved.ToString() + "' />";
			strSeriesClosed						= strSeriesClosed+"<set value='" + IssueItem.Closed.ToString() + "' />";
		
		}

		//Close <categories> and <dataset> elements
		strCategory				= strCategory + "</categories>";
		// The datasets are closed before assembly, as on the other pages.
		strSeriesActive			= strSeriesActive + "</dataset>";
		strSeriesResolved		= strSeriesResolved + "</dataset>";
		strSeriesClosed			= strSeriesClosed + "</dataset>";

		//Assemble the entire XML now
		strXML					= strXML + strCategory;
		
		strXML					= strXML + strSeriesActive;
		strXML					= strXML + strSeriesResolved;
		strXML					= strXML + strSeriesClosed;
		
		
		// Close <graph> element
		strXML					= strXML + "</graph>";

		//Create the chart - Stacked Column 3D Chart with data from strXML variable using dataXML method	

		return FusionCharts.RenderChart("../FusionCharts/FCF_StackedColumn3D.swf", "", strXML, "productSales", "450", "300", false, false);					
	}	


	/// <summary>
	/// One issue row, with the three counts named after the procedure's columns.
	/// </summary>
	struct _IssueStatus 
	{
		public string UserName;
		public int Active;
		public int Resolved;
		public int Closed;
	}

}

/// <summary>
/// Task page: the same five-series layout as the deliverable page, fed by GetTaskStatusByUser. Its
/// Profile and ApplicationInstance members are declared after the chart method.
/// </summary>
public class TaskStatus : System.Web.UI.Page
{
	protected System.Web.UI.WebControls.Literal FCLiteral;
	protected System.Web.UI.HtmlControls.HtmlForm form1;
	

	protected void Page_Load(System.Object sender, System.EventArgs e)
	{
		FCLiteral.Text = this.CreateTaskStatusChart();
	}

	/// <summary>
	/// Matches the deliverable chart step for step, including the five status columns and the
	/// dataset order, so the two charts share colours per status.
	/// </summary>
	public string CreateTaskStatusChart() 
	{
		string connectionString			= ConfigurationManager.ConnectionStrings["BelroVik"].ConnectionString;			
		System.Data.SqlClient.SqlConnection dbConnection		= new System.Data.SqlClient.SqlConnection(connectionString);
		System.Data.SqlClient.SqlCommand dbCommand				= new System.Data.SqlClient.SqlCommand("GetTaskStatusByUser", dbConnection);			
		dbCommand.CommandType									= CommandType.StoredProcedure;

		dbConnection.Open();
		System.Data.SqlClient.SqlDataReader dr					= dbCommand.ExecuteReader();

		ArrayList TaskStatusDataList						= new ArrayList();
		_TaskStatus TaskItem;

		while (dr.Read())
		{
			TaskItem										= new _TaskStatus();

			// Each of the six columns is cast exactly, so NULLs or other numeric types throw here.
			TaskItem.UserName							= (string) dr["UserName"];
			TaskItem.NotStarted							= (int) dr["NotStarted"];
			TaskItem.InProgress							= (int) dr["InProgress"];
			TaskItem.Completed							= (int) dr["Completed"];
			TaskItem.Deferred							= (int) dr["Deferred"];
			TaskItem.Waiting							= (int) dr["Waiting"];
			
			TaskStatusDataList.Add(TaskItem);
		}
		dbConnection.Close();



		
		string strXML											= "";
		strXML													= "<graph caption='Breakdown of Tasks' subCaption='(By Status)' xAxisName='Projects' yAxisMaxValue='" + TaskStatusDataList.Count.ToString() + "' decimalPrecision='0' areaBorderColor='FFFFFF' showValues='0' numVDivLines='5' palette='5'>";
		
		string strCategory										= "<categories>";
		string strSeriesNotStarted								= "<dataset seriesName='Not Started' color='999999'>";
		string strSeriesInProgress								= "<dataset seriesName='In Progress' color='0099FF'>";
		string strSeriesCompleted								= "<dataset seriesName='Completed' color='006F00'>";
		string strSeriesDeferred								= "<dataset seriesName='Deferred' color='FF66CC'>";
		string strSeriesWaiting									= "<dataset seriesName='Waiting' color='FF0000'>";

		// Keeps the per-index pairing: the category and the five sets for a row are all appended
		// in the same pass.
		for (int i=0; i < TaskStatusDataList.Count; i++)
		{
			TaskItem						= (_TaskStatus) TaskStatusDataList[i];
			strCategory							= strCategory+"<category name='" + System.Security.SecurityElement.Escape(TaskItem.UserName) + "' />";

			strSeriesNotStarted					= strSeriesNotStarted+"<set value='" + TaskItem.NotStarted.ToString() + "' />";
			strSeriesInProgress					= strSeriesInProgress+"<set value='" + TaskItem.InProgress.ToString() + "' />";
			strSeriesCompleted					= strSeriesCompleted+"<set value='" + TaskItem.Completed.ToString() + "' />";
			strSeriesDeferred					= strSeriesDeferred+"<set value='" + TaskItem.Deferred.ToString() + "' />";
			strSeriesWaiting					= strSeriesWaiting+"<set value='" + TaskItem.Waiting.ToString() + "' />";
			
		}

		//Close <categories> and <dataset> elements
		strCategory				= strCategory + "</categories>";
		// All five datasets are closed before being joined, so each stays self-contained within
		// the graph element.
		strSeriesNotStarted		= strSeriesNotStarted + "</dataset>";
		strSeriesInProgress		= strSeriesInProgress + "</dataset>";
		strSeriesCompleted		= strSeriesCompleted + "</dataset>";
		strSeriesDeferred		= strSeriesDeferred + "</dataset>";
		strSeriesWaiting		= strSeriesWaiting + "</dataset>";

		//Assemble the entire XML now
		strXML					= strXML + strCategory;
		
		strXML					= strXML + strSeriesNotStarted;
		strXML					= strXML + strSeriesInProgress;
		strXML					= strXML + strSeriesCompleted;
		strXML					= strXML + strSeriesDeferred;
		strXML					= strXML + strSeriesWaiting;
		
		// Close <graph> element
		strXML					= strXML + "</graph>";

		//Create the chart - Stacked Column 3D Chart with data from strXML variable using dataXML method	

		return FusionCharts.RenderChart("../FusionCharts/FCF_StackedColumn3D.swf", "", strXML, "productSales", "450", "300", false, false);					
	}	


	/// <summary>
	/// Same cast as on the other pages: the request's profile as DefaultProfile, throwing if it is
	/// another type.
	/// </summary>
	protected new System.Web.Profile.DefaultProfile Profile
	{
		get
		{
			return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
		}
	}

	/// <summary>
	/// Passes through the HttpApplication handling the request.
	/// </summary>
	protected System.Web.HttpApplication ApplicationInstance
	{
		get
		{
			return this.Context.ApplicationInstance;
		}
	}

	/// <summary>
	/// One task row; the field order matches the dataset order used when the XML is assembled.
	/// </summary>
	struct _TaskStatus 
	{
		public string UserName;
		public int NotStarted;
		public int InProgress;
		public int Completed;
		public int Deferred;
		public int Waiting;
	}
	
}
