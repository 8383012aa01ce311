/*
 * Chooses a tree template from Public/DataTemplate.xaml: UserSchoolList items get treeSchool, and
 * every other item, null included, gets treeCourse.
 */
using TelroNor.Controls;
using TelroNor.OAuth;
using System;
using System.Windows;
using System.Windows.Controls;
using TransCommand;

namespace TelroNor.Public
{
    internal class AttentionTemplateSelector : DataTemplateSelector
    {
       
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A new dictionary is created and loaded from the XAML on every call, so it is loaded
            // once per templated item.
            ResourceDictionary rd = new ResourceDictionary();
            rd.Source = new Uri(@"Public/DataTemplate.xaml", UriKind.RelativeOrAbsolute);
            if (item != null && item is UserSchoolList)
            {
                return rd["treeSchool"] as DataTemplate;
            }
            return rd["treeCourse"] as DataTemplate;
        }
    }
}
