// Stand-in for the authorisation service (VALRELIO.Auth.*): grants are read from the "auth"
// part of stubs.json: user id -> auth item code -> AuthorizeInfo.
using System.Collections.Generic;
using VALRELIO.Auth.Entity;
using VALRELIO.Runtime.Common;

namespace VALRELIO.Auth.Entity
{
    public enum AuthorizationObjectType
    {
        当前登录用户的同事,
        当前登录用户所在的单位,
        当前登录用户的领导的单位,
        当前登录用户的直接领导的单位
    }
}

namespace VALRELIO.Auth.Service
{
    public enum AuthorizeDataState
    {
        满足任一条件的数据授权,
        无任何数据授权,
        全部数据授权
    }

    public class OptRuleInfo
    {
        public string ObjectId { get; set; }
        public AuthorizationObjectType ObjectType { get; set; }
    }

    public class AuthorizeInstanceCondition
    {
        public string[] Values { get; set; }
        public bool IncludeChild { get; set; }
        public bool OnlyChild { get; set; }
        public bool IsVariableCondition { get; set; }
        public OptRuleInfo OptRuleInfo { get; set; }
    }

    public class AuthorizeInfo
    {
        public bool Permission { get; set; }
        public AuthorizeDataState DataState { get; set; }
        public AuthorizeInstanceCondition[] InstanceConditions { get; set; }
    }

    /// <summary>
    /// 操作授权服务
    /// </summary>
    public class AuthOptService
    {
        public AuthOptService(string appCode)
        {
        }

        public bool GetUserOptPermission(string userId, string authItemCode)
        {
            AuthorizeInfo info = GetAuthItems(userId, authItemCode);
            return info != null && info.Permission;
        }

        /// <summary>
        /// 用户在该授权项上的授权，未授权时为 null
        /// </summary>
        public AuthorizeInfo GetAuthItems(string userId, string authItemCode)
        {
            Dictionary<string, Dictionary<string, AuthorizeInfo>> auth = StubSettings.Read<Dictionary<string, Dictionary<string, AuthorizeInfo>>>("auth");
            Dictionary<string, AuthorizeInfo> items;
            AuthorizeInfo info;
            if (auth == null || userId == null || !auth.TryGetValue(userId, out items) || !items.TryGetValue(authItemCode, out info))
            {
                return null;
            }
            return info;
        }
    }
}
