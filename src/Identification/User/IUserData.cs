namespace VALRELIO.Services.Identification.User
{
    /// <summary>
    /// 用户数据
    /// </summary>
    public interface IUserData
    {
        /// <summary>
        /// 用户账户
        /// </summary>
        string UserCode { get; set; }

        /// <summary>
        /// 用户标识
        /// </summary>
        string UserID { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// 原用户账户
        /// </summary>
        string OldUserCode { get; set; }

        /// <summary>
        /// 用户详细信息
        /// </summary>
        SerializableDictionary<string, string> UserDetails { get; set; }
    }
}
