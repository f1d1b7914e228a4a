<%@ Page Language="C#" %>
<%@ Import Namespace="WebSupergoo.ABCUpload5" %>
<html>
<head><title>Upload example</title></head>
<body>
<form method="post" enctype="multipart/form-data" action="Default.aspx?UploadID=<%= Progress.UniqueID() %>">
  <input type="file" name="file" /> <input type="submit" value="Upload" />
</form>
<pre><%
if (Request.HttpMethod == "POST") {
  // The module opened a progress session for the upload id of the query.
  Response.Write(Server.HtmlEncode("Upload sessions: " + String.Join(" ", Array.ConvertAll(Progress.IDs, i => i.ToString()))) + "\n");
  Upload upload = new Upload();
  Response.Write("Files in the request: " + upload.Files.Count + "\n");
  upload.Dispose();
  try {
    Progress progress = new Progress(Request.QueryString["UploadID"]);
    Response.Write(Server.HtmlEncode("Progress " + progress.PercentDone + "%, note: " + progress.Note) + "\n");
  } catch (Exception ex) {
    Response.Write(Server.HtmlEncode("Progress refused: " + ex.Message) + "\n");
  }
}
%></pre>
</body>
</html>
