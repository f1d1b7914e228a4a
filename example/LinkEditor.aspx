<%@ Page Language="C#" %>
<%@ Import Namespace="DradeRa.Edit.Beldavia.DradeRa" %>
<%@ Import Namespace="QuasaRoLinkEditorPlugin" %>
<html>
<head><title>Link editor plug-ins</title></head>
<body>
<form method="get" action="LinkEditor.aspx">
  URL <input type="text" name="url" size="80" value="<%= Server.HtmlEncode(Request.QueryString["url"]) %>" /> <input type="submit" value="Show" />
</form>
<%
// The CMS's link-editor dialog's part: it creates each plug-in, hands it the link's URL and writes out what the contract
// gives; below, the same as text.
IBeldaviaLinkEditorPlugin[] plugins = { new LinkEditorInformationPlugin(), new LinkEditorTargetPlugin() };
foreach (IBeldaviaLinkEditorPlugin plugin in plugins) {
  bool valid = plugin.ValidateURL(Request.QueryString["url"]);
  Response.Write("<h3>" + Server.HtmlEncode(plugin.UniquePluginName + ": " + plugin.ShortDescription + " (" + plugin.PluginType + ", " + plugin.TargetArea + "), "
    + (valid ? "an image-bank URL" : "not an image-bank URL")) + "</h3>\n");
  Response.Write(plugin.ControlButton + " <input type='text' readonly size='40' id='" + plugin.DisplayValueID + "' value=\"" + Server.HtmlEncode(plugin.DisplayValue) + "\" />\n");
  Response.Write(plugin.CustomInvisibleHTML + plugin.CustomScripts + "<script type='text/javascript'>" + plugin.InitializingScriptCalls + "</script>\n");
}
foreach (IBeldaviaLinkEditorPlugin plugin in plugins)
  Response.Write("<h3>" + plugin.UniquePluginName + "</h3><pre>" + Server.HtmlEncode("DisplayValue: " + plugin.DisplayValue + "\nControlButton: " + plugin.ControlButton
    + "\nCustomInvisibleHTML: " + plugin.CustomInvisibleHTML + "InitializingScriptCalls: " + plugin.InitializingScriptCalls
    + "CustomScripts: " + plugin.CustomScripts) + "</pre>\n");
%>
</body>
</html>
