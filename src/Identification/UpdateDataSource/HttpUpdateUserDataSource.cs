/*
 * Validates user changes and forwards them either to the in-process data source providers or, when
 * an update URL is configured in the app settings, to a remote endpoint over HTTP. Updater chooses
 * one backend once, in its constructor, then checks required fields before delegating each call.
 * The HTTP backend turns users into a Request object, serializes it to XML and posts it as the
 * form field "data"; removals send a hand-built XML element instead. The local backend copies each
 * OrgUser into a UserData and passes it to every registered provider together with the shared
 * ServerManager.Users collection.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using VALRELIO.Org.ObjectUpdateInterface;
using VALRELIO.Services.Identification.IdException;
using VALRELIO.Services.Identification.Server.Identify;
using VALRELIO.Services.Identification.Server.Manager;
using VALRELIO.Services.Identification.Server.Provider;
using VALRELIO.Services.Identification.User;

namespace VALRELIO.Services.Identification.UpdateDataSource
{
    /// <summary>
    /// 更新操作
    /// </summary>
    public class Updater : IUserInterface
    {
        /// <summary>
        /// Backend chosen by the constructor; every interface call is delegated to it.
        /// </summary>
        IUserInterface _instance = null;

        public Updater()
        {
            // Read only here, so a change to the setting takes effect for Updater instances
            // created afterwards.
            string strUrl = ConfigurationManager.AppSettings["VALRELIO.Services.Identification.Server.UpdateDataSourceUrl"];

            //如果服务器端地址未配置，则使用本地更新
            if (string.IsNullOrEmpty(strUrl))
            {
                _instance = new LocalUpdateUserDataSource();
            }
            else //否则指向远端
            {
                _instance = new HttpUpdateUserDataSource();
            }
        }

        #region IUserInterface 成员
        /// <summary>
        /// 增加用户
        /// </summary>
        /// <param name="user">用户对象</param>
        public void AddUser(OrgUser user)
        {
            if (user == null)
            {
                throw new IdServerException("000005$IS_NOT_NULL", "VALRELIO.Services.Identification.UpdateDataSource.Updater.AddUser(),user 参数");
            }

            // Account code, name and ID must all be non-empty before the user reaches either
            // backend.
            if (string.IsNullOrEmpty(user.UserCode))
            {
                throw new IdServerException("000005$IS_NOT_NULL", "VALRELIO.Services.Identification.UpdateDataSource.Updater.AddUser(),user.UserCode");
            }

            if (string.IsNullOrEmpty(user.UserName))
            {
                throw new IdServerException("000005$IS_NOT_NULL", "VALRELIO.Services.Identification.UpdateDataSource.Updater.UpdateUser(),user.UserName");
            }

            if (string.IsNullOrEmpty(user.UserID))
            {
                throw new IdServerException("000005$IS_NOT_NULL", "VALRELIO.Services.Identification.UpdateDataSource.Updater.AddUser(),user.UserID");
            }

            _instance.AddUser(user);
        }

        /// <summary>
        /// 根据用户账户，删除用户信息
        /// </summary>
        /// <param name="userCodeList">用户账户列表</param>
        public void RemoveUsers(List<string> userCodeList)
        {
            // An empty list passes this check; the HTTP backend then fails when it builds the
            // comma-joined code list.
            if (userCodeList == null)
            {
                throw new IdServerException("000005$IS_NOT_NULL", "VALRELIO.Services.Identification.UpdateDataSource.Updater.RemoveUsers(),userCodeList 参数");
            }
            _instance.RemoveUsers(userCodeList);
        }

        /// <summary>
        /// 更新用户信息
        /// </summary>
        /// <param name="user">用户对象</param>        
        public void UpdateUser(OrgUser user)
        {

            if (user == null)
            {
                throw new IdServerException("000005$IS_NOT_NULL", "VALRELIO.Services.Identification.UpdateDataSource.Updater.UpdateUser(),user 参数");
            }
            // Defaulting to the current code means "account code unchanged". This runs before the
            // UserCode check, so if both are empty the exception is still thrown from the next
            // check.
            if (string.IsNullOrEmpty(user.OldUserCode))
            {
                user.OldUserCode = user.UserCode;
            }
            if (string.IsNullOrEmpty(user.UserCode))
            {
                throw new IdServerException("000005$IS_NOT_NULL", "VALRELIO.Services.Identification.UpdateDataSource.Updater.UpdateUser(),user.UserCode");
            }

            if (string.IsNullOrEmpty(user.UserName))
            {
                throw new IdServerException("000005$IS_NOT_NULL", "VALRELIO.Services.Identification.UpdateDataSource.Updater.UpdateUser(),user.UserName");
            }

            if (string.IsNullOrEmpty(user.UserID))
            {
                throw new IdServerException("000005$IS_NOT_NULL", "VALRELIO.Services.Identification.UpdateDataSource.Updater.UpdateUser(),user.UserID");
            }
            _instance.UpdateUser(user);
        }

        #endregion

        /// <summary>
        /// 批量 增加用户信息
        /// </summary>
        /// <param name="userList">用户列表</param>
        public void AddUserList(List<OrgUser> userList)
        {
            // Unlike AddUser, no null or field checks are done here; each user goes to the backend
            // as given.
            _instance.AddUserList(userList);
        }
    }

    /// <summary>
    /// HTTP方式更新用户与角色数据源对象
    /// </summary>
    class HttpUpdateUserDataSource : IUserInterface
    {
        #region IUserInterface 成员
        /// <summary>
        /// 增加一个用户
        /// </summary>
        /// <param name="user">用户对象</param>
        public void AddUser(OrgUser user)
        {
            // Wraps the single user in a one-item list so adds, updates and batch adds share the
            // same serialization path.
            List<OrgUser> userList = new List<OrgUser>();
            userList.Add(user);
            StringBuilder xmlData = SerializerListOrgUser(userList, RequestCommand.Add);
            HttpClientRequest(xmlData.ToString());
        }


        /// <summary>
        /// 根据用户账户，删除用户信息
        /// </summary>
        /// <param name="userCodeList">用户账户列表</param>
        public void RemoveUsers(List<string> userCodeList)
        {
            // Builds a request element whose command attribute holds the numeric Remove value. The
            // placeholder space is replaced by InnerText below.
            string xml = string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?><request command=""{0}""> </request>",
                 (int)RequestCommand.Remove);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            StringBuilder sb = new StringBuilder();
            userCodeList.ForEach(userCode =>
            {
                // Every code gets a leading comma, so ["a","b"] builds ",a,b" and Substring(1)
                // trims it to "a,b". For an empty list the string is empty and Substring(1) throws
                // ArgumentOutOfRangeException before any request is sent.
                sb.Append("," + userCode);
            });

            // InnerText escapes XML special characters in the codes, so they can't change the
            // element structure.
            doc.DocumentElement.InnerText = sb.ToString().Substring(1);
            HttpClientRequest(doc.InnerXml);
        }


        /// <summary>
        /// 更新用户信息
        /// </summary>
        /// <param name="user">用户对象</param>        
        public void UpdateUser(OrgUser user)
        {
            List<OrgUser> userList = new List<OrgUser>();
            userList.Add(user);
            StringBuilder xmlData = SerializerListOrgUser(userList, RequestCommand.Update);
            HttpClientRequest(xmlData.ToString());
        }

        /// <summary>
        /// 序列化 List< OrgUser> 为Xml字符串
        /// </summary>
        /// <param name="userList"></param>
        /// <returns></returns>
        private static StringBuilder SerializerListOrgUser(List<OrgUser> userList, RequestCommand commandType)
        {
            // Copies only the account code, ID, name, old account code and detail pairs into
            // serializable UserData objects. A user whose UserDetails is null makes the foreach
            // throw.
            List<UserData> listUserData = new List<UserData>();
            userList.ForEach(user =>
            {
                UserData userData = new UserData();
                userData.UserCode = user.UserCode;
                userData.UserID = user.UserID;
                userData.UserName = user.UserName;
                userData.OldUserCode = user.OldUserCode;
                SerializableDictionary<string, string> userDetails = new SerializableDictionary<string, string>();
                foreach (var kv in user.UserDetails)
                {

                    // Dictionary-style Add, so a duplicate key would throw. Here the keys come
                    // from a single source collection.
                    userDetails.Add(kv.Key, kv.Value);
                }
                userData.UserDetails = userDetails;
                listUserData.Add(userData);
            });


            Request request = new Request();
            request.ListUserData = listUserData;
            // TempCommand and Command share the same backing field, so this value is written as
            // the numeric command attribute.
            request.TempCommand = commandType;

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Request));
            StringBuilder strBuff = new StringBuilder();
            // The writer targets the StringBuilder, so the caller gets the XML text without a
            // stream or file.
            xmlSerializer.Serialize(XmlWriter.Create(strBuff), request);
            return strBuff;
        }

        /// <summary>
        /// HTTP方式访问
        /// </summary>
        /// <param name="strData"></param>
        private static void HttpClientRequest(string strData)
        {
            // The whole XML document is URL-encoded into one form field named "data".
            string strHttpArguments = string.Format("data={0}", WebUtility.UrlEncode(strData));

            string strUrl = ConfigurationManager.AppSettings["VALRELIO.Services.Identification.Server.UpdateDataSourceUrl"];

            // Checked on every call because this class can also be used without Updater's
            // configuration check.
            if (string.IsNullOrEmpty(strUrl))
            {
                throw new Exception("webconfig中GTP.Services.Identification.Server.UpdateDataSourceUrl未配置");
            }

            // Replaces the process-wide validation callback on each request, so it affects every
            // HTTPS call made through ServicePointManager in the process, not only this one.
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(RemoteCertificateValidationCallback);
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(strUrl);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            // The URL-encoded body is plain ASCII, so the platform default encoding gives the same
            // bytes on the usual code pages. ContentLength must equal the bytes written, or the
            // request fails.
            byte[] bitArguments = Encoding.Default.GetBytes(strHttpArguments);
            httpWebRequest.ContentLength = bitArguments.Length;
            using (Stream stream = httpWebRequest.GetRequestStream())
            {
                stream.Write(bitArguments, 0, bitArguments.Length);
            }
            // GetResponse sends the request and throws WebException for error status codes. The
            // response body is not read, and closing it releases the connection.
            httpWebRequest.GetResponse().Close();
        }

        /// <summary>
        /// 对服务器端证书进行验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        public static bool RemoteCertificateValidationCallback(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the server certificate only when the default chain and name checks reported
            // no errors.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        public void AddUserList(List<OrgUser> userList)
        {
            // Sends all users in one request using the Add command, unlike the local backend,
            // which adds them one at a time.
            StringBuilder xmlData = SerializerListOrgUser(userList, RequestCommand.Add);
            HttpClientRequest(xmlData.ToString());
        }
        #endregion


    }

    /// <summary>
    /// 本地方式更新用户与角色数据源对象
    /// </summary>
    class LocalUpdateUserDataSource : IUserInterface
    {
        #region IUserInterface 成员
        /// <summary>
        /// 增加用户
        /// </summary>
        /// <param name="user">用户对象</param>
        public void AddUser(OrgUser user)
        {
            // OldUserCode is not copied on add; only UpdateUser needs it to locate the existing
            // entry.
            IUserData userData = new UserData();
            userData.UserCode = user.UserCode;
            userData.UserID = user.UserID;
            userData.UserName = user.UserName;
            SerializableDictionary<string, string> userDetails = new SerializableDictionary<string, string>();
            foreach (var kv in user.UserDetails)
            {
                userDetails.Add(kv.Key, kv.Value);
            }
            userData.UserDetails = userDetails;

            // Each registered provider receives the same shared ServerManager.Users collection, in
            // dictionary enumeration order. An exception from one provider stops the loop, so
            // later providers are skipped.
            foreach (IDataSourceProvider item in ServerManager.Providers.DataSourceProviderList.Values)
            {
                item.ProcessAddUser(ServerManager.Users, userData);
            }
        }

        /// <summary>
        /// 批量删除用户
        /// </summary>
        /// <param name="userCodeList"></param>
        public void RemoveUsers(List<string> userCodeList)
        {
            foreach (IDataSourceProvider item in ServerManager.Providers.DataSourceProviderList.Values)
            {
                item.ProcessRemoveUserList(ServerManager.Users, userCodeList);
            }
        }

        /// <summary>
        /// 更新用户信息
        /// </summary>
        /// <param name="user">用户对象</param>        
        public void UpdateUser(OrgUser user)
        {
            IUserData userData = new UserData();
            userData.UserCode = user.UserCode;
            userData.UserID = user.UserID;
            userData.UserName = user.UserName;
            // Carries the previous account code so providers can find the existing user even when
            // UserCode is being changed.
            userData.OldUserCode = user.OldUserCode;
            SerializableDictionary<string, string> userDetails = new SerializableDictionary<string, string>();
            foreach (var kv in user.UserDetails)
            {
                userDetails.Add(kv.Key, kv.Value);
            }
            userData.UserDetails = userDetails;

            foreach (IDataSourceProvider item in ServerManager.Providers.DataSourceProviderList.Values)
            {
                item.ProcessUpdateUser(ServerManager.Users, userData);
            }
        }

        /// <summary>
        /// 增加或批量增加用户列表
        /// </summary>
        /// <param name="userList"></param>
        public void AddUserList(List<OrgUser> userList)
        {
            // Users are added one by one. If an add fails, the users before it stay added and the
            // rest are not processed.
            userList.ForEach(orgUser =>
            {
                AddUser(orgUser);
            });
        }

        #endregion

    }


    /// <summary>
    /// Root object of the XML sent by the HTTP backend, with the command as an attribute and the
    /// users as repeated elements.
    /// </summary>
    [Serializable]
    public class Request
    {
        /// <summary>
        /// Single backing store for both the typed TempCommand and the integer Command used by XML
        /// serialization.
        /// </summary>
        RequestCommand _command;

        public Request()
        {
        }

        /// <summary>
        /// Without a wrapper element, each UserData is written as a direct child of the root.
        /// </summary>
        [XmlElement]
        public List<UserData> ListUserData { get; set; }

        /// <summary>
        /// Hidden from XML because the enum would otherwise be written as its name; the integer
        /// Command is written instead.
        /// </summary>
        [XmlIgnore]
        public RequestCommand TempCommand
        {
            set
            {
                this._command = value;
            }
            get
            {
                return this._command;
            }
        }

        /// <summary>
        /// Exposes the command as its integer value in the "command" attribute, the same numeric
        /// form RemoveUsers writes by hand. On deserialization the integer is cast back without a
        /// range check.
        /// </summary>
        [XmlAttribute("command")]
        public int Command
        {
            set
            {
                this._command = (RequestCommand)value;
            }
            get
            {
                return (int)this._command;
            }
        }
    }
}
