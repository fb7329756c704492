<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Search.GlobalCodeDefinition" %>
