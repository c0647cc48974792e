/*
 * Rows for sharing organisation data with other platforms. TrustOrgQuery pairs a trusted
 * department and its name with a platform, a data status and a publish time. TrustDataStatusQuery
 * records, per linked platform, a status and when data was last synced. OrgSyncDisposerInfo tracks
 * a sync processor's state, last batch time and batch count. The time columns are nullable, so a
 * row that was never published, synced or batched holds no value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VALRELIO.Org.Entities
{
    /// <summary>
    /// 信任机构及其部门名称
    /// </summary>
    public class TrustOrgQuery
    {
        /// <summary>
        /// TrustOrgQuery has no [Table], so it is only a query shape; DeptName comes as a column
        /// next to DeptId rather than through a Dept object.
        /// </summary>
        [Column("F_TRUST_ID")]
        public long TrustId { get; set; }

        [Column("F_DEPT_ID")]
        public long DeptId { get; set; }

        [Column("F_PLATFORM_ID")]
        public long PlatformId { get; set; }

        /// <summary>
        /// 交换数据状态：1 启用 0 禁用
        /// </summary>
        [Column("F_DATA_STATUS")]
        public int DataStatus { get; set; }

        /// <summary>
        /// Null means the row has not been published; publishing sets it only where DataStatus is
        /// 1.
        /// </summary>
        [Column("F_PUBLISH_TIME")]
        public DateTime? PublishTime { get; set; }

        [Column("F_DEPT_NAME")]
        public string DeptName { get; set; }
    }

    /// <summary>
    /// 关联平台的数据同步状态
    /// </summary>
    [Table("T_ORG_TRUST_DATA_STATUS")]
    public class TrustDataStatusQuery
    {
        /// <summary>
        /// Mapped to T_ORG_TRUST_DATA_STATUS with its own key F_ID, separate from PlatformId.
        /// </summary>
        [Key, Column("F_ID")]
        public long Id { get; set; }

        [Column("F_PLATFORM_ID")]
        public long PlatformId { get; set; }

        [Column("F_PLATFORM_NAME")]
        public string PlatformName { get; set; }

        [Column("F_STATUS")]
        public int Status { get; set; }

        /// <summary>
        /// Null until a sync has been recorded for the platform.
        /// </summary>
        [Column("F_SYNC_TIME")]
        public DateTime? SyncTime { get; set; }
    }

    /// <summary>
    /// 组织同步处理器，State 0 空闲 1 运行 2 停止
    /// </summary>
    [Table("T_ORG_SYNC_DISPOSER")]
    public class OrgSyncDisposerInfo
    {
        [Key, Column("F_DISPOSER_ID")]
        public long DisposerId { get; set; }

        [Column("F_NAME")]
        public string Name { get; set; }

        /// <summary>
        /// A plain int, not an enum, so 0, 1 and 2 have to be compared as numbers.
        /// </summary>
        [Column("F_STATE")]
        public int State { get; set; }

        [Column("F_LAST_BATCH_TIME")]
        public DateTime? LastBatchTime { get; set; }

        [Column("F_BATCH_COUNT")]
        public int BatchCount { get; set; }
    }
}
