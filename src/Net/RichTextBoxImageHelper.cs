/*
 * Converts chat paragraphs and users into bytes for sending. One shared instance also keeps the
 * paragraph markup, so its value always comes from the last conversion.
 */
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using TelroNor.Net;

namespace TelroNor.OAuth
{
    /// <summary>
    /// 聊天内容与用户转换为发送的字节
    /// </summary>
    public class RichTextBoxImageHelper
    {
        /// <summary>
        /// Shared instance; the public constructor still allows others.
        /// </summary>
        public static RichTextBoxImageHelper Instance = new RichTextBoxImageHelper();

        /// <summary>
        /// 最近一次转换的段落XAML
        /// </summary>
        public string DataTemplateString { get; set; }

        /// <summary>
        /// 段落内容(含图片)的XamlPackage字节，同时填DataTemplateString
        /// </summary>
        public byte[] GetByteFromParagraphUseDataTemplateString(Paragraph content)
        {
            // XamlWriter.Save gives markup text only, without embedded image data.
            DataTemplateString = XamlWriter.Save(content);
            using (MemoryStream ms = new MemoryStream())
            {
                // XamlPackage bundles the range's images with its markup, so pictures in the
                // message survive the round trip.
                new TextRange(content.ContentStart, content.ContentEnd).Save(ms, DataFormats.XamlPackage);
                return ms.ToArray();
            }
        }

        public byte[] GetByteFromUser(TransCommand.User user)
        {
            // Unlike CreateCommand, this serializes the user alone with no command wrapper.
            return NetPublicFuncation.Proto_ObjectToBytes<TransCommand.User>(user);
        }
    }
}
