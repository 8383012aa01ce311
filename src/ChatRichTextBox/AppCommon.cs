/*
 * Creates four shared instances in the static constructor, two QuickSet and two FontClass, before
 * the class is first used; the fields are public and static, so any code can read or replace them.
 */
using TelroNor.ChatRichTextBox;

namespace TelroNor.ChatRichTextBox
{
    public class AppCommon
    {
        // Fields
        public static QuickSet Quick;
        public static FontClass Font;
        public static QuickSet SchoolQuick;
        public static FontClass SchoolFont;

        // Methods
        public AppCommon()
        {
        }

        static AppCommon()
        {
            Quick = new QuickSet();
            Font = new FontClass();
            SchoolQuick = new QuickSet();
            SchoolFont = new FontClass();
        }
    }
}
