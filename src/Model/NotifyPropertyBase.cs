/*
 * Gives view models a PropertyChanged event, plus an extension that raises it for a property
 * picked by a lambda, so a renamed property cannot leave a stale name behind.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;


namespace TelroNor.Model
{
    public class NotifyPropertyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // Copying to a local means a handler removed on another thread between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public static class NotifyPropertyBaseEx
    {
        /// <summary>
        /// 设置属性值，触发通知事件
        /// </summary>
        public static void SetProperty<T, U>(this T tvm, Expression<Func<T, U>> expre)
            where T : NotifyPropertyBase, new()
        {
            string propName = CommonFun.GetPropertyName(expre);

            tvm.OnPropertyChanged(propName);
        }
    }
}
