using System;

namespace VALRELIO.Services.Identification.IdException
{
    /// <summary>
    /// 认证服务器异常
    /// </summary>
    public class IdServerException : Exception
    {
        /// <summary>
        /// 以错误码与信息构造异常
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="message">错误信息</param>
        public IdServerException(string errorCode, string message)
            : base(errorCode + ": " + message)
        {
        }
    }
}
