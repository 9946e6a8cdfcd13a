namespace VALRELIO.Services.Identification.Server.Identify
{
    /// <summary>
    /// 请求命令
    /// </summary>
    public enum RequestCommand
    {
        /// <summary>
        /// 增加
        /// </summary>
        Add,

        /// <summary>
        /// 删除
        /// </summary>
        Remove,

        /// <summary>
        /// 更新
        /// </summary>
        Update
    }
}
