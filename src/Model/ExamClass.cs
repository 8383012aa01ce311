/*
 * Models a node in a school and class tree with a tri-state check box that spreads through the
 * tree. Checking a node pushes the value down to all descendants. Each ancestor is then recomputed
 * as true, false or null (mixed). IsSelected mirrors the check state, and SelectedTreeItem records
 * this node while it is checked or selected. CreateTreeWithChildre links nodes and needs Children
 * to be set to a list beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace TelroNor.Model
{
    /// <summary>
    /// 考试所要用到的辅助类
    /// 学校 班级 循环迭代
    /// </summary>
    public class ExamClass : NotifyPropertyBase
    {
        #region 左侧树形使用属性
        private bool? _isChecked = false; //左侧树形使用属性
        private bool _isSelected  ; //左侧树形使用属性

        //学校班级名称
        public string ClassName { get; set; }
        //学校ID
        public string ID { get; set; }
        //学校的ParentID
        public string Parent_ID { get; set; }
        //标识是学校还是班级
        public bool Flag { get; set; }

        //父级
        public ExamClass Parent { get; set; }
        //子级
        public List<ExamClass> Children { get; set; }
        //是否选中
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                // A null coming from the UI's third check state becomes false, so null only arises
                // from CheckParentCheckState.
                if (value == null)
                    value = false;
                //调用函数递归式设置IsChecked属性
                SetIsChecked(value, true, true);
                if (value.Value)
                {
                    _isSelected = value.Value;
                    this.SetProperty(n => n.IsSelected);
                    SelectedTreeItem = this;
                }
                else
                {
                    _isSelected = value.Value;
                    this.SetProperty(n => n.IsSelected);
                    SelectedTreeItem = null;
                }
            }
        }

        private void SetIsChecked(bool? value, bool checkedChildren, bool checkedParent)
        {
            // Stops the recursion when nothing changes, so recomputing a parent into the same
            // state raises no further notifications.
            if (this._isChecked == value) return;
            this._isChecked = value;
            if (checkedChildren && value.HasValue && Children != null)
            {

                // Children get checkedParent false so they don't each recompute this parent; it is
                // recomputed once, just below.
                Children.ForEach(ch => ch.SetIsChecked(value, true, false));
            }

            if (checkedParent && this.Parent != null)
                this.Parent.CheckParentCheckState();
            this.SetProperty(n => n.IsChecked);
        }

        private void CheckParentCheckState()
        {
            bool? init = null;

            // Children true, true, false gives init true, then false differs, so the result is
            // null (mixed).
            for (int i = 0; i < this.Children.Count(); i++)
            {
                bool? curr = this.Children[i].IsChecked;
                if (i == 0)
                {
                    init = curr;
                }
                else if (init != curr)
                {
                    init = null;
                    break;
                }
            }
            // checkedChildren false keeps the mixed state from being pushed down. checkedParent
            // true keeps the recomputation climbing to the root.
            SetIsChecked(init, false, true);
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                // Writes _isChecked directly, bypassing SetIsChecked, so neither children nor
                // parents change.
                this._isChecked = _isSelected;
                this.SetProperty(n => n.IsChecked);
                if (_isSelected)
                {
                    SelectedTreeItem = this;
                }
                else
                {
                    SelectedTreeItem = null;
                }
            }
        }

        private ExamClass selectedTreeItem;
        public ExamClass SelectedTreeItem
        {
            get
            {
                return selectedTreeItem;
            }
            set
            {
                selectedTreeItem = value;
            }
        }

        /// <summary>
        /// 创建树并赋值
        /// </summary>
        public void CreateTreeWithChildre(ExamClass children,bool? isChecked)
        {
            // Parent is set before IsChecked, so the child's setter also recomputes this node's
            // state.
            this.Children.Add(children);
            children.Parent = this;
            children.IsChecked = isChecked;
        }
        #endregion
    }
}
