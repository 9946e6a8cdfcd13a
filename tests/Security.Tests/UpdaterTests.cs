/*
 * Checks the Updater path that changes ServerManager.Users directly. Each test uses its own user
 * codes, because the static dictionary keeps entries from earlier tests. The assembly attribute
 * disables parallel runs, since these tests and HttpUpdaterTests share that dictionary and
 * appSettings. NewUser builds a valid user whose UserID is derived from its code, and
 * HttpUpdaterTests reuses it.
 */
using System.Collections.Generic;
using VALRELIO.Org.ObjectUpdateInterface;
using VALRELIO.Services.Identification.IdException;
using VALRELIO.Services.Identification.Server.Manager;
using VALRELIO.Services.Identification.UpdateDataSource;
using Xunit;

// 各测试共用 ServerManager.Users 与 appSettings，不并行运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// 本地方式更新的测试
    /// </summary>
    public class UpdaterTests
    {
        /// <summary>
        /// 构造一个用户
        /// </summary>
        internal static OrgUser NewUser(string userCode, string userName)
        {
            // Example: NewUser("add1", ...) gives UserID "id-add1", which the assertions below
            // check.
            return new OrgUser { UserCode = userCode, UserName = userName, UserID = "id-" + userCode };
        }

        [Fact]
        public void AddUserStoresUserWithDetails()
        {
            OrgUser user = NewUser("add1", "张三");
            user.UserDetails.Add("Email", "add1@example.com");

            // The stored IUserData keeps details in a SerializableDictionary. The Email value
            // coming through therefore shows that AddUser carries the entries over from OrgUser's
            // plain Dictionary.
            new Updater().AddUser(user);

            Assert.Equal("张三", ServerManager.Users["add1"].UserName);
            Assert.Equal("id-add1", ServerManager.Users["add1"].UserID);
            Assert.Equal("add1@example.com", ServerManager.Users["add1"].UserDetails["Email"]);
        }

        [Fact]
        public void AddUserListStoresEveryUser()
        {
            new Updater().AddUserList(new List<OrgUser> { NewUser("list1", "甲"), NewUser("list2", "乙") });

            Assert.Equal("甲", ServerManager.Users["list1"].UserName);
            Assert.Equal("乙", ServerManager.Users["list2"].UserName);
        }

        [Fact]
        public void UpdateUserRenamesThroughOldUserCode()
        {
            Updater updater = new Updater();
            updater.AddUser(NewUser("old1", "旧"));
            OrgUser user = NewUser("new1", "新");
            user.OldUserCode = "old1";

            // With OldUserCode old1, the entry under old1 must disappear and the user must appear
            // under new1.
            updater.UpdateUser(user);

            Assert.False(ServerManager.Users.ContainsKey("old1"));
            Assert.Equal("新", ServerManager.Users["new1"].UserName);
        }

        [Fact]
        public void UpdateUserWithoutOldUserCodeKeepsTheCode()
        {
            Updater updater = new Updater();
            updater.AddUser(NewUser("keep1", "旧"));

            // OldUserCode is left null here, and the entry is expected to be replaced under its
            // unchanged code.
            updater.UpdateUser(NewUser("keep1", "新"));

            Assert.Equal("新", ServerManager.Users["keep1"].UserName);
        }

        [Fact]
        public void RemoveUsersRemovesListedCodes()
        {
            Updater updater = new Updater();
            updater.AddUserList(new List<OrgUser> { NewUser("rm1", "甲"), NewUser("rm2", "乙") });

            updater.RemoveUsers(new List<string> { "rm1" });

            Assert.False(ServerManager.Users.ContainsKey("rm1"));
            Assert.True(ServerManager.Users.ContainsKey("rm2"));
        }

        [Fact]
        public void InputChecksThrowIdServerException()
        {
            Updater updater = new Updater();

            // Rejected inputs are a null user, an empty UserCode, an empty UserName, a missing
            // UserID and a null removal list. Each must throw IdServerException rather than a
            // framework exception.
            Assert.Throws<IdServerException>(() => updater.AddUser(null));
            Assert.Throws<IdServerException>(() => updater.AddUser(NewUser("", "甲")));
            Assert.Throws<IdServerException>(() => updater.AddUser(NewUser("bad1", "")));
            Assert.Throws<IdServerException>(() => updater.AddUser(new OrgUser { UserCode = "bad1", UserName = "甲" }));
            Assert.Throws<IdServerException>(() => updater.UpdateUser(null));
            Assert.Throws<IdServerException>(() => updater.UpdateUser(NewUser("", "甲")));
            Assert.Throws<IdServerException>(() => updater.UpdateUser(NewUser("bad1", "")));
            Assert.Throws<IdServerException>(() => updater.UpdateUser(new OrgUser { UserCode = "bad1", UserName = "甲" }));
            Assert.Throws<IdServerException>(() => updater.RemoveUsers(null));
            // None of the rejected adds or updates may leave an entry stored under bad1.
            Assert.False(ServerManager.Users.ContainsKey("bad1"));
        }
    }
}
