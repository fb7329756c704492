<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Search.GenericSystemSearch" %>
<!DOCTYPE html>
<html>
<head><title><%= HttpUtility.HtmlEncode(m_Title) %></title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
