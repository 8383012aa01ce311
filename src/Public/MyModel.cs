/*
 * View models and WPF value converters for chat and exam views. SingleChatVm and SchoolChatVM each
 * expose one FontClass with change notification, seeded from AppCommon.Font or
 * AppCommon.SchoolFont. The converters turn a school permission into a brush or a role label, an
 * exam ID into its paper title, and a submitted flag into status text. None of them converts back,
 * so they suit one-way bindings only.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;


namespace TelroNor.Public
{
    class SingleChatVm : System.ComponentModel.INotifyPropertyChanged
    {
        public SingleChatVm()
        {
            // Assigning through the property raises PropertyChanged, but no handler can be
            // attached yet inside the constructor.
            this.FontClass = ChatRichTextBox.AppCommon.Font;
        }
        ChatRichTextBox.FontClass _FontClass;
        public ChatRichTextBox.FontClass FontClass
        {
            get { return this._FontClass; }
            set
            {
                this._FontClass = value;
                // Notifies on every assignment, even when the same object is set again.
                this.OnProperty("FontClass");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnProperty(string _name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(_name));
            }
        }
    }

    /// <summary>
    /// Same shape as SingleChatVm, but seeded from the school font setting.
    /// </summary>
    class SchoolChatVM : System.ComponentModel.INotifyPropertyChanged
    {
        public SchoolChatVM()
        {
            this.FontClass = ChatRichTextBox.AppCommon.SchoolFont;
        }
        ChatRichTextBox.FontClass _FontClass;
        public ChatRichTextBox.FontClass FontClass
        {
            get { return this._FontClass; }
            set
            {
                this._FontClass = value;
                this.OnProperty("FontClass");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnProperty(string _name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(_name));
            }
        }
    }

    /// <summary>
    /// 权限的属性转换
    /// </summary>
    public class SchoolPermissionNameConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A ConverterParameter of "color" selects the brush branch, and any other parameter
            // yields the label. The parameter must be non-null and value must be a
            // SchoolGroupPermission, or the member access fails.
            if (parameter.Equals("color"))
            {
                var permission = value as TransCommand.SchoolGroupPermission;
                switch (permission.UserGroup)
                {
                    case TransCommand.UserGroup.SchoolAdmin:                    
                        return new SolidColorBrush(Colors.Purple);
                    case TransCommand.UserGroup.SchoolOfficial:
                        return new SolidColorBrush(Colors.Blue);
                    case TransCommand.UserGroup.SchoolInvigilator:
                        return new SolidColorBrush(Colors.Green);
                    case TransCommand.UserGroup.SchoolRegular:
                        return new SolidColorBrush(Colors.Black);
                    // Groups not listed fall back to black, the same as regular members.
                    default:                     
                        return new SolidColorBrush(Colors.Black);                       
                }
            }
            var role = value as TransCommand.SchoolGroupPermission;
            switch (role.UserGroup)
            {
                case TransCommand.UserGroup.SchoolAdmin:
                    return "管理员";
                case TransCommand.UserGroup.SchoolOfficial:
                    return "工作人员";
                case TransCommand.UserGroup.SchoolInvigilator:
                    return "监考员";
                case TransCommand.UserGroup.SchoolRegular:
                    return "成员";
                default:
                    // An unrecognised group shows an empty label.
                    return "";
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class PaperTitleConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, the literal "无" and the string form of Guid.Empty all fall through to the
            // no-exam text.
            if (value != null && !value.Equals("无"))
            {
                if (!value.Equals(Guid.Empty.ToString()))
                {
                    // Flattens every exam of every course in O_Course and picks the one whose ID
                    // matches. SingleOrDefault returns null when none match and throws
                    // InvalidOperationException if two exams share the ID.
                    var exam = OAuth.OAuthUserInfo.O_Course.SelectMany(c => c.exam, (c, exam) => new { c = c, exam = exam }).Where(b => b.exam.ID == value.ToString()).Select(b => b.exam).SingleOrDefault();
                    // A found exam with no Paper is reported the same way as a missing one.
                    if (exam == null || exam.Paper == null)
                        return "试卷找不到";
                    return "试卷:" + exam.Paper.PaperTitle;
                }
            }
            return "无考试试卷";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 成绩状态转换
    /// </summary>
    public class ExamScoreStatusConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // A non-null value must be a bool, or the cast throws InvalidCastException. Null
                // counts as not submitted.
                var status = (bool)value;
                if (!status)
                    return "未提交";
                return "已提交";
            }
            return "未提交";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
