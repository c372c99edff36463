<%@ Control Language="C#" AutoEventWireup="true" Inherits="FastPMOSite.ControlTemplates.FastPMOSite.FastProjectAdmin" %>
<asp:Literal ID="ProjectLiteral" runat="server" />
<br />
<asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
