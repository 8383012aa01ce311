/*
 * Holds two flags that choose whether Enter or Ctrl+Enter is the quick-send key, and raises
 * PropertyChanged whenever either is set so bound controls refresh. Each getter clears the other
 * flag's field when its own flag is true, so the pair stays exclusive as it is read.
 */
namespace TelroNor.ChatRichTextBox
{
    public class QuickSet : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _IsEnter;
        /// <summary>
        /// 是否开启快捷回车
        /// </summary>
        public bool IsEnter
        {
            get
            {
                // If both fields are true, whichever getter is read first wins and silently clears
                // the other, with no PropertyChanged for the cleared flag.
                if (_IsEnter)
                {
                    _IsCtrlEnter = false;
                }
                return _IsEnter;
            }
            set
            {
                _IsEnter = value;
                OnProperty("IsEnter");
            }
        }
        private bool _IsCtrlEnter;
        /// <summary>
        /// 是否开启Ctrl快捷回车
        /// </summary>
        public bool IsCtrlEnter
        {
            get
            {
                if (_IsCtrlEnter)
                {
                    _IsEnter = false;
                }
                return _IsCtrlEnter;
            }
            set
            {
                _IsCtrlEnter = value;
                OnProperty("IsCtrlEnter");
            }
        }

        public QuickSet()
        {
            // Setting the field directly makes Enter the default without raising an event.
            _IsEnter = true;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnProperty(string _name)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (this.PropertyChanged != null)    //两个参数
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(_name));
        }
    }
}
