<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" AutoEventWireup="false" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Search example</title></head>
<body>
<form id="form1" runat="server" monk="Welririx.Example.ExampleApplet">
    <h3 style="margin:4px">Search example</h3>
    <wx:EditBox ID="txtEmployee" runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.EmployeeNumber"
        LabelText="Employee number" Width="260" style="position:absolute;left:10px;top:50px" />
    <button type="button" id="btnEmployee" data-type="Rule" data-rule="FindEmployee" style="position:absolute;left:290px;top:50px">Find employee (popup)</button>
    <wx:EditBox ID="txtDepartment" runat="server" Moniker="Welririx.Resources.Department" Bind="Department.Code"
        LabelText="Department code" Width="260" style="position:absolute;left:10px;top:85px" />
    <button type="button" id="btnDepartment" data-type="Rule" data-rule="FindDepartment" style="position:absolute;left:290px;top:85px">Find department (this window)</button>
    <wx:EditBox ID="txtEmployeeKey" runat="server" Moniker="Welririx.Resources.Employee" Bind="Employee.EmployeeID"
        LabelText="Employee key" Width="260" style="position:absolute;left:10px;top:120px" />
    <button type="button" id="btnCustom" data-type="Rule" data-rule="CustomSearch" style="position:absolute;left:290px;top:120px">Custom search (popup)</button>
    <button type="button" id="btnCustomWindow" data-type="Rule" data-rule="CustomSearchWindow" style="position:absolute;left:460px;top:120px">Custom search (window)</button>
    <button type="button" id="btnCustomOptions" data-type="Rule" data-rule="CustomSearchOptions" style="position:absolute;left:290px;top:150px">Custom search (multi-select, current only)</button>
    <button type="button" id="btnCodes" data-type="Rule" data-rule="ShowCodes" style="position:absolute;left:10px;top:185px">Department codes below</button>
    <div id="codeView" style="position:absolute;left:10px;top:220px;width:640px;height:420px"></div>
</form>
</body>
</html>
