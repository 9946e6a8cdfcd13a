using System.Collections.Generic;

namespace VALRELIO.Org.ObjectUpdateInterface
{
    /// <summary>
    /// 用户更新接口
    /// </summary>
    public interface IUserInterface
    {
        /// <summary>
        /// 增加用户
        /// </summary>
        void AddUser(OrgUser user);

        /// <summary>
        /// 根据用户账户，删除用户信息
        /// </summary>
        void RemoveUsers(List<string> userCodeList);

        /// <summary>
        /// 更新用户信息
        /// </summary>
        void UpdateUser(OrgUser user);

        /// <summary>
        /// 批量增加用户信息
        /// </summary>
        void AddUserList(List<OrgUser> userList);
    }
}
