// 替身（stand-in）：代替认证服务器的更新地址，接收 HttpUpdateUserDataSource 发来的请求，
// 通过本项目的 Updater 在本地应用（本程序不设置地址），再打印用户。用法：UpdateServer http://127.0.0.1:8085/update/
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using VALRELIO.Org.ObjectUpdateInterface;
using VALRELIO.Services.Identification.Server.Identify;
using VALRELIO.Services.Identification.Server.Manager;
using VALRELIO.Services.Identification.UpdateDataSource;
using VALRELIO.Services.Identification.User;

HttpListener listener = new HttpListener();
listener.Prefixes.Add(args[0]);
listener.Start();
Console.WriteLine("Listening on " + args[0]);
Updater updater = new Updater();
while (true)
{
    HttpListenerContext context = listener.GetContext();
    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
    string xml = HttpUtility.ParseQueryString(body)["data"];
    XmlDocument doc = new XmlDocument();
    doc.LoadXml(xml);
    RequestCommand command = (RequestCommand)int.Parse(doc.DocumentElement.GetAttribute("command"));
    if (command == RequestCommand.Remove)
    {
        updater.RemoveUsers(new List<string>(doc.DocumentElement.InnerText.Split(',')));
    }
    else
    {
        Request request = (Request)new XmlSerializer(typeof(Request)).Deserialize(new StringReader(xml));
        List<OrgUser> users = request.ListUserData.ConvertAll(userData => new OrgUser
        {
            UserCode = userData.UserCode,
            UserID = userData.UserID,
            UserName = userData.UserName,
            OldUserCode = userData.OldUserCode,
            UserDetails = new Dictionary<string, string>(userData.UserDetails)
        });
        if (command == RequestCommand.Add)
        {
            updater.AddUserList(users);
        }
        else
        {
            users.ForEach(updater.UpdateUser);
        }
    }

    Console.WriteLine(command);
    foreach (IUserData user in ServerManager.Users.Values)
    {
        Console.WriteLine("{0} {1} {2} {3}", user.UserCode, user.UserID, user.UserName, string.Join(";", user.UserDetails));
    }
    context.Response.Close();
}
