using System.Linq;
using TelroNor.Model;
using TransCommand;
using Xunit;

namespace TelroNor.Tests
{
    public class ModelPermissionTests
    {
        // SchoolMain's menus are built from this list on every right click.
        [Fact]
        public void The_permission_list_parses_into_the_menus_SchoolMain_builds()
        {
            var list = PerList.PermissionList;
            Assert.Equal(new[] { UserGroup.校管理员 }, list.Single(p => p.ID == 1001).UG);

            // The tree menu of every node kind relabels exactly one Expand and one Expanded entry.
            foreach (AllowedType type in new[] { AllowedType.学校, AllowedType.课程, AllowedType.考试 })
            {
                var node = list.Where(p => p.Type == type).ToList();
                Assert.Single(node, p => p.OpName == "Expand");
                Assert.Single(node, p => p.OpName == "Expanded");
            }

            // The member list takes the entries not flagged ALL and without a group.
            var members = list.Where(p => p.PID.HasFlag(PermissionEnum.ALL) == false && p.Group == null).Select(p => p.ID).ToList();
            Assert.Contains(61, members);
            Assert.DoesNotContain(1101, members);
        }

        // The tree menu shows OpName and runs the case of SchoolMain.TreeMenuEntry_Click that
        // PermissionName names: the exam's DOWN_EXAMID case deletes the exam, the course's DELETE_CLASSID
        // case the course, and the node-wide message switches and 发布过关卷, which the program has no
        // send for, are not offered.
        [Fact]
        public void Each_tree_menu_entry_is_labelled_by_what_its_case_sends()
        {
            var list = PerList.PermissionList;
            Assert.Equal("删除考试", list.Single(p => p.Type == AllowedType.考试 && p.PermissionName == "打印准考证").OpName);
            Assert.Equal("删除课程", list.Single(p => p.Type == AllowedType.课程 && p.PermissionName == "删除考试").OpName);
            Assert.DoesNotContain(list, p => p.OpName == "允许消息" || p.OpName == "禁止消息" || p.OpName == "发布过关卷(Admin)");
        }
    }
}
