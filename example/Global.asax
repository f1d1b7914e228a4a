<%@ Application Language="C#" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="Mono.Data.Sqlite" %>
<script runat="server">
    // The site's user and role store (Mono's SQLite membership and role providers, see web.config) gets
    // its tables when it is new; the providers do not make them.
    void Application_Start(object sender, EventArgs e)
    {
        Directory.CreateDirectory(Server.MapPath("~/App_Data"));
        using (SqliteConnection connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["SiteUsers"].ConnectionString))
        {
            connection.Open();
            SqliteCommand command = connection.CreateCommand();
            command.CommandText =
                "CREATE TABLE IF NOT EXISTS Users (pId character(36) PRIMARY KEY, Username varchar(255) NOT NULL, ApplicationName varchar(255) NOT NULL," +
                " Email varchar(128), Comment varchar(128), Password varchar(255) NOT NULL, PasswordQuestion varchar(255), PasswordAnswer varchar(255)," +
                " IsApproved boolean, LastActivityDate datetime, LastLoginDate datetime, LastPasswordChangedDate datetime, CreationDate datetime," +
                " IsOnLine boolean, IsLockedOut boolean, LastLockedOutDate datetime, FailedPasswordAttemptCount integer, FailedPasswordAttemptWindowStart datetime," +
                " FailedPasswordAnswerAttemptCount integer, FailedPasswordAnswerAttemptWindowStart datetime, UNIQUE (Username, ApplicationName));" +
                "CREATE TABLE IF NOT EXISTS Roles (Rolename varchar(255) NOT NULL, ApplicationName varchar(255) NOT NULL, PRIMARY KEY (Rolename, ApplicationName));" +
                "CREATE TABLE IF NOT EXISTS UsersInRoles (Username varchar(255) NOT NULL, Rolename varchar(255) NOT NULL, ApplicationName varchar(255) NOT NULL," +
                " PRIMARY KEY (Username, Rolename, ApplicationName));";
            command.ExecuteNonQuery();
        }
    }
</script>
