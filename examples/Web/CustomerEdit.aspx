<%@ Page Language="C#" Inherits="RenlaRa.Demo.Web.CustomerEdit" %>
<asp:Content ContentPlaceHolderID="main" runat="server">
  <asp:MultiView ID="mvMessage" runat="server">
    <asp:View ID="viewError" runat="server"><asp:Label ID="lblError" runat="server" CssClass="error" /></asp:View>
    <asp:View ID="viewInformation" runat="server"><asp:Label ID="lblInformation" runat="server" CssClass="information" /></asp:View>
  </asp:MultiView>
  <rr:FrameWindow ID="frmCustomer" runat="server" Title="New customer">
    <rr:WRow>
      <rr:WCell>Name</rr:WCell>
      <rr:WCell><asp:TextBox ID="txtName" runat="server" /></rr:WCell>
    </rr:WRow>
    <rr:WRow>
      <rr:WCell>E-mail</rr:WCell>
      <rr:WCell><asp:TextBox ID="txtEmail" runat="server" /></rr:WCell>
    </rr:WRow>
    <rr:WRow>
      <rr:WCell>E-mail again</rr:WCell>
      <rr:WCell><asp:TextBox ID="txtEmailAgain" runat="server" /></rr:WCell>
    </rr:WRow>
    <rr:WRow>
      <rr:WCell />
      <rr:WCell><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" /></rr:WCell>
    </rr:WRow>
  </rr:FrameWindow>
  <%-- outside the frame window: the RSP decorator moves its rows, and Mono does not register moved validators again --%>
  <p>
    <rr:AWRequiredFieldValidator ID="valName" runat="server" ControlToValidate="txtName" EnableClientScript="false" Display="Dynamic" CssClass="error" Text="The name is required." />
    <rr:AWCompareValidator ID="valEmail" runat="server" ControlToValidate="txtEmailAgain" ControlToCompare="txtEmail" EnableClientScript="false" Display="Dynamic" CssClass="error" Text="The e-mail addresses differ." />
  </p>
</asp:Content>
