<%@ Control Language="C#" Inherits="RenlaRa.Demo.Web.PagerControl" %>
<span class="pager">
  Page
  <asp:Repeater ID="pages" runat="server" OnItemCommand="pages_ItemCommand">
    <ItemTemplate><asp:LinkButton ID="lnkPage" runat="server" CommandName="Page" CommandArgument='<%# Container.DataItem %>' Text='<%# Container.DataItem %>' /></ItemTemplate>
  </asp:Repeater>
  of <asp:Label ID="lblTotalPages" runat="server" /> (<asp:Label ID="lblTotalRecords" runat="server" /> records), page size
  <asp:DropDownList ID="cmbPageSize" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbPageSize_SelectedIndexChanged" />
</span>
