using System;
using System.Collections;

namespace ImageStoreNET.CMS.Data
{
    /// <summary>
    /// A user or a role (group) of the CMS, as the image bank sees it; the name carries the user prefix.
    /// </summary>
    [Serializable]
    public class User
    {
        protected string _name;
        protected string _email;
        protected bool _isUser;

        public string Name { get { return _name; } }
        public bool IsUser { get { return _isUser; } }
    }

    public enum UserType
    {
        User,
        Role
    }

    [Serializable]
    public class UserList : CollectionBase
    {
        public User this[int index]
        {
            get { return (User)List[index]; }
        }

        public int Add(User user)
        {
            return List.Add(user);
        }

        public void AddRange(UserList users)
        {
            InnerList.AddRange(users);
        }

        /// <summary>
        /// Whether a user or role of that name is in the list.
        /// </summary>
        public bool Contains(string name)
        {
            foreach (User user in List)
            {
                if (user != null && user.Name == name) return true;
            }
            return false;
        }
    }
}
