/*
 * Turns an emoticon or user picture Image into a protocol string by wrapping its name in a pair of
 * delimiters. The delimiters are loaded once from StringTable in the static constructor. The
 * Image's ToolTip chooses the pair by matching one of the PictrueType names.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace TelroNor.ChatRichTextBox
{
    public class ProtocolFactory
    {
        public static string bmpLeft;
        public static string bmpRight;
        public static string EmoticonLeft;
        public static string EmoticonRight;
        public static string EnterCode;

        /// <summary>
        /// 传入Image返回对应协议
        /// </summary>
        public static string GetPictireProtocol(Image img)
        {
            string msg="";
            // The name is the Tag text with one StringTable entry removed; a null Tag or ToolTip
            // makes ToString throw.
            string name = img.Tag.ToString().Replace(StringTable.Get(7228), "");
            if (img.ToolTip.ToString() == ProtocolFactory.PictrueType.System.ToString())
            {
                msg = EmoticonLeft + name + ProtocolFactory.EmoticonRight;
            }
            else if (img.ToolTip.ToString() == ProtocolFactory.PictrueType.User.ToString())
            {
                msg = bmpLeft + name + bmpRight;
            }
            // An Image whose ToolTip matches neither type gives an empty string.
            return msg;
        }

        static ProtocolFactory()
        {
            bmpLeft = StringTable.Get(9406);
            bmpRight = StringTable.Get(9420);
            EmoticonLeft = StringTable.Get(9434);
            EmoticonRight = StringTable.Get(9440);
            EnterCode = StringTable.Get(9446);
        }
        /// <summary>
        /// 传入图片类型
        /// </summary>
        public enum PictrueType
        {
            System,
            User
        }
    }
}
