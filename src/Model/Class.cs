/*
 * Defines a permission record, the node-type and flag enums it uses, and a static catalogue that
 * builds a list of records from an embedded JSON array through Json.NET. Callers read
 * PerList.PermissionList and filter the records by Type, PID, Group or UG. Any field that a JSON
 * entry omits keeps its default value after deserialization.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TransCommand;

namespace TelroNor.Model
{
    //类功能权限集
    public class Permission
    {
        /// <summary>
        /// Not unique in the catalogue: IDs 4, 5, 6, 12 and 14 each appear on two entries with
        /// different names, so a lookup by ID must expect two matches.
        /// </summary>
        public int ID { get; set; }//ID(表ID)
        public string PermissionName { get; set; }//权限名称
        /// <summary>
        /// Only some entries that list UG set this, with values 1, 2 or 3. Entry 1001 lists UG
        /// without it, and every other entry keeps 0.
        /// </summary>
        public sbyte ClickType { get; set; }//操作类型
        /// <summary>
        /// Null for every entry that has no UG key.
        /// </summary>
        public TransCommand.UserGroup[] UG { get; set; }//设定的成员组数组
        /// <summary>
        /// No JSON entry sets this, so it is false on every deserialized record.
        /// </summary>
        public bool Flag { get; set; }//权限标识

        /// <summary>
        /// Nullable so that entries without a Group key stay null instead of taking the enum's zero
        /// value.
        /// </summary>
        public Nullable<UserGroup> Group { get; set; }//反回指定ID的成员组

        /// <summary>
        /// Set only on entries whose ID is 1101 or higher; the rest leave it null.
        /// </summary>
        public string OpName { get; set; }//菜单显示的名称
        /// <summary>
        /// Every entry with an ID below 1101 uses 全部, and the entries from 1101 up use one of the
        /// other four members.
        /// </summary>
        public AllowedType Type { get; set; }//所属节点类型
        public PermissionEnum PID { get; set; }//ALL：只用于树菜单

    }

    //权限所属的节点类型
    public enum AllowedType
    {
        /// <summary>
        /// Members are matched by name against the JSON Type strings, so renaming one stops every
        /// entry that uses the old spelling from deserializing.
        /// </summary>
        学校,
        课程,
        考试,
        用户,
        全部
    }

    /// <summary>
    /// Flags allows values to be combined, but ALL = 1 is the only member, so entries without PID
    /// hold 0, which matches no named member.
    /// </summary>
    [Flags]
    public enum PermissionEnum
    {
        ALL = 1
    }


    //类权限集
    public static class PerList
    {
        /// <summary>
        /// Parses the whole string again on every read, so each access returns a fresh list and
        /// changes to it are lost. Keep the result in a local when doing several lookups.
        /// </summary>
        public static List<Permission> PermissionList { get { return JsonConvert.DeserializeObject<List<Permission>>(PermissionName); } }

        /// <summary>
        /// Every value is written as a JSON string, even numbers, and the doubled quotes are how a
        /// C# verbatim string escapes a quote. Entries from 1101 up carry OpName and PID, and the
        /// lower entries mostly carry only a name and Type.
        /// </summary>
        static string PermissionName = @"[{""ID"":""1001"",""PermissionName"":""编辑题库"",""UG"":[""2""],""Group"":""2"",""Type"":""全部""},
{""ID"":""1101"",""OpName"":""Expand"",""PermissionName"":""展开"",""Type"":""学校"",""PID"":""ALL""},
{""ID"":""1102"",""OpName"":""Expanded"",""PermissionName"":""收起"",""Type"":""学校"",""PID"":""ALL""},
{""ID"":""1105"",""OpName"":""创建学科"",""PermissionName"":""创建学科"",""Type"":""学校"",""PID"":""ALL"",""Group"":""8""},
{""ID"":""1106"",""OpName"":""刷新"",""PermissionName"":""刷新"",""Type"":""学校"",""PID"":""ALL""},
{""ID"":""1107"",""OpName"":""全部展开"",""PermissionName"":""全部展开"",""Type"":""学校"",""PID"":""ALL""},
{""ID"":""1108"",""OpName"":""全部折叠"",""PermissionName"":""全部折叠"",""Type"":""学校"",""PID"":""ALL""},
{""ID"":""1201"",""OpName"":""Expand"",""PermissionName"":""展开"",""Type"":""课程"",""PID"":""ALL""},
{""ID"":""1202"",""OpName"":""Expanded"",""PermissionName"":""收起"",""Type"":""课程"",""PID"":""ALL""},
{""ID"":""1203"",""OpName"":""创建考试"",""PermissionName"":""创建考试"",""Type"":""课程"",""PID"":""ALL"",""Group"":""8""},
{""ID"":""1204"",""OpName"":""创建班级"",""PermissionName"":""创建班级"",""Type"":""课程"",""PID"":""ALL"",""Group"":""8""},
{""ID"":""1301"",""OpName"":""Expand"",""PermissionName"":""展开"",""Type"":""考试"",""PID"":""ALL""},
{""ID"":""1302"",""OpName"":""Expanded"",""PermissionName"":""收起"",""Type"":""考试"",""PID"":""ALL""},
{""ID"":""1305"",""OpName"":""修改考试"",""PermissionName"":""修改考试"",""Type"":""考试"",""PID"":""ALL"",""Group"":""10""},
{""ID"":""1306"",""OpName"":""开通考试"",""PermissionName"":""开通考试"",""Type"":""用户"",""PID"":""ALL"",""Group"":""10""},
{""ID"":""1307"",""OpName"":""关闭考试"",""PermissionName"":""关闭考试"",""Type"":""用户"",""PID"":""ALL"",""Group"":""10""},
{""ID"":""1308"",""OpName"":""删除考试"",""PermissionName"":""打印准考证"",""Type"":""考试"",""PID"":""ALL"",""Group"":""10""},
{""ID"":""1309"",""OpName"":""删除课程"",""PermissionName"":""删除考试"",""Type"":""课程"",""PID"":""ALL"",""Group"":""8""},
{""ID"":""1310"",""OpName"":""考卷设置"",""PermissionName"":""考卷设置"",""Type"":""课程"",""PID"":""ALL"",""Group"":""10""},
{""ID"":""1311"",""OpName"":""自动布局"",""PermissionName"":""自动布局"",""Type"":""用户"",""PID"":""ALL"",""Group"":""10""},
{""ID"":""1312"",""OpName"":""手工布局"",""PermissionName"":""手工布局"",""Type"":""考试"",""PID"":""ALL"",""Group"":""10""},
{""ID"":""1313"",""OpName"":""进入考试"",""PermissionName"":""进入考试"",""Type"":""考试"",""PID"":""ALL"",""Group"":""14""},
{""ID"":""1401"",""OpName"":""关注"",""PermissionName"":""关注"",""Type"":""用户"",""PID"":""ALL"",""Group"":""14""},
{""ID"":""1402"",""OpName"":""取注"",""PermissionName"":""取消关注"",""Type"":""用户"",""PID"":""ALL"",""Group"":""14""},
{""ID"":""1403"",""OpName"":""禁言"",""PermissionName"":""禁言"",""Type"":""用户"",""PID"":""ALL"",""Group"":""10""},
{""ID"":""1404"",""OpName"":""允许"",""PermissionName"":""允许发言"",""Type"":""用户"",""PID"":""ALL"",""Group"":""10""},
{""ID"":""1405"",""OpName"":""十"",""PermissionName"":""十"",""Type"":""用户"",""PID"":""ALL"",""Group"":""10""},
{""ID"":""1406"",""OpName"":""解"",""PermissionName"":""解"",""Type"":""用户"",""PID"":""ALL"",""Group"":""10""},
{""ID"":""1407"",""OpName"":""设置权限为管理员"",""PermissionName"":""创建学校管理员"",""Type"":""用户"",""PID"":""ALL"",""Group"":""8""},
{""ID"":""1408"",""OpName"":""设置权限为老师"",""PermissionName"":""创建班级管理员"",""Type"":""用户"",""PID"":""ALL"",""Group"":""8""},
{""ID"":""1409"",""OpName"":""删除用户(账号)"",""PermissionName"":""删除用户(账号)"",""Type"":""用户"",""PID"":""ALL"",""Group"":""8""},
{""ID"":""4"",""PermissionName"":""取消选择"",""Type"":""全部""},
{""ID"":""5"",""PermissionName"":""复制"",""Type"":""全部""},
{""ID"":""6"",""PermissionName"":""解除禁言"",""Type"":""全部""},
{""ID"":""11"",""PermissionName"":""查看他的模拟卷记录"",""Type"":""全部""},
{""ID"":""12"",""PermissionName"":""查看他的做题记录"",""Type"":""全部""},
{""ID"":""13"",""PermissionName"":""转让班主任"",""Type"":""全部""},
{""ID"":""14"",""PermissionName"":""聊天纪录"",""Type"":""全部""},
{""ID"":""15"",""PermissionName"":""同科补录"",""Type"":""全部""},
{""ID"":""16"",""PermissionName"":""考试信息"",""Type"":""全部""},
{""ID"":""61"",""PermissionName"":""禁言"",""Type"":""全部""},
{""ID"":""66"",""PermissionName"":""解除科目禁言"",""Type"":""全部""},
{""ID"":""1"",""PermissionName"":""发送消息"",""ClickType"":""2"",""UG"":[""0"",""1"",""2"",""8"",""10""],""Group"":""10"",""Type"":""全部""},
{""ID"":""2"",""PermissionName"":""添加班级"",""ClickType"":""1"",""UG"":[""0"",""1"",""2"",""8"",""10""],""Group"":""10"",""Type"":""全部""},
{""ID"":""3"",""PermissionName"":""课程管理"",""ClickType"":""1"",""UG"":[""0"",""1"",""2"",""8"",""10""],""Group"":""10"",""Type"":""全部""},
{""ID"":""4"",""PermissionName"":""管理课程"",""ClickType"":""2"",""UG"":[""0"",""1"",""2"",""8"",""10""],""Group"":""10"",""Type"":""全部""},
{""ID"":""5"",""PermissionName"":""上传成绩"",""ClickType"":""3"",""UG"":[""0"",""1"",""2"",""8"",""10""],""Group"":""10"",""Type"":""全部""},
{""ID"":""6"",""PermissionName"":""导出到Excel"",""ClickType"":""3"",""UG"":[""0"",""1"",""2"",""8"",""10""],""Group"":""10"",""Type"":""全部""},
{""ID"":""7"",""PermissionName"":""从Excel导入"",""ClickType"":""3"",""UG"":[""0"",""1"",""2""],""Group"":""2"",""Type"":""全部""},
{""ID"":""8"",""PermissionName"":""考试通过设置"",""ClickType"":""2"",""UG"":[""0"",""1"",""2"",""8"",""10""],""Group"":""10"",""Type"":""全部""},
{""ID"":""9"",""PermissionName"":""考试时长设置"",""ClickType"":""2"",""UG"":[""0"",""1"",""2"",""8"",""10""],""Group"":""10"",""Type"":""全部""},
{""ID"":""12"",""PermissionName"":""创建课程"",""ClickType"":""1"",""UG"":[""0"",""1"",""2""],""Group"":""2"",""Type"":""全部""},
{""ID"":""14"",""PermissionName"":""群管理"",""ClickType"":""2"",""UG"":[""0"",""1"",""2""],""Group"":""2"",""Type"":""全部""}]";
    }
}
