<%@ Page Language="C#" AutoEventWireup="true" Inherits="ListItemReport" %>
<html>
<head runat="server"><title>Report</title></head>
<body>
    <form id="form1" runat="server">
        Project: <asp:DropDownList ID="ddlProject" runat="server" />
        Status: <asp:DropDownList ID="ddlStatus" runat="server" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
        <asp:Repeater ID="Repeater1" runat="server" OnItemDataBound="R1_ItemDataBound">
            <ItemTemplate>
                <h3><%# Eval("WebName") %></h3>
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false">
                    <Columns>
                        <asp:BoundField DataField="ItemName" HeaderText="Title" />
                        <asp:BoundField DataField="UserName" HeaderText="Assigned To" />
                        <asp:BoundField DataField="StartDate" HeaderText="Start Date" />
                        <asp:BoundField DataField="EndDate" HeaderText="Due Date" />
                        <asp:BoundField DataField="Status" HeaderText="Status" />
                    </Columns>
                </asp:GridView>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
