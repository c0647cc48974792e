/*
 * Supplies session data on demand: each GetSessionKey and GetSessionContext call yields a fresh
 * GUID, and the context carries whatever UserID was last set, with the fixed value 2052 as its
 * second argument.
 */
using System;
using System.Web;
using VALRELIO.Runtime.Common.Context;

namespace VALRELIO.Org.Action
{
    public class OrgContextAdapter: ISessionContextAdapter
    {
        #region ISessionContextAdapter 成员

        public string GetSessionKey()
        {
            return System.Guid.NewGuid().ToString();
        }

        public string UserID
        {
            get;
            set;
        }

        public SessionContext GetSessionContext()
        {
            SessionContext sessionContext = new SessionContext(UserID, 2052, System.Guid.NewGuid().ToString());
            return sessionContext;
        }

        #endregion
    }
}
