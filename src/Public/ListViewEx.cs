/*
 * Declares a ListView subclass that adds no members, so it behaves as its base.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace TelroNor.Public
{
    public class ListViewEx : ListView
    {
       
    }
}
