/*
 * Reads a user's identity record through IUserIdentityService and fills in display names for its
 * signing and encryption certificate device types from the code-to-name dictionary in
 * Configuration.Instance.CertDeviceTypeList. The same dictionary is also offered as a list of code
 * and name pairs. The class has no access modifier, so it is internal to its assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Org.Biz;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Biz.Query;
using System.Linq.Expressions;
using VALRELIO.Runtime.Common;
using VALRELIO.Services.ESignature.Core.Server;

namespace VALRELIO.Org.Action
{
    /// <summary>
    /// 用户身份服务
    /// </summary>
    class UserIdentityService : ActionBase
    {
        public UserIdentityService()
            : base(new EntityServiceAdapter<IUserIdentityService>())
        {

        }

        /// <summary>
        /// 通过userid获取用户身份信息
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public UserIdentity GetUserIdentityByUserId(long UserId)
        {
            UserIdentity userIdentity = this.getService<IUserIdentityService>().GetUserIdentityByUserId(UserId);
            // A null identity is returned untouched; otherwise each configured code is compared
            // with both device types, so one entry names both when they share a code. For example,
            // with an entry K1 to Name1 and SignCertDeviceType K1, SignCertDeviceTypeName becomes
            // Name1, while a type with no matching entry keeps its existing name.
            if (userIdentity != null)
            {
                Dictionary<string, string> certDeviceTypeList =
                    Configuration.Instance.CertDeviceTypeList;
                foreach (KeyValuePair<string, string> kv in certDeviceTypeList)
                {
                    if (kv.Key == userIdentity.SignCertDeviceType)
                    {
                        userIdentity.SignCertDeviceTypeName = kv.Value;
                    }
                    if (kv.Key == userIdentity.EncCertDeviceType)
                    {
                        userIdentity.EncCertDeviceTypeName = kv.Value;
                    }
                }
            }
            return userIdentity;
        }

        /// <summary>
        /// 获取证书设备类型列表
        /// </summary>
        /// <returns></returns>
        public RoleAttr[] GetSignCertDeviceType()
        {
            IList<RoleAttr> roleAttrs = new List<RoleAttr>();
            Dictionary<string, string> certDeviceTypeList =
                Configuration.Instance.CertDeviceTypeList;
            // Each dictionary entry becomes one RoleAttr with the code in Attr and the name in
            // Value, in dictionary enumeration order; an empty configuration yields an empty
            // array.
            foreach (KeyValuePair<string, string> kv in certDeviceTypeList)
            {
                RoleAttr roleAttr = new RoleAttr();
                roleAttr.Attr = kv.Key;
                roleAttr.Value = kv.Value;
                roleAttrs.Add(roleAttr);
            }
            return roleAttrs.ToArray();
        }
    }
}
