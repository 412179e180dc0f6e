<%@ Page Language="C#" Inherits="RenlaRa.Demo.Web.OrdersList" %>
<%@ Register TagPrefix="demo" TagName="Pager" Src="~/PagerControl.ascx" %>
<asp:Content ContentPlaceHolderID="main" runat="server">
  <asp:MultiView ID="mvMessage" runat="server">
    <asp:View ID="viewError" runat="server"><asp:Label ID="lblError" runat="server" CssClass="error" /></asp:View>
    <asp:View ID="viewInformation" runat="server"><asp:Label ID="lblInformation" runat="server" CssClass="information" /></asp:View>
  </asp:MultiView>
  <rr:FrameWindow ID="frmSearch" runat="server" Title="Search">
    <rr:WRow>
      <rr:WCell>Note</rr:WCell>
      <rr:WCell><asp:TextBox ID="txtNote" runat="server" /></rr:WCell>
      <rr:WCell><asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" /></rr:WCell>
    </rr:WRow>
  </rr:FrameWindow>
  <rr:Frame ID="frmOrders" runat="server" Title="Orders">
    <rr:FrameHeader>
      <rr:FCell>
        <asp:Button ID="btnExcel" runat="server" Text="Excel" CommandArgument="Excel" OnClick="btnExport_Click" />
        <asp:Button ID="btnWord" runat="server" Text="Word" CommandArgument="Word" OnClick="btnExport_Click" />
        <asp:Button ID="btnHtml" runat="server" Text="Html" CommandArgument="Html" OnClick="btnExport_Click" />
      </rr:FCell>
    </rr:FrameHeader>
    <rr:FRow>
      <rr:FCell>
        <asp:GridView ID="grid" runat="server" AutoGenerateColumns="false" ShowHeaderWhenEmpty="true" DataKeyNames="OrderId" OnSorting="grid_Sorting">
          <Columns>
            <asp:TemplateField>
              <HeaderTemplate><asp:CheckBox ID="chkSelectAll" runat="server" /></HeaderTemplate>
              <ItemTemplate><asp:CheckBox ID="chkSelect" runat="server" Delete="true" /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="#">
              <ItemTemplate><asp:Label ID="lblSerialNum" runat="server" /><asp:HiddenField ID="hdnSerialNum" runat="server" /></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
              <HeaderTemplate><asp:LinkButton ID="lnkSortOrderDate" runat="server" CommandName="Sort" CommandArgument="OrderDate" Text="Date" /></HeaderTemplate>
              <ItemTemplate><%# Eval("OrderDate", "{0:yyyy-MM-dd}") %></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
              <HeaderTemplate><asp:LinkButton ID="lnkSortCustomerName" runat="server" CommandName="Sort" CommandArgument="CustomerName" Text="Customer" /></HeaderTemplate>
              <ItemTemplate><%# Eval("CustomerName") %></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
              <HeaderTemplate><asp:LinkButton ID="lnkSortTotal" runat="server" CommandName="Sort" CommandArgument="Total" Text="Total" /></HeaderTemplate>
              <ItemTemplate><%# Eval("Total") %></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
              <HeaderTemplate><asp:LinkButton ID="lnkDeleteSelected" runat="server" CommandName="SelectedAction" CommandArgument="Delete" Text="Delete selected" /></HeaderTemplate>
              <ItemTemplate>
                <asp:ImageButton ID="btnEdit" runat="server" CommandName="EditRow" AlternateText="Edit" />
                <asp:ImageButton ID="btnDelete" runat="server" CommandName="DeleteRow" AlternateText="Delete" />
              </ItemTemplate>
            </asp:TemplateField>
          </Columns>
        </asp:GridView>
        <asp:MultiView ID="mvResult" runat="server">
          <asp:View ID="viewRecordsFound" runat="server" />
          <asp:View ID="viewNoRecodFound" runat="server"><p>No orders to show.</p></asp:View>
        </asp:MultiView>
        <demo:Pager ID="pager" runat="server" />
      </rr:FCell>
    </rr:FRow>
  </rr:Frame>
</asp:Content>
