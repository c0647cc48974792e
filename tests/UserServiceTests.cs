/*
 * Tests UserService lookups and password changes, and UserRelService edits of user-to-dept
 * relations: part-time, main, leader and post. It also tests UserIdentityService device names
 * taken from the certDeviceTypes section of stubs.json. Users are made through CreateUser with a
 * dept and an optional post, and later steps build on the relations earlier steps leave.
 */
using System.Linq;
using VALRELIO.Org.Action;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.WebUI.Controllers;
using Xunit;

namespace VALRELIO.Org.Tests
{
    public class UserServiceTests : OrgTestBase
    {
        private readonly UserRelService rels = new UserRelService();

        private QueryUser User(string code, long deptId, long postId = 0)
        {
            // The name is "N" plus the code; PostId 0 means no post.
            return rels.CreateUser(new UserRel { User = new User { Code = code, Name = "N" + code }, Dept = new Dept { DeptId = deptId }, PostId = postId });
        }

        private static string Codes(IWebUIPager page)
        {
            return page.Total + ":" + string.Join(",", page.Rows.Cast<QueryUser>().Select(u => u.UserCode));
        }

        [Fact]
        public void UsersAreFoundAndTheirPasswordsChanged()
        {
            long dept = Dept("财务部"), post = Dept("会计岗", dept, DeptType.岗位);
            long first = User("u1", dept).UserId, second = User("u2", dept, post).UserId;
            UserService service = new UserService();

            Assert.Equal("u1", service.GetUserByUserId(first).Code);
            Assert.Equal(second, service.GetUserByCode("u2").UserId);
            Assert.Equal(2, service.GetUsersByDeptId(dept).Length);
            Assert.Equal("u2", service.GetUsersByPostId(post).Single().Code);
            // The filter "u" matches both users, and the requested page holds u2.
            Assert.Equal("2:u2", service.GetUsersPageList("u", 1, 2, true).Total + ":" + ((User)service.GetUsersPageList("u", 1, 2, true).Rows[0]).Code);

            Assert.Equal(1, service.ChangeUserPassWord("123456", "secret", "u1"));
            // After the first change, repeating with 123456 no longer matches, so 0 is returned.
            // The reset below restores 123456.
            Assert.Equal(0, service.ChangeUserPassWord("123456", "other", "u1"));
            Assert.Equal(1, service.ResetUserPassWord(new[] { first }));
            Assert.Equal("123456", service.GetUserByUserId(first).PassWord);
        }

