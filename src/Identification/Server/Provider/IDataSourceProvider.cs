using System.Collections.Generic;
using VALRELIO.Services.Identification.User;

namespace VALRELIO.Services.Identification.Server.Provider
{
    /// <summary>
    /// 数据源提供者
    /// </summary>
    public interface IDataSourceProvider
    {
        /// <summary>
        /// 增加用户
        /// </summary>
        /// <param name="users">用户集合</param>
        /// <param name="userData">用户数据</param>
        void ProcessAddUser(Dictionary<string, IUserData> users, IUserData userData);

        /// <summary>
        /// 批量删除用户
        /// </summary>
        /// <param name="users">用户集合</param>
        /// <param name="userCodeList">用户账户列表</param>
        void ProcessRemoveUserList(Dictionary<string, IUserData> users, List<string> userCodeList);

        /// <summary>
        /// 更新用户
        /// </summary>
        /// <param name="users">用户集合</param>
        /// <param name="userData">用户数据</param>
        void ProcessUpdateUser(Dictionary<string, IUserData> users, IUserData userData);
    }
}
