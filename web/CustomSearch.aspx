<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Search.CustomSearch" %>
<!DOCTYPE html>
<html>
<head><title><%= HttpUtility.HtmlEncode(HeaderTitle) %></title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
