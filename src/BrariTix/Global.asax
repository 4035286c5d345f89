<%@ Application Codebehind="Global.asax.cs" Inherits="BrariTix.MvcApplication" Language="C#" %>
