/*
 * Applies user changes directly to the dictionary passed in, keyed by UserCode, with no copying or
 * validation. An add overwrites any entry with the same code, and a remove skips codes that are
 * absent. An update first drops the entry under OldUserCode and then stores the user under its
 * current code.
 */
using System.Collections.Generic;
using VALRELIO.Services.Identification.User;

namespace VALRELIO.Services.Identification.Server.Provider
{
    /// <summary>
    /// 内存数据源提供者，数据源即传入的用户集合
    /// </summary>
    public class MemoryDataSourceProvider : IDataSourceProvider
    {
        /// <summary>
        /// 增加用户
        /// </summary>
        /// <param name="users">用户集合</param>
        /// <param name="userData">用户数据</param>
        public void ProcessAddUser(Dictionary<string, IUserData> users, IUserData userData)
        {
            users[userData.UserCode] = userData;
        }

        /// <summary>
        /// 批量删除用户
        /// </summary>
        /// <param name="users">用户集合</param>
        /// <param name="userCodeList">用户账户列表</param>
        public void ProcessRemoveUserList(Dictionary<string, IUserData> users, List<string> userCodeList)
        {
            foreach (string userCode in userCodeList)
            {
                users.Remove(userCode);
            }
        }

        /// <summary>
        /// 更新用户
        /// </summary>
        /// <param name="users">用户集合</param>
        /// <param name="userData">用户数据</param>
        public void ProcessUpdateUser(Dictionary<string, IUserData> users, IUserData userData)
        {
            // Example: with OldUserCode old1 and UserCode new1, only new1 remains. When both codes
            // are equal, the same key is removed and then added back.
            users.Remove(userData.OldUserCode);
            users[userData.UserCode] = userData;
        }
    }
}
