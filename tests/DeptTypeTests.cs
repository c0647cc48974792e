/*
 * xUnit tests for the four lookup-type services: business types, level types, view types and tax
 * classifications. Each is created, renamed, listed and deleted through its own service. Single
 * deletes return a count as a string, and batch deletes return "" when nothing is kept, except the
 * tax service, which returns the number deleted. The last test links one department to a business
 * type and a tax classification. It checks that a type in use is kept unless the delete is forced.
 */
using System.Linq;
using VALRELIO.Org.Action;
using VALRELIO.Org.Entities;
using Xunit;

namespace VALRELIO.Org.Tests
{
    public class DeptTypeTests : OrgTestBase
    {
        [Fact]
        public void BizTypesAreCreatedUpdatedAndDeleted()
        {
            DeptBizTypeService service = new DeptBizTypeService();
            long first = service.CreatBizType(new DeptBizType { Code = "B1", Name = "财务" });
            long second = service.CreatBizType(new DeptBizType { Code = "B2", Name = "人事" });
            Assert.Equal(1, service.UpdateBizType(new DeptBizType { BizTypeId = second, Code = "B2", Name = "人力" }));

            Assert.Equal("1", service.DelBizType(first.ToString(), false));
            // An ID with no row deletes nothing and gives "0" rather than an error.
            Assert.Equal("0", service.DelBizType("999", false));
            Assert.Equal(new[] { "人力" }, service.GetDeptBizTypes().Select(t => t.Name));
            // "" means every type in the batch was deleted.
            Assert.Equal("", service.DelBizTypes(new[] { second }));
            Assert.Empty(service.GetDeptBizTypes());
        }

        [Fact]
        public void LevelTypesAreStoppedAndDeleted()
        {
            DeptLevelTypeService service = new DeptLevelTypeService();
            long first = service.CreatLevelType(new DeptLevelType { Code = "L1", Name = "一级" });
            long second = service.CreatLevelType(new DeptLevelType { Code = "L2", Name = "二级" });
            service.UpdateLevelType(new DeptLevelType { LevelTypeId = first, Code = "L1", Name = "总部" });

            Assert.Equal(1, service.ChangeLevelState(new[] { second }, true));
            // Stopped types are still listed, in creation order, with IsStop true.
            Assert.Equal(new[] { "总部:False", "二级:True" }, service.GetDeptLevelTypes().Select(t => t.Name + ":" + t.IsStop));
            Assert.Equal("1", service.DelLevelType(second.ToString(), false));
            // The unknown ID 999 is not reported in the result; the batch still returns "".
            Assert.Equal("", service.DelLevelTypes(new[] { first, 999L }));
            Assert.Empty(service.GetDeptLevelTypes());
        }

        [Fact]
        public void ViewTypesAreCreatedUpdatedAndDeleted()
        {
            OrgViewTypeService service = new OrgViewTypeService();
            long first = service.CreatViewType(new ViewType { Code = "V1", Name = "行政" });
            long second = service.CreatViewType(new ViewType { Code = "V2", Name = "党务" });
            service.UpdateViewType(new ViewType { ViewTypeId = first, Code = "V1", Name = "行政视图" });

            Assert.Equal("1", service.DelViewType(second.ToString(), false));
            Assert.Equal(new[] { "行政视图" }, service.GetOrgViewTypes().Select(t => t.Name));
            Assert.Equal("", service.DelViewTypes(new[] { first }));
            Assert.Empty(service.GetOrgViewTypes());
        }

        [Fact]
        public void TexClassifiesAreCreatedUpdatedAndDeleted()
        {
            TexClassifyService service = new TexClassifyService();
            long first = service.CreateTexClassify(new TexClassify { Code = "T1", Name = "一般纳税人" });
            long second = service.CreateTexClassify(new TexClassify { Code = "T2", Name = "小规模" });
            service.UpdateTexClassify(new TexClassify { TexClassifyId = second, Code = "T2", Name = "小规模纳税人" });

            Assert.Equal("小规模纳税人", service.GetTexClassifyById(second).Name);
            Assert.Null(service.GetTexClassifyById(999));
            Assert.Equal(2, service.GetTexClassifyList().Length);
            // Only existing rows are counted: three IDs are passed, and two are deleted.
            Assert.Equal(2, service.DelTexClassifys(new[] { first, second, 999L }));
            Assert.Empty(service.GetTexClassifyList());
        }

        [Fact]
        public void TypeInUseByADeptIsKeptUnlessForced()
        {
            DeptBizTypeService bizTypes = new DeptBizTypeService();
            TexClassifyService texClassifies = new TexClassifyService();
            long bizType = bizTypes.CreatBizType(new DeptBizType { Code = "B1", Name = "财务" });
            long texClassify = texClassifies.CreateTexClassify(new TexClassify { Code = "T1", Name = "一般纳税人" });
            // One department refers to both new types, so both count as in use.
            Sql("INSERT INTO T_ORG_DEPT (F_NAME, F_BIZ_TYPE_ID, F_TEX_CLASSIFY_ID) VALUES ('总部', @p0, @p1)", bizType, texClassify);

            // The unforced single delete refuses with a message naming the type and how many
            // departments use it.
            Assert.Equal("业务类型[财务]已被1个部门使用", bizTypes.DelBizType(bizType.ToString(), false));
            // The batch delete returns the names of the types it kept, here 财务.
            Assert.Equal("财务", bizTypes.DelBizTypes(new[] { bizType }));
            // A tax classification in use is not deleted, so the count is 0.
            Assert.Equal(0, texClassifies.DelTexClassifys(new[] { texClassify }));
            Assert.Single(bizTypes.GetDeptBizTypes());

            // A forced delete removes the type even though a department uses it.
            Assert.Equal("1", bizTypes.DelBizType(bizType.ToString(), true));
            Assert.Empty(bizTypes.GetDeptBizTypes());
            // The department row remains, but its F_BIZ_TYPE_ID is reset to 0.
            Assert.Equal(0L, Sql("SELECT F_BIZ_TYPE_ID FROM T_ORG_DEPT"));
        }
    }
}
