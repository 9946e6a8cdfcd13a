using System.Collections.Generic;
using VALRELIO.Services.Identification.Server.Provider;
using VALRELIO.Services.Identification.User;

namespace VALRELIO.Services.Identification.Server.Manager
{
    /// <summary>
    /// 服务器管理
    /// </summary>
    public static class ServerManager
    {
        /// <summary>
        /// 提供者管理
        /// </summary>
        public static ProviderManager Providers { get; } = new ProviderManager();

        /// <summary>
        /// 服务器用户，以用户账户为键
        /// </summary>
        public static Dictionary<string, IUserData> Users { get; } = new Dictionary<string, IUserData>();
    }
}
