/*
 * Runs the organisation update API from start to finish. An optional first argument is stored as
 * the update URL setting before the Updater is built. Users are then added one at a time and as a
 * list, one is renamed, one is removed and an invalid add is caught. Finally, whatever
 * ServerManager.Users holds is printed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using VALRELIO.Org.ObjectUpdateInterface;
using VALRELIO.Services.Identification.IdException;
using VALRELIO.Services.Identification.Server.Manager;
using VALRELIO.Services.Identification.UpdateDataSource;
using VALRELIO.Services.Identification.User;

// 组织机构系统的用法：通过 Updater 推送用户变更；可选的第一个参数为更新地址，如同 app.config 中的配置
if (args.Length > 0)
{
    ConfigurationManager.AppSettings.Set("VALRELIO.Services.Identification.Server.UpdateDataSourceUrl", args[0]);
}
Updater updater = new Updater();

OrgUser zhang = new OrgUser { UserCode = "zhangsan", UserName = "张三", UserID = "1" };
zhang.UserDetails.Add("Email", "zhangsan@example.com");
updater.AddUser(zhang);

updater.AddUserList(new List<OrgUser>
{
    new OrgUser { UserCode = "lisi", UserName = "李四", UserID = "2" },
    new OrgUser { UserCode = "wangwu", UserName = "王五", UserID = "3" }
});

zhang.OldUserCode = "zhangsan";
zhang.UserCode = "zhangsan2";
updater.UpdateUser(zhang);

updater.RemoveUsers(new List<string> { "wangwu" });

try
{
    // An empty UserName is rejected with IdServerException, so the message is printed and this
    // user is not stored.
    updater.AddUser(new OrgUser { UserCode = "zhaoliu", UserName = "", UserID = "4" });
}
catch (IdServerException ex)
{
    Console.WriteLine(ex.Message);
}

foreach (IUserData user in ServerManager.Users.Values)
{
    Console.WriteLine("{0} {1} {2} {3}", user.UserCode, user.UserID, user.UserName, string.Join(";", user.UserDetails));
}
