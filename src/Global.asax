<%@ Application Codebehind="Global.asax.cs" Inherits="MelraDex.RapidApi.WebApiApplication" Language="C#" %>
