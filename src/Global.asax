<%@ Application Codebehind="Global.asax.cs" Inherits="ZenmeTix.MvcApplication" Language="C#" %>
