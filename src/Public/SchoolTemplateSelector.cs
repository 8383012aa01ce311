/*
 * Chooses a data template by item type from Public/DataConverter.xaml. User, O_Course,
 * O_Examination and O_School each map to their own mode template. Null or any other type falls
 * back to "modeSchool".
 */
using TelroNor.OAuth;
using System;
using System.Windows;
using System.Windows.Controls;
using TransCommand;

namespace TelroNor.Public
{
    class SchoolTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ResourceDictionary resource = new ResourceDictionary();
            // The dictionary is reloaded on every call.
            resource.Source = new Uri("Public/DataConverter.xaml", UriKind.RelativeOrAbsolute);
            if (null != item)
            {
                // The first matching type check wins.
                if (item is User)
                    return resource["modeStudent"] as DataTemplate;
                else if (item is O_Course)
                    return resource["modeCourse"] as DataTemplate;
                else if (item is O_Examination)
                    return resource["modeExamination"] as DataTemplate;
                else if (item is O_School)
                    return resource["modeSchool"] as DataTemplate;
            }
            return resource["modeSchool"] as DataTemplate;
        }


    }
}
