namespace VALRELIO.Services.Identification.User
{
    /// <summary>
    /// 用户数据
    /// </summary>
    public class UserData : IUserData
    {
        /// <summary>
        /// 用户账户
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 用户标识
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 原用户账户
        /// </summary>
        public string OldUserCode { get; set; }

        /// <summary>
        /// 用户详细信息
        /// </summary>
        public SerializableDictionary<string, string> UserDetails { get; set; }
    }
}
