// Stand-in for the trust platform (VALRELIO.Services.TrustManagement.*) and the e-signature
// settings (VALRELIO.Services.ESignature.Core.Server): read from stubs.json's "platform" and
// "certDeviceTypes" parts.
using System.Collections.Generic;
using VALRELIO.Runtime.Common;
using VALRELIO.Services.TrustManagement.Entities;

namespace VALRELIO.Services.TrustManagement.Entities
{
    public class Platform
    {
        public long PlatformId { get; set; }
        public string PlatformName { get; set; }
        public List<Platform> PlatRelationList { get; set; }
    }
}

namespace VALRELIO.Services.TrustManagement.Services
{
    public static class PlatformFactory
    {
        /// <summary>
        /// 当前平台，未配置时为 null
        /// </summary>
        public static Platform Current
        {
            get { return StubSettings.Read<Platform>("platform"); }
        }
    }
}

namespace VALRELIO.Services.ESignature.Core.Server
{
    public class Configuration
    {
        public static readonly Configuration Instance = new Configuration();

        /// <summary>
        /// 证书设备类型：代码 -> 名称
        /// </summary>
        public Dictionary<string, string> CertDeviceTypeList
        {
            get { return StubSettings.Read<Dictionary<string, string>>("certDeviceTypes") ?? new Dictionary<string, string>(); }
        }
    }
}
