<%@ Application Codebehind="Global.asax.cs" Inherits="Agent.MvcApplication" Language="C#" %>
