<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="EPiServer.Core" %>
<%@ Import Namespace="EPiServer.Enterprise" %>
<script runat="server">
    // The CMS's export and import in the example site: the CMS stand-in's DataExporter writes the ticked pages
    // into a package that the browser downloads, and its DataImporter creates the pages of an uploaded package
    // under the root page. The image bank's module handles their property events (image files and records).
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (IsPostBack)
            return;
        foreach (PageData page in EPiServer.DataFactory.Instance.GetChildren(new PageReference(1)))
            pages.Items.Add(new ListItem(page.PageLink.ID + ": " + (page.PageName ?? "(no name)"), page.PageLink.ID.ToString()));
    }

    void Export_Click(object sender, EventArgs e)
    {
        List<PageReference> links = new List<PageReference>();
        foreach (ListItem item in pages.Items)
        {
            if (item.Selected)
                links.Add(new PageReference(int.Parse(item.Value)));
        }
        MemoryStream package = new MemoryStream();
        new DataExporter().Export(package, links);
        Response.ContentType = "application/octet-stream";
        Response.AddHeader("Content-Disposition", "attachment; filename=\"ExportedFile.episerverdata\"");
        Response.BinaryWrite(package.ToArray());
        Response.End();
    }

    void Import_Click(object sender, EventArgs e)
    {
        if (!upload.HasFile)
        {
            result.Text = "Choose a package to import.";
            return;
        }
        result.Text = "Imported pages:";
        foreach (PageReference link in new DataImporter(upload.PostedFile.InputStream).Import(new PageReference(1)))
            result.Text += " <a href=\"Cms.aspx?id=" + link.ID + "\">" + link.ID + "</a>";
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Export and import</title></head>
<body>
<p><a href="Cms.aspx">CMS pages</a> | <a href="Bank.aspx">Image bank</a> | <b>Export and import</b></p>
<form runat="server" enctype="multipart/form-data">
<h2>Export pages</h2>
<asp:CheckBoxList ID="pages" runat="server" />
<p><asp:Button ID="export" runat="server" Text="Export" OnClick="Export_Click" /></p>
<h2>Import a package</h2>
<p><asp:FileUpload ID="upload" runat="server" /> <asp:Button ID="import" runat="server" Text="Import" OnClick="Import_Click" /></p>
<p><asp:Literal ID="result" runat="server" /></p>
</form>
</body>
</html>
