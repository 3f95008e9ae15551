<%@ WebService Language="C#" Class="RemitWCFService.RemitWebService" %>
