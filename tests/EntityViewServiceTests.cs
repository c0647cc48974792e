/*
 * Checks that EntityViewService, given the full type name of Dept, returns one editor description
 * per property, with visibility, length bounds, caption and enum choices. It also checks that an
 * unknown type name raises ArgumentException.
 */
using System;
using System.Linq;
using VALRELIO.Org.Action;
using VALRELIO.Org.Entities;
using Xunit;

namespace VALRELIO.Org.Tests
{
    public class EntityViewServiceTests : OrgTestBase
    {
        [Fact]
        public void DeptEditorsComeFromTheEntityAttributes()
        {
            ComEntityView[] views = new EntityViewService().getEntityByFullName("VALRELIO.Org.Entities.Dept");

            // DeptId and LockUser must come back hidden, while Name is visible with a maximum of
            // 100 and its Chinese caption.
            Assert.False(views.Single(v => v.name == "DeptId").isVisable);
            ComEntityView name = views.Single(v => v.name == "Name");
            Assert.True(name.isVisable);
            Assert.Equal(100, name.max);
            Assert.Equal("部门名称", name.text);
            Assert.Equal(1, views.Single(v => v.name == "Order").min);
            Assert.False(views.Single(v => v.name == "LockUser").isVisable);
            ComEntityView deptType = views.Single(v => v.name == "DeptType");
            Assert.Equal("VALRELIOEnum", deptType.type);
            // The enum choices are compared as an ordered sequence, so the order of the DeptType
            // choices has to match this list exactly.
            Assert.Equal(new[] { "部门", "单位", "岗位" }, deptType.comvalue.Select(c => c.value));
        }

        [Fact]
        public void UnknownEntityTypeIsAnError()
        {
            Assert.Throws<ArgumentException>(() => new EntityViewService().getEntityByFullName("VALRELIO.Org.Entities.Nothing"));
        }
    }
}
