/*
 * Builds a CMS user whose name is the security user prefix followed by the given user name; the
 * membership-user constructor also copies the e-mail. Each constructor ends in the (username,
 * isUser) constructor, which sets the name and the isUser flag.
 */
using System;
using ImageStoreNET.Classes.Data;
using Se.AlteTec;
using DataFactory=ImageStoreNET.Classes.Data.DataFactory;

namespace ImageStoreNET.EPiServer5.Data
{
    [Serializable()]
    public class UserImpl : ImageStoreNET.CMS.Data.User
    {
        #region Constructors and Destructors

        internal UserImpl(System.Web.Security.MembershipUser user) : this(user.UserName, true)
        {
            _email = user.Email;
        }

        internal UserImpl(string username, bool isUser)
        {
            _name = DataFactory.Instance.ISecurity.UserPrefix() + username;
            _isUser = isUser;
        }

        internal UserImpl(String username) : this(username, true)
        {
        }

        #endregion
    }
}
