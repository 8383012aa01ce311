using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TransCommand;

namespace TelroNor.Model
{
    //类功能权限集
    public class Permission
    {
        public int ID { get; set; }//ID(表ID)
        public string PermissionName { get; set; }//权限名称
        public sbyte ClickType { get; set; }//操作类型
        public TransCommand.UserGroup[] UG { get; set; }//设定的成员组数组
        public bool Flag { get; set; }//权限标识

        public Nullable<UserGroup> Group { get; set; }//反回指定ID的成员组

    }


    //类权限集
    public static class PerList
    {
        /// <summary>
        /// Deserialized again on every read, so each caller gets a fresh list and changes to it are
        /// not kept.
        /// </summary>
        public static List<Permission> PermissionList { get { return JsonConvert.DeserializeObject<List<Permission>>(PermissionName); } }

        /// <summary>
        /// Numbers are stored as strings here; Json.NET converts them to the int and enum members
        /// when deserializing.
        /// </summary>
        static string PermissionName = @"[{""ID"":""1001"",""PermissionName"":""编辑题库"",""UG"":""2"",""Group"":""2""}]";
    }
}