        [Fact]
        public void UserRelsAreEditedMovedAndRemoved()
        {
            long root = Dept("总部"), finance = Dept("财务部", root), hr = Dept("人事部", root), post = Dept("会计岗", finance, DeptType.岗位);
            QueryUser a = User("u1", finance), b = User("u2", finance, post), c = User("u3", hr);
            Assert.Equal("财务部", a.DeptName);
            // Relations get consecutive ids in creation order.
            Assert.Equal(a.UserRelId + 1, b.UserRelId);
            // Code u2, held by b, counts as taken when checked for a.
            Assert.Equal(1, rels.IsContainsUserCode(a.UserId, "u2"));
            Assert.Equal(4, rels.GetMaxUserOrder());

            // a and b already belong to 财务部, so only their two 人事部 relations are new.
            Assert.Equal(2, rels.AddUserRelsToDepts(new[] { a.UserId, b.UserId }, new[] { hr, finance }));
            Assert.Equal(1, rels.SetUserRelIsLeader(new[] { c.UserRelId }, true));
            // 人事部 now lists three users, with u3, just made leader, first.
            Assert.Equal("3:u3,u1,u2", Codes(rels.GetQueryUserByDeptIdPage(hr, 10, 1, true, 0, false)));
            Assert.Equal("2:u1,u2", Codes(rels.GetQueryUserByDeptIdPage(root, 10, 1, true, 2, true)));
            Assert.Equal("3:u1,u2,u3", Codes(rels.GetQueryUsersPage("u", 10, 1, true, true)));
            Assert.Equal("u2", rels.GetUsersByPostId(post.ToString()).Single().UserCode);
            // u2, on the 会计岗 post, is left out here but counted by GetUsersByDeptId.
            Assert.Equal("u1", rels.GetDeptUsersByDeptId(finance.ToString()).Single().UserCode);
            Assert.Equal(2, rels.GetUsersByDeptId(finance.ToString()).Length);
            Assert.Equal(finance, rels.GetUserRelByUserId(a.UserId).Dept.DeptId);

            long partTime = rels.GetUserRelByUserIdAndDeptId(a.UserId, hr).UserRelId;
            // Making a's 人事部 relation main moves the main flag off 财务部.
            Assert.Equal(1, rels.SetUserRelMainDept(new[] { partTime }));
            Assert.Equal("人事部", rels.GetQuerUserByUserId(a.UserId).Single(u => u.IsMainRel).DeptName);
            UserRel edited = rels.GetUserRelById(b.UserRelId);
            edited.User.Name = "李四";
            edited.Order = 9;
            Assert.Equal("李四:9", new[] { rels.UpdateUser(edited) }.Select(u => u.UserName + ":" + u.Order).Single());

            // Returns 9 here, the order set on b just above. Afterwards b has one relation: main
            // in 人事部, with no post.
            Assert.Equal(9, rels.ChangeUsersMainDept(new[] { b.UserRelId }, hr));
            Assert.Equal("人事部:0:True", string.Join(",", rels.GetQuerUserByUserId(b.UserId).Select(u => u.DeptName + ":" + u.PostId + ":" + u.IsMainRel)));
            QueryUser main = rels.GetQuerUserByUserId(c.UserId).Single();
            main.PostId = post;
            // c's relation moves to 财务部 with the post set and stays main.
            Assert.Equal(1, rels.ChangeDeptByDeptIdAndUserId(new[] { main }, finance));
            Assert.Equal("财务部", rels.GetQuerUserByUserId(c.UserId).Single(u => u.IsMainRel).DeptName);
            Assert.Equal(1, rels.RemoveUsersFromPost(new[] { rels.GetUserRelInCludePost(c.UserId, post).UserRelId }));
            Assert.Empty(rels.GetUsersByPostId(post.ToString()));
            // This removes a's 人事部 relation, made main above.
            Assert.Equal(1, rels.RemoveUserRel(new[] { partTime }, false));
            Assert.Equal(1, rels.RemoveUser(new[] { c.UserId }));
            Assert.Empty(rels.GetQuerUserByUserId(c.UserId));
            // u3 is gone after RemoveUser; u1 and u2 remain.
            Assert.Equal("u1,u2", string.Join(",", rels.GetUsers("u").Select(u => u.Code)));
        }

        [Fact]
        public void IdentityHasTheDeviceNamesOfTheStandIn()
        {
            Stubs(@"""certDeviceTypes"": { ""1"": ""USB Key"", ""2"": ""IC Card"" }");
            Sql("INSERT INTO T_ORG_USER_IDENTITY VALUES (5, '2', '1')");
            UserIdentityService service = new UserIdentityService();

            UserIdentity identity = service.GetUserIdentityByUserId(5);
            // Sign type 2 and enc type 1 are resolved through the stubs.json map to IC Card and
            // USB Key.
            Assert.Equal("IC Card:USB Key", identity.SignCertDeviceTypeName + ":" + identity.EncCertDeviceTypeName);
            // A user without an identity row gives null.
            Assert.Null(service.GetUserIdentityByUserId(6));
            // Device types come back as Attr=Value pairs in key order.
            Assert.Equal("1=USB Key,2=IC Card", string.Join(",", service.GetSignCertDeviceType().Select(a => a.Attr + "=" + a.Value)));
        }
    }
}
