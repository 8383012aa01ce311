/*
 * Provides two bindable visibility flags for the unread markers. Each setter ignores an unchanged
 * value and otherwise raises PropertyChanged with the property's name, which must match the
 * binding path exactly.
 */
using System.Windows;

namespace TelroNor.Other
{
    /// <summary>
    /// 好友、关注标签上的未读提示
    /// </summary>
    public class ListPrompt : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Both flags start as Hidden, which keeps the marker's layout space, unlike Collapsed.
        /// </summary>
        private Visibility firend = Visibility.Hidden;
        private Visibility attention = Visibility.Hidden;

        /// <summary>
        /// 有未读消息时显示
        /// </summary>
        public Visibility Firend
        {
            get { return firend; }
            set
            {
                if (firend == value)
                {
                    return;
                }
                firend = value;
                OnPropertyChanged("Firend");
            }
        }

        /// <summary>
        /// 有未读作业时显示
        /// </summary>
        public Visibility Attention
        {
            get { return attention; }
            set
            {
                if (attention == value)
                {
                    return;
                }
                attention = value;
                OnPropertyChanged("Attention");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // PropertyChanged is null while nothing is subscribed, so the check prevents a
            // NullReferenceException.
            if (PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
