/*
 * Returns the MySelectClass template for every item, whatever its type or container. Each call
 * loads ExamClassRs.xaml into a new dictionary and looks up that key, returning null if the entry
 * is not a DataTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelroNor.Public
{
    internal class ExamClassTemplateSelector : DataTemplateSelector
    {
        // Methods
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("ExamClassRs.xaml", UriKind.RelativeOrAbsolute);
            return (dictionary["MySelectClass"] as DataTemplate);
        }

        public ExamClassTemplateSelector()
        {
        }

    }
}
