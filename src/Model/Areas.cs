/*
 * Holds one region record: its code, its parent's code, a name, a level type and a Special flag,
 * each behind a plain get/set property with no checks. Parent_ID holds another record's Area_ID,
 * which links records into a tree by level.
 */
namespace TelroNor.Model
{
    public class Areas
    {
        private int area_ID;
        /// <summary>
        /// 地区编码
        /// </summary>
        public int Area_ID
        {
            get { return area_ID; }
            set { area_ID = value; }
        }

        private int parent_ID;
        /// <summary>
        /// 父级地区编码
        /// </summary>
        public int Parent_ID
        {
            get { return parent_ID; }
            set { parent_ID = value; }
        }

        private string area_Name;
        /// <summary>
        /// 地区名称
        /// </summary>
        public string Area_Name
        {
            get { return area_Name; }
            set { area_Name = value; }
        }

        /// <summary>
        /// Kept as a raw int, so values outside the documented 0 to 2 are stored as given.
        /// </summary>
        private int area_Type;
        /// <summary>
        /// 地区类型（0 省级 1 市级 2 区级）
        /// </summary>
        public int Area_Type
        {
            get { return area_Type; }
            set { area_Type = value; }
        }

        private int special;

        /// <summary>
        /// 是否开通复制下一道题目（1 为开通 0为不开通）
        /// </summary>
        public int Special
        {
            get { return special; }
            set { special = value; }
        }
    }
}
