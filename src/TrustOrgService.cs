/*
 * Exposes trust organization management as thin forwarding methods. Most calls go to the
 * ITrustOrgService returned by getService, matching the adapter the constructor passes to the base
 * class. The trust-data-status and department calls instead fetch their services from
 * ServiceFactory.GetService on each call. The related-platform query reads the current platform
 * from PlatformFactory rather than from any service.
 */
using System;
using System.Linq;
using VALRELIO.Org.Services;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Services.TrustManagement.Entities;
using VALRELIO.Services.TrustManagement.Services;

namespace VALRELIO.Org.Action
{
    public class TrustOrgService : ActionBase
    {
        public TrustOrgService()
            : base(new EntityServiceAdapter<ITrustOrgService>())
        { }

        /// <summary>
        /// 添加信任机构
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="platformId"></param>
        /// <returns></returns>
        public TrustOrgQuery AddTrustOrg(long deptId, long platformId)
        {
            return getService<ITrustOrgService>().AddTrustOrg(deptId, platformId);
        }

        /// <summary>
        /// 删除信任机构
        /// </summary>
        /// <param name="trustId"></param>
        public int DelTrustOrg(long trustId)
        {
            return getService<ITrustOrgService>().DelTrustOrg(trustId);
        }

        /// <summary>
        /// 获取信任机构列表
        /// </summary>
        /// <returns></returns>
        public TrustOrgQuery[] GetTrustOrgList(string strKey)
        {
            return getService<ITrustOrgService>().GetTrustOrgList(strKey);
        }

        /// <summary>
        /// 获取信任机构分页
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public IWebUIPager GetTrustOrgListPage(string strKey, int pageIndex, int pageSize, bool isCount)
        {
            // The service's page result is handed to GetPager, and the IWebUIPager it builds is
            // returned; isCount is forwarded unchanged.
            return GetPager(getService<ITrustOrgService>().GetTrustOrgListPage(strKey, pageIndex, pageSize, isCount));
        }

        /// <summary>
        /// 按信任机构Id删除
        /// </summary>
        /// <param name="trustOrgId"></param>
        /// <returns></returns>
        public int DelTrustOrgByTrustId(long trustOrgId)
        {
            return getService<ITrustOrgService>().DelTrustOrgByTrustId(trustOrgId);
        }

        /// <summary>
        /// 按平台Id获取信任机构列表
        /// </summary>
        /// <param name="platformId"></param>
        /// <returns></returns>
        public TrustOrgQuery[] GetTrustOrgListByPlatformId(long platformId)
        {
            return getService<ITrustOrgService>().GetTrustOrgListByPlatformId(platformId);
        }

        /// <summary>
        /// 启用,禁用交换数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public int SetTrustDataStatus(long id, int status)
        {
            return getService<ITrustOrgService>().SetTrustDataStatus(id, status);
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        /// <returns></returns>
        public int PublishTrustData()
        {
            return getService<ITrustOrgService>().PublishTrustData();
        }

        /// <summary>
        /// 获取当前平台关联平台列表
        /// </summary>
        /// <returns></returns>
        public Platform[] GetRelationPlatform()
        {
            // With no current platform there is nothing to read relations from, so null is
            // returned instead of an empty array, and callers must check for null.
            if (PlatformFactory.Current == null)
            {
                return null;
            }
            // Copies the current platform's relation list into a new array with LINQ ToArray.
            return PlatformFactory.Current.PlatRelationList.ToArray();
        }


        public int SysTrustPlantformInfo()
        {
            // Resolves ITrustDataStatusService from ServiceFactory on each call rather than
            // through the constructor's adapter, and returns its integer result unchanged.
            return ServiceFactory.GetService<ITrustDataStatusService>().SysTrustPlantformInfo();
        }


        public VALRELIO.Org.Entities.TrustDataStatusQuery [] GetTrustPlantformList()
        {
            // Runs the platform-information synchronization first and discards its result, so the
            // list on the next line is read only after it has run; each call performs both service
            // calls, each resolved separately.
            ServiceFactory.GetService<ITrustDataStatusService>().SysTrustPlantformInfo();
            return ServiceFactory.GetService<ITrustDataStatusService>().GetTrustPlantformList();
        }

        public Dept [] GetTexRootDepts(string orgType, string strkey, long PlantformId)
        {
            // Department lookup uses IDeptService from ServiceFactory, passing orgType, strkey and
            // PlantformId through in that order.
            return ServiceFactory.GetService<IDeptService>().GetTexRootDepts(orgType, strkey, PlantformId);
        }

        public int SysTrustOrgData(VALRELIO.Org.Entities.TrustDataStatusQuery[] trustQuery)
        {
            // Forwards the whole TrustDataStatusQuery array to the status service and returns its
            // integer result.
            return ServiceFactory.GetService<ITrustDataStatusService>().SysTrustOrgData(trustQuery);
        }

    }
}
