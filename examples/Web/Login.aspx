<%@ Page Language="C#" MasterPageFile="~/Default.master" Inherits="RenlaRa.Demo.Web.Login" %>
<asp:Content ContentPlaceHolderID="main" runat="server">
  <asp:Label ID="lblUnauthorized" runat="server" CssClass="error" Visible="false" Text="Please log in first." />
  <rr:FrameWindow ID="frmLogin" runat="server" Title="Log in">
    <rr:WRow>
      <rr:WCell>Decorator</rr:WCell>
      <rr:WCell><asp:DropDownList ID="cmbDecorator" runat="server"><asp:ListItem>Xcode</asp:ListItem><asp:ListItem>RSP</asp:ListItem></asp:DropDownList></rr:WCell>
      <rr:WCell><asp:Button ID="btnLogin" runat="server" Text="Log in as Guest" OnClick="btnLogin_Click" /></rr:WCell>
    </rr:WRow>
  </rr:FrameWindow>
</asp:Content>
