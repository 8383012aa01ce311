/*
 * Checks that chat message pieces survive the JSON round trip. The pieces are serialized with
 * JsonConvert and read back with NetPublicFuncation.Json_StringToObject. A text piece keeps its
 * type, text and font; an image piece's byte array comes back as base64 text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TelroNor.ChatRichTextBox;
using TelroNor.Net;
using Xunit;

namespace TelroNor.Tests
{
    public class ChatMessageContentTests
    {
        [Fact]
        public void Sent_pieces_read_back_as_text_with_font_and_images_as_base64()
        {
            // IsBold set to true is expected to read back through the Bold property as "Bold".
            var font = new FontClass { FontSize = 16, IsBold = true };
            var sent = new List<MessageContent>
            {
                new MessageContent { fontClass = font, messageContent = "hello", msgType = MessageType.Text },
                new MessageContent { fontClass = font, messageContent = new byte[] { 1, 2, 250 }, msgType = MessageType.Image }
            };
            // The text GetSendMessageContent builds and the receivers decode.
            string json = JsonConvert.SerializeObject(sent);

            // messageContent is typed object, so after decoding it holds the JSON value, not the
            // original byte array.
            List<MessageContent> got = NetPublicFuncation.Json_StringToObject<List<MessageContent>>(json);

            Assert.Equal(MessageType.Text, got[0].msgType);
            Assert.Equal("hello", got[0].messageContent);
            Assert.Equal("Bold", got[0].fontClass.Bold);
            // Json.NET writes a byte array as a base64 string, so the image bytes 1, 2, 250 come
            // back as text.
            Assert.Equal(MessageType.Image, got[1].msgType);
            // AddUserImageEx decodes the image piece from base64 text.
            Assert.Equal(new byte[] { 1, 2, 250 }, Convert.FromBase64String(got[1].messageContent.ToString()));
        }
    }
}
