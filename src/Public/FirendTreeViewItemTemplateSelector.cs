/*
 * Chooses a tree view item's template by the item's runtime type: UserFriendList items get
 * UserFriend, and anything else, including null, gets PublicClass. Each call loads
 * Resources/DataTeple.xaml into a new dictionary.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TelroNor.OAuth;

namespace TelroNor.Public
{
    internal class FirendTreeViewItemTemplateSelector : DataTemplateSelector
    {
        // Methods
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("Resources/DataTeple.xaml", UriKind.RelativeOrAbsolute);
            if ((item != null) && (item is UserFriendList))
            {
                return (dictionary["UserFriend"] as DataTemplate);
            }
            return (dictionary["PublicClass"] as DataTemplate);
        }

        public FirendTreeViewItemTemplateSelector()
        {
        }
    }

}
