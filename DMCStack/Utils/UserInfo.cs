using System;

namespace DMCStack.Utils
{
    /// <summary>
    /// The user logged on to this session; names the per-user folders and the window titles.
    /// </summary>
    public class UserInfo
    {
        public static string UserName
        {
            get { return Environment.UserName; }
        }
    }
}
