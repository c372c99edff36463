<%@ Page Language="C#" AutoEventWireup="true" Inherits="Status" %>
<html>
<head runat="server"><title>Chart</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Literal ID="FCLiteral" runat="server" />
    </form>
</body>
</html>
