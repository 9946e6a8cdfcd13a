/*
 * Checks what Updater sends when an update URL is configured. Each test runs an HttpListener on a
 * free loopback port, makes one Updater call, captures the raw request body and reads its form
 * field data. For add and update, that field deserializes to a Request whose command and users are
 * asserted; for remove, it is matched as text. The URL setting is process-wide, so Receive clears
 * it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Serialization;
using VALRELIO.Org.ObjectUpdateInterface;
using VALRELIO.Services.Identification.Server.Identify;
using VALRELIO.Services.Identification.UpdateDataSource;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// HTTP方式更新的测试，测试自身即为服务器
    /// </summary>
    public class HttpUpdaterTests
    {
        const string UrlKey = "VALRELIO.Services.Identification.Server.UpdateDataSourceUrl";

        /// <summary>
        /// 在本机空闲端口上监听，配置地址后执行操作，返回收到的请求体
        /// </summary>
        static string Receive(Action<Updater> job)
        {
            // Port 0 lets the OS choose a free port. The probe is stopped at once so HttpListener
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/update/";
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            try
            {
                // Accepting the request on a background task, started before the job runs, lets
                // the request be answered while this thread is inside the job. Only one request is
                // captured.
                Task<string> received = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    context.Response.Close();
                    return body;
                });
                ConfigurationManager.AppSettings.Set(UrlKey, url);
                job(new Updater());
                // Fails the test if no request arrives within 10 seconds, rather than blocking
                // forever.
                Assert.True(received.Wait(TimeSpan.FromSeconds(10)));
                return received.Result;
            }
            finally
            {
                // Clearing the key stops later tests, which expect updates to land in
                // ServerManager.Users, from inheriting this listener's URL.
                ConfigurationManager.AppSettings.Set(UrlKey, null);
                listener.Close();
            }
        }

        /// <summary>
        /// 按表单解析请求体，取出 data 字段
        /// </summary>
        static string ReadData(string body)
        {
            return HttpUtility.ParseQueryString(body)["data"];
        }

        /// <summary>
        /// 还原请求体中的 Request
        /// </summary>
        static Request ReadRequest(string body)
        {
            return (Request)new XmlSerializer(typeof(Request)).Deserialize(new StringReader(ReadData(body)));
        }

        [Fact]
        public void AddUserPostsAddRequest()
        {
            OrgUser user = UpdaterTests.NewUser("http1", "张三");
            // The value contains + and &, which would corrupt the form body unless encoded. The
            // assertion shows it survives encoding and ParseQueryString.
            user.UserDetails.Add("Email", "http1+R&D@example.com");

            Request request = ReadRequest(Receive(updater => updater.AddUser(user)));

            Assert.Equal(RequestCommand.Add, request.TempCommand);
            Assert.Equal("http1", request.ListUserData[0].UserCode);
            Assert.Equal("id-http1", request.ListUserData[0].UserID);
            Assert.Equal("张三", request.ListUserData[0].UserName);
            Assert.Equal("http1+R&D@example.com", request.ListUserData[0].UserDetails["Email"]);
        }

        [Fact]
        public void AddUserListPostsEveryUser()
        {
            Request request = ReadRequest(Receive(updater => updater.AddUserList(new List<OrgUser> { UpdaterTests.NewUser("http2", "甲"), UpdaterTests.NewUser("http3", "乙") })));

            Assert.Equal(RequestCommand.Add, request.TempCommand);
            // Both users travel in one request, in list order.
            Assert.Equal(new[] { "http2", "http3" }, request.ListUserData.ConvertAll(userData => userData.UserCode));
        }

        [Fact]
        public void UpdateUserPostsUpdateRequestWithOldUserCode()
        {
            OrgUser user = UpdaterTests.NewUser("http5", "新");
            user.OldUserCode = "http4";

            Request request = ReadRequest(Receive(updater => updater.UpdateUser(user)));

            Assert.Equal(RequestCommand.Update, request.TempCommand);
            Assert.Equal("http5", request.ListUserData[0].UserCode);
            Assert.Equal("http4", request.ListUserData[0].OldUserCode);
        }

        [Fact]
        public void RemoveUsersPostsRemoveRequest()
        {
            string body = Receive(updater => updater.RemoveUsers(new List<string> { "a", "b" }));

            // The remove payload is not a serialized Request. It is an XML declaration followed by
            // a request element whose command attribute is 1 (the value of RequestCommand.Remove)
            // and whose text is the codes joined by commas.
            Assert.Matches("^<\\?xml .*<request command=\"1\">a,b</request>$", ReadData(body));
        }
    }
}
