<%@ Page Language="C#" %>
<%@ Register TagPrefix="FastPMOSite" TagName="FastProjectAdmin" Src="~/_controltemplates/FastPMOSite/FastProjectAdmin.ascx" %>
<%@ Register TagPrefix="BelroVik" Namespace="FastPMOSite.BelroVikReportsViewer" Assembly="FastPMOSite" %>
<%-- The SharePoint host's page (a stand-in): the admin control and the reports viewer web part. --%>
<script runat="server">
    // As SharePoint's tool pane would: a ChartURL in the request sets the web part's property.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["ChartURL"] != null) ReportsViewer.ChartURL = Request.QueryString["ChartURL"];
    }
</script>
<html>
<head><title>Project office</title></head>
<body>
    <form id="form1" runat="server">
        <FastPMOSite:FastProjectAdmin ID="ProjectAdmin" runat="server" />
        <BelroVik:BelroVikReportsViewer ID="ReportsViewer" runat="server" ChartURL="/Charts/ChartDeliverableUserStatus.aspx" />
    </form>
</body>
</html>
