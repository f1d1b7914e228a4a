<%@ WebService Language="C#" Class="ImageStoreNET.WS.AuthenticationService, ImageStoreNET" %>
