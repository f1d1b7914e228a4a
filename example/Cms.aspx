<%@ Page Language="C#" Inherits="EPiServer.PageBase" ValidateRequest="false" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="EPiServer.Core" %>
<%@ Import Namespace="EPiServer.DataAccess" %>
<%@ Import Namespace="EPiServer.SpecializedProperties" %>
<%@ Import Namespace="EPiServer.Web.WebControls" %>
<%@ Import Namespace="ImageStoreNET" %>
<%@ Import Namespace="ImageStoreNET.Classes.Data" %>
<%@ Import Namespace="ImageStoreNET.Developer.WebControls" %>
<script runat="server">
    // The CMS's part in the example site: a page type with one property of each type the image bank works
    // with, and a page to create, edit, save, view and delete such pages in the CMS stand-in's page store.
    // Cms.aspx lists the pages, Cms.aspx?mode=edit makes a new one, ?id=N shows page N, ?id=N&mode=edit edits it.
    static readonly string[] Names = { "MainBody", "PageImage", "Picture", "Gallery", "File", "Files", "Link" };
    readonly List<Property> fields = new List<Property>();

    bool Editing { get { return Request["mode"] == "edit"; } }

    static PageData NewPage()
    {
        PageData page = new PageData();
        page.ParentLink = new PageReference(1);
        page.Property.Add("MainBody", new PropertyXhtmlString());
        page.Property.Add("PageImage", new PropertyImageUrl());
        page.Property.Add("Picture", new ImageType());
        page.Property.Add("Gallery", new PropertyImageList());
        page.Property.Add("File", new PropertyQuasaRoFile());
        page.Property.Add("Files", new PropertyQuasaRoFileList());
        page.Property.Add("Link", new PropertyQuasaRoURL());
        return page;
    }

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        if (CurrentPage == null && Editing)
            CurrentPage = NewPage();
        editor.Visible = CurrentPage != null;
        if (CurrentPage == null)
            return;
        // Each property's control, in edit mode or as a template shows it.
        foreach (string name in Names)
        {
            properties.Controls.Add(new LiteralControl("<tr><td valign=\"top\"><b>" + name + "</b><br/><small>" + CurrentPage.Property[name].GetType().Name + "</small></td><td>"));
            Property field = name == "Gallery" && !Editing ? new ImageListProperty() : new Property();
            field.PropertyName = name;
            field.RenderType = Editing ? RenderType.Edit : RenderType.Default;
            if (name == "Picture" && !Editing)
            {
                field.Attributes["imagewidth"] = "200";
                field.Attributes["imageformat"] = "Jpeg";
                field.Attributes["class"] = "picture";
            }
            properties.Controls.Add(field);
            fields.Add(field);
            properties.Controls.Add(new LiteralControl("</td></tr>"));
        }
        if (!IsPostBack)
            pageName.Text = CurrentPage.PageName;
    }

    void Save_Click(object sender, EventArgs e)
    {
        foreach (Property field in fields)
            field.ApplyEditChanges();
        CurrentPage.PageName = pageName.Text;
        PageReference link = EPiServer.DataFactory.Instance.Save(CurrentPage, SaveAction.Publish);
        Response.Redirect("Cms.aspx?id=" + link.ID, false);
    }

    void Delete_Click(object sender, EventArgs e)
    {
        EPiServer.DataFactory.Instance.Delete(CurrentPage.PageLink, true);
        Response.Redirect("Cms.aspx", false);
    }

    /// <summary>The image references the image bank stored for this page version.</summary>
    UsedImageList UsedImages()
    {
        UsedImageList images = new UsedImageList();
        ImageStoreNET.Classes.Data.DataFactory.Instance.GetUsedImages(CurrentPage.PageLink.ID, CurrentPage.PageLink.WorkID, images);
        return images;
    }
</script>
<!DOCTYPE html>
<html>
<head><title>CMS pages</title></head>
<body>
<p><b>CMS pages</b> | <a href="Bank.aspx">Image bank</a></p>
<form runat="server">
<% if (CurrentPage == null) { %>
<h2>Pages</h2>
<ul>
<% foreach (PageData page in EPiServer.DataFactory.Instance.GetChildren(new PageReference(1))) { %>
<li><a href="Cms.aspx?id=<%= page.PageLink.ID %>"><%= HttpUtility.HtmlEncode(page.PageName ?? "(no name)") %></a> (<a href="Cms.aspx?id=<%= page.PageLink.ID %>&amp;mode=edit">edit</a>)</li>
<% } %>
</ul>
<p><a href="Cms.aspx?mode=edit">New page</a></p>
<% } else { %>
<h2><%= Editing ? (CurrentPage.PageLink.ID > 0 ? "Edit page " + CurrentPage.PageLink.ID : "New page") : HttpUtility.HtmlEncode(CurrentPage.PageName ?? "") %></h2>
<% } %>
<asp:PlaceHolder ID="editor" runat="server">
<p style="<%= Editing ? "" : "display:none" %>">Name <asp:TextBox ID="pageName" runat="server" Columns="30" /></p>
<table border="1" cellpadding="4">
<asp:PlaceHolder ID="properties" runat="server" />
</table>
</asp:PlaceHolder>
<% if (Editing) { %>
<p><asp:Button ID="save" runat="server" Text="Save" OnClick="Save_Click" />
<asp:Button ID="delete" runat="server" Text="Delete" OnClick="Delete_Click" OnClientClick="return confirm('Delete this page?')" /></p>
<% } else if (CurrentPage != null) { %>
<p><a href="Cms.aspx?id=<%= CurrentPage.PageLink.ID %>&amp;mode=edit">Edit</a> | <a href="Cms.aspx">All pages</a></p>
<h3>Stored</h3>
<table border="1" cellpadding="3">
<tr><td>Page (PageImpl)</td><td>id <%= ImageStoreNET.Classes.Data.DataFactory.Instance.IPage.GetCurrentPageId(this) %>, version <%= ImageStoreNET.Classes.Data.DataFactory.Instance.IPage.GetWorkPageId(this) %>, File = <%= ImageStoreNET.Classes.Data.DataFactory.Instance.IPage.GetIntValue(this, "File") %></td></tr>
<% foreach (string name in Names) { %>
<tr><td><%= name %></td><td><code><%= HttpUtility.HtmlEncode(Convert.ToString(CurrentPage[name])) %></code></td></tr>
<% } %>
</table>
<h3>Images this version uses (the image bank's UsedImage rows)</h3>
<table border="1" cellpadding="3">
<tr><th>Row</th><th>Page</th><th>Version</th><th>Property</th><th>Image</th><th>URL</th></tr>
<% foreach (UsedImage used in UsedImages()) { %>
<tr><td><%= used.Id %></td><td><%= used.PageId %></td><td><%= used.WorkPageId %></td><td><%= used.PageDefinitionId %></td><td><%= used.ImageId %></td><td><%= HttpUtility.HtmlEncode(used.Url) %></td></tr>
<% } %>
</table>
<% } %>
</form>
</body>
</html>
