/*
 * Newtonsoft converter that stores WPF colors as text: writing uses Color.ToString, reading parses
 * the string token with the WPF ColorConverter, and a JSON null token reads back as null.
 */
using System;
using System.Windows.Media;
using Newtonsoft.Json;

namespace TelroNor.HandyControlEx
{
    /// <summary>
    /// 颜色与"#AARRGGBB"文本互转的JSON转换器
    /// </summary>
    public class ColorConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Color? is matched as well, so nullable color properties get the same handling.
            return objectType == typeof(Color) || objectType == typeof(Color?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            return (Color)System.Windows.Media.ColorConverter.ConvertFromString((string)reader.Value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Color.ToString gives the "#AARRGGBB" form, so opaque red is written as "#FFFF0000".
            writer.WriteValue(((Color)value).ToString());
        }
    }
}
