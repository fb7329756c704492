<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<%-- The example custom search: employees by number, name, status, manager flag, hire dates and agency badge. --%>
<wx:SearchGridLayout ID="layout" runat="server" SearchTitle="EmployeeSearch" Width="640" Height="470" />
<wx:EditBox ID="txtNumber" runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.EmployeeNumber"
    LabelText="Number" Width="220" style="position:absolute;left:10px;top:40px" />
<wx:EditBox ID="txtLastName" runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.Contact.Identity.LastName"
    LabelText="Last Name" Width="220" style="position:absolute;left:10px;top:70px" />
<wx:DropDownBox ID="ddStatus" runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.Status"
    ListBindEnum="Employee.Status" LabelText="Status" Width="220" style="position:absolute;left:320px;top:40px" />
<wx:CheckBox ID="chkManager" runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.IsManager"
    Text="Managers only" style="position:absolute;left:320px;top:70px" />
<wx:SearchRange ID="rngHired" runat="server" FromControlOperation=">=" ToControlOperation="<=" style="position:absolute;left:10px;top:100px">
    <wx:EditBox ID="txtHiredFrom" runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.HireDate"
        FormatType="Date" LabelText="Hired from" Width="220" style="position:absolute;left:0px;top:0px" />
    <wx:EditBox ID="txtHiredTo" runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.HireDate"
        FormatType="Date" LabelText="to" Width="150" style="position:absolute;left:310px;top:0px" />
</wx:SearchRange>
<wx:EditBox ID="txtBadge" runat="server" Moniker="Agency.Custom.EmployeeExtra" Bind="EmployeeExtra.BadgeNumber"
    LabelText="Badge" Width="220" style="position:absolute;left:10px;top:130px" />
<wx:Grid ID="Grid1" runat="server" CanSort="true" CanPage="true" OnDoubleClickRuleId="SelectRecord" KeyColumn="Employee_EmployeeID"
    style="position:absolute;left:10px;top:170px;width:620px;height:260px">
    <wx:GridColumn runat="server" ID="Employee_EmployeeID" Moniker="Welririx.Resources.Employee" Bind="Employee.EmployeeID" HideAlways="true" DataType="Integer" />
    <wx:GridColumn runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.EmployeeNumber" DisplayName="Number" />
    <wx:GridColumn runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.Contact.Identity.LastName" DisplayName="Last Name" />
    <wx:GridColumn runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.Contact.Identity.FirstName" DisplayName="First Name" />
    <wx:GridColumn runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.Status" DisplayName="Status" DataType="Enumeration" />
    <wx:GridColumn runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.IsManager" DisplayName="Manager" DataType="Boolean" />
    <wx:GridColumn runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.HireDate" DisplayName="Hired" DataType="Date" />
    <wx:GridColumn runat="server" Moniker="Agency.Custom.EmployeeExtra" Bind="EmployeeExtra.BadgeNumber" DisplayName="Badge" />
</wx:Grid>
