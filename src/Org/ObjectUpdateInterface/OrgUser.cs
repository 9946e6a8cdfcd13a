using System.Collections.Generic;

namespace VALRELIO.Org.ObjectUpdateInterface
{
    /// <summary>
    /// 组织机构用户
    /// </summary>
    public class OrgUser
    {
        /// <summary>
        /// 用户账户
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 用户标识
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 原用户账户
        /// </summary>
        public string OldUserCode { get; set; }

        /// <summary>
        /// 用户详细信息
        /// </summary>
        public Dictionary<string, string> UserDetails { get; set; } = new Dictionary<string, string>();
    }
}
