<%@ Application Language="C#" CodeBehind="Global.asax.cs" Inherits="gallenex.Global" %>
