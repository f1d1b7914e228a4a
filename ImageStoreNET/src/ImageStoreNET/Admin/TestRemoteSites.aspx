<%@ Page Language="C#" AutoEventWireup="true" Inherits="ImageStoreNET.Admin.TestRemoteSites" %>
<!DOCTYPE html>
<html>
<head>
    <title>Test remote sites</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Test remote sites</h1>
        <asp:Label ID="OutuptLabel" runat="server" />
    </form>
</body>
</html>
