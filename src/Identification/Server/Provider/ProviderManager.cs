/*
 * Holds the data source providers by name. The constructor registers a MemoryDataSourceProvider
 * under the key Memory, and ServerManager keeps one instance in a static property.
 */
using System.Collections.Generic;

namespace VALRELIO.Services.Identification.Server.Provider
{
    /// <summary>
    /// 提供者管理
    /// </summary>
    public class ProviderManager
    {
        /// <summary>
        /// 构造时注册内存数据源提供者
        /// </summary>
        public ProviderManager()
        {
            DataSourceProviderList.Add("Memory", new MemoryDataSourceProvider());
        }

        /// <summary>
        /// 数据源提供者列表
        /// </summary>
        public Dictionary<string, IDataSourceProvider> DataSourceProviderList { get; } = new Dictionary<string, IDataSourceProvider>();
    }
}
