<%@ Page Language="C#" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="EPiServer.DataAbstraction" %>
<%@ Import Namespace="ImageStoreNET.CMS.Data" %>
<%@ Import Namespace="ImageStoreNET.Classes.Data" %>
<%@ Import Namespace="ImageStoreNET.Classes.Util" %>
<%@ Import Namespace="ImageStoreNET.Developer" %>
<%@ Import Namespace="ImageStoreNET.Developer.Core" %>
<script runat="server">
    // The image bank's side of the example site: images brought into the bank through its data layer (the
    // same calls its import makes), the album tree and categories, the site's users and roles as the image
    // bank's security adapter sees them, and the scheduled jobs the module registered.
    DataFactory Bank { get { return DataFactory.Instance; } }
    string message = "";

    void Upload_Click(object sender, EventArgs e)
    {
        if (!upload.HasFile) { message = "Choose a file."; return; }
        int albumId = Bank.RootAlbum.Id;
        if (album.Text.Trim().Length > 0)
        {
            Album found = Bank.RootAlbum.ChildAlbums.Find(delegate(Album a) { return a.Name == album.Text.Trim(); });
            if (found == null)
            {
                found = new Album(album.Text.Trim(), 0);
                found.ParentAlbumId = albumId;
                Bank.UpdateAlbum(found);
            }
            albumId = found.Id;
        }
        string stored = Se.AlteTec.IO.IOUtil.RandomizeFilename(20) + Path.GetExtension(upload.FileName);
        upload.SaveAs(Path.Combine(Bank.ImageFolder.FullName, stored));
        IVDataEventHandler added = delegate(object source, IVDataEventArgs args) { message += "AfterAddFile raised for image " + args.Id + ". "; };
        IVDataFactory.AfterAddFileEvent += added;
        int id;
        try { id = Bank.ImportFileIntoDatabase(stored, Path.GetFileName(upload.FileName), DateTime.Now, albumId); }
        finally { IVDataFactory.AfterAddFileEvent -= added; }
        if (category.Text.Trim().Length > 0)
        {
            if (!HasCategory(Bank.Categories, category.Text.Trim())) Bank.UpdateCategory(-1, category.Text.Trim());
            CategoryList categories = new CategoryList();
            foreach (Category c in Bank.Categories) if (c.Name == category.Text.Trim()) categories.Add(c);
            Bank.UpdateImageCategories(id, categories);
        }
        if (caption.Text.Trim().Length > 0)
        {
            MetaData field = null;
            foreach (MetaData m in Bank.MetaData) if (m.Name == "Caption") field = m;
            if (field == null)
            {
                field = new MetaData(-1, "Caption", "", false, false, true, false, false, 1, -1);
                Bank.UpdateMetaData(field);
            }
            MetaDataList values = new MetaDataList();
            MetaData value = field.Copy();
            value.Value = caption.Text.Trim();
            values.Add(value);
            Bank.UpdateImageMetadata(id, values);
        }
        message += "Image " + id + " is in the image bank.";
    }

    static bool HasCategory(CategoryList list, string name)
    {
        foreach (Category c in list) if (c.Name == name) return true;
        return false;
    }

    void AddUser_Click(object sender, EventArgs e)
    {
        MembershipCreateStatus status;
        Membership.CreateUser(userName.Text, password.Text, email.Text, null, null, true, out status);
        message = "New user: " + status + ".";
        if (status == MembershipCreateStatus.Success && role.Text.Trim().Length > 0)
        {
            if (!Roles.RoleExists(role.Text.Trim())) Roles.CreateRole(role.Text.Trim());
            Roles.AddUserToRole(userName.Text, role.Text.Trim());
        }
    }

    void SignIn_Click(object sender, EventArgs e)
    {
        if (Membership.ValidateUser(userName.Text, password.Text))
        {
            FormsAuthentication.SetAuthCookie(userName.Text, false);
            Response.Redirect("Bank.aspx");
        }
        message = "Wrong user name or password.";
    }

    void SignOut_Click(object sender, EventArgs e)
    {
        FormsAuthentication.SignOut();
        Response.Redirect("Bank.aspx");
    }

    /// <summary>The images in the bank: ids are given out in order from 1.</summary>
    List<DataObject> Images()
    {
        List<DataObject> images = new List<DataObject>();
        for (int id = 1; ; id++)
        {
            DataObject image;
            Bank.GetDataObject(id, out image);
            if (image == null) return images;
            images.Add(image);
        }
    }

    static string Url(int id)
    {
        UrlBuilder url = new UrlBuilder();
        url.Id = id;
        return url.ToString();
    }

    static string Names(UserList users)
    {
        List<string> names = new List<string>();
        foreach (User user in users) names.Add(user == null ? "(none)" : user.Name + (user.IsUser ? "" : " (role)"));
        return HttpUtility.HtmlEncode(string.Join(", ", names.ToArray()));
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        images.DataSource = Images();
        images.DataBind();
        albums.DataBind();
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Image bank</title></head>
<body>
<p><a href="Cms.aspx">CMS pages</a> | <b>Image bank</b></p>
<form runat="server" enctype="multipart/form-data">
<p style="color:green"><%= HttpUtility.HtmlEncode(message) %></p>

<h2>Add an image</h2>
<p>File <asp:FileUpload ID="upload" runat="server" /> Album <asp:TextBox ID="album" runat="server" Columns="12" />
Category <asp:TextBox ID="category" runat="server" Columns="12" /> Caption <asp:TextBox ID="caption" runat="server" Columns="20" />
<asp:Button ID="add" runat="server" Text="Add to the image bank" OnClick="Upload_Click" /></p>

<h2>Images</h2>
<table border="1" cellpadding="3">
<tr><th>Id</th><th>Image</th><th>URL</th><th>Album and name (PageImpl)</th><th>Categories (IVCategoryList)</th><th>Caption</th></tr>
<asp:Repeater ID="images" runat="server"><ItemTemplate>
<tr><td><%# Eval("Id") %></td>
<td><img src="<%# UrlFactory.GetSmallThumbnailUrl((int)Eval("Id")) %>" height="40" /></td>
<td><%# Url((int)Eval("Id")) %></td>
<td><%# HttpUtility.HtmlEncode(Bank.IPage.GetAlbumAndName((int)Eval("Id"))) %></td>
<td><ImageStoreNET:IVCategoryList runat="server" FileId='<%# Eval("Id") %>'><ItemTemplate><%# HttpUtility.HtmlEncode(Container.DataItem.Name) %>; </ItemTemplate></ImageStoreNET:IVCategoryList></td>
<td><%# HttpUtility.HtmlEncode(((DataObject)Container.DataItem).MetaDataDefaultValue) %></td></tr>
</ItemTemplate></asp:Repeater>
</table>

<h2>Albums (IVAlbumTree)</h2>
<ImageStoreNET:IVAlbumTree ID="albums" runat="server" AlbumId="1">
<HeaderTemplate><%# Container.DataItem.Name %></HeaderTemplate>
<ItemIndentTemplate><ul></ItemIndentTemplate>
<ItemTemplate><li><a href="Bank.aspx?_ivopenalbum=<%# Container.DataItem.Id %>"><%# HttpUtility.HtmlEncode(Container.DataItem.Name) %></a></li></ItemTemplate>
<SelectedItemTemplate><li><b><%# HttpUtility.HtmlEncode(Container.DataItem.Name) %></b></li></SelectedItemTemplate>
<ItemUnindentTemplate></ul></ItemUnindentTemplate>
</ImageStoreNET:IVAlbumTree>

<h2>Users and roles</h2>
<p>User <asp:TextBox ID="userName" runat="server" Columns="10" /> Password <asp:TextBox ID="password" runat="server" TextMode="Password" Columns="10" />
E-mail <asp:TextBox ID="email" runat="server" Columns="16" /> Role <asp:TextBox ID="role" runat="server" Columns="10" />
<asp:Button ID="newUser" runat="server" Text="New user" OnClick="AddUser_Click" />
<asp:Button ID="signIn" runat="server" Text="Sign in" OnClick="SignIn_Click" />
<asp:Button ID="signOut" runat="server" Text="Sign out" OnClick="SignOut_Click" /></p>
<p>Search users by name or e-mail <asp:TextBox ID="search" runat="server" Columns="16" /> <asp:Button ID="find" runat="server" Text="Search" /></p>
<% ImageStoreNET.CMS.EPiServerInterfaces.ISecurity security = Bank.ISecurity; %>
<table border="1" cellpadding="3">
<tr><td>Current user</td><td><%= HttpUtility.HtmlEncode(security.CurrentUser().Name) %> (signed in: <%= security.IsCurrentUserAuthenticated() %>)</td></tr>
<tr><td>Roles of the current user</td><td><%= Names(security.GetUserRoles(security.CurrentUser().Name)) %></td></tr>
<tr><td>All users and roles</td><td><%= Names(security.GetAll()) %></td></tr>
<tr><td>Search result</td><td><%= search.Text.Length == 0 ? "" : Names(security.Search(UserType.User, false, search.Text.Contains("@") ? null : search.Text, null, null, search.Text.Contains("@") ? search.Text : null, null)) %></td></tr>
<tr><td>Everyone and Anonymous</td><td><%= Names(security.GetAnonymousList()) %></td></tr>
<tr><td>EPiServer Create+ licence valid</td><td><%= security.HasValidEPiCreateLicense() %></td></tr>
</table>

<h2>Scheduled jobs (the CMS's job store)</h2>
<table border="1" cellpadding="3">
<tr><th>Name</th><th>Type</th><th>Interval</th><th>Next run (ScheduledJobImpl)</th></tr>
<% foreach (ScheduledJob job in ScheduledJob.List()) { Guid id = Bank.IScheduledJob.GetJobId("Execute", job.TypeName, job.AssemblyName); %>
<tr><td><%= HttpUtility.HtmlEncode(job.Name) %></td><td><%= job.TypeName %></td><td><%= job.IntervalLength %> <%= job.IntervalType %></td>
<td><%= id == Guid.Empty ? "" : Bank.IScheduledJob.NextExecution(id).ToString("yyyy-MM-dd HH:mm") %></td></tr>
<% } %>
</table>
</form>
</body>
</html>
