/*
 * Static helpers convert objects to bytes and back and make plain HTTP calls. The byte helpers
 * come in three pairs: protobuf-net for contract types, Marshal copies of unmanaged struct
 * layouts, and BinaryFormatter for serializable graphs, and the same pair must be used on both
 * sides for the bytes to round-trip. Both request methods return the response body as text,
 * falling back to UTF-8 when no encoding is given, and CheckUpdate builds on WebRequestGet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Threading;
using ProtoBuf;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace TelroNor.Net
{
	public static class NetPublicFuncation
	{
		static NetPublicFuncation()
		{
			defualtEncode = Encoding.GetEncoding("utf-8");
			responseEncode = Encoding.GetEncoding("utf-8");
		}

		public static byte[] Proto_ObjectToBytes<T>(this T obj)
		{
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				Serializer.Serialize<T>(memoryStream, obj);
				result = memoryStream.ToArray();
			}
			return result;
		}

		public static T Proto_BytesToObject<T>(this byte[] bytes)
		{
			T result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				memoryStream.Write(bytes, 0, bytes.Length);
				// Rewinds after the write so deserialization starts at the first byte instead of
				// at the end of the stream.
				memoryStream.Position = 0L;
				result = Serializer.Deserialize<T>(memoryStream);
			}
			return result;
		}

		/// <summary>
		/// 消息内容(JSON文本)转换为对象
		/// </summary>
		public static T Json_StringToObject<T>(string content)
		{
			return JsonConvert.DeserializeObject<T>(content);
		}

		/// <summary>
		/// 消息内容(JSON文本)中的文字部分
		/// </summary>
		public static string ToPlainText(this string content)
		{
			List<TelroNor.ChatRichTextBox.MessageContent> lmc = JsonConvert.DeserializeObject<List<TelroNor.ChatRichTextBox.MessageContent>>(content);
			// Keeps only Text entries and joins their messageContent in order with no separator;
			// entries "Hi ", an image and "there" give "Hi there".
			return string.Concat(lmc.Where(mc => mc.msgType == TelroNor.ChatRichTextBox.MessageType.Text).Select(mc => mc.messageContent));
		}

		public static byte[] Object2Bytes(this object obj)
		{
			// Marshal.SizeOf gives the unmanaged layout size, so obj needs a marshalable layout;
			// pinning keeps the array from moving while its address is written to.
			byte[] array = new byte[Marshal.SizeOf(obj)];
			GCHandle handle = GCHandle.Alloc(array, GCHandleType.Pinned);
			try
			{
				Marshal.StructureToPtr(obj, handle.AddrOfPinnedObject(), true);
			}
			finally
			{
				handle.Free();
			}
			return array;
		}

		public static T Bytes2Object<T>(this byte[] buff)
		{
			object obj;
			// Reads SizeOf(T) bytes from the start of buff, so buff must hold at least that many;
			// any extra bytes are ignored.
			GCHandle handle = GCHandle.Alloc(buff, GCHandleType.Pinned);
			try
			{
				obj = Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
			}
			finally
			{
				handle.Free();
			}
			return (T)obj;
		}

		public static byte[] StructureToByte<T>(this T structure)
		{
			// Copies through unmanaged memory that is freed in finally even on failure; a
			// sequential struct of two int fields gives an 8-byte array.
			int num = Marshal.SizeOf(typeof(T));
			byte[] array = new byte[num];
			IntPtr ptr = Marshal.AllocHGlobal(num);
			try
			{
				Marshal.StructureToPtr(structure, ptr, false);
				Marshal.Copy(ptr, array, 0, num);
			}
			finally
			{
				Marshal.FreeHGlobal(ptr);
			}
			return array;
		}

		public static T ByteToStructure<T>(this byte[] dataBuffer)
		{
			object obj = null;
			int num = Marshal.SizeOf(typeof(T));
			IntPtr ptr = Marshal.AllocHGlobal(num);
			try
			{
				// Marshal.Copy throws if dataBuffer is shorter than the struct size; only the
				// first num bytes are used.
				Marshal.Copy(dataBuffer, 0, ptr, num);
				obj = Marshal.PtrToStructure(ptr, typeof(T));
			}
			finally
			{
				Marshal.FreeHGlobal(ptr);
			}
			return (T)obj;
		}

		public static byte[] ObjectToBytes(this object obj)
		{
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				IFormatter formatter = new BinaryFormatter();
				formatter.Serialize(memoryStream, obj);
				result = memoryStream.ToArray();
			}
			return result;
		}

		public static object BytesToObject(this byte[] bytes)
		{
			object result;
			using (MemoryStream memoryStream = new MemoryStream(bytes))
			{
				IFormatter formatter = new BinaryFormatter();
				result = formatter.Deserialize(memoryStream);
			}
			return result;
		}

		public static string WebRequestGet(string postUrl, string cookies, string _strReferer)
		{
			string text = string.Empty;
			// Any exception in here ends with an empty string returned, including a WebException
			// with no response, whose null response then fails on the read below.
			try
			{
				WebRequest webRequest = WebRequest.Create(postUrl);
				webRequest.Method = "GET";
				webRequest.ContentType = "application/x-www-form-urlencoded";
				webRequest.Timeout = 30000;
				if (!string.IsNullOrEmpty(cookies))
				{
					HttpWebRequest httpWebRequest = webRequest as HttpWebRequest;
					httpWebRequest.Headers.Add(HttpRequestHeader.Cookie, cookies);
				}
				if (!string.IsNullOrEmpty(_strReferer))
				{
					HttpWebRequest httpWebRequest = webRequest as HttpWebRequest;
					httpWebRequest.Referer = _strReferer;
				}
				HttpWebResponse httpWebResponse;
				try
				{
					httpWebResponse = (HttpWebResponse)webRequest.GetResponse();
				}
				catch (WebException ex)
				{
					// Error statuses still carry a response, so the body of a 404 page, for
					// example, is read and returned like a success.
					httpWebResponse = (HttpWebResponse)ex.Response;
				}
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), NetPublicFuncation.responseEncode);
				text = streamReader.ReadToEnd();
				streamReader.Close();
				httpWebResponse.Close();
			}
			catch (Exception)
			{
			}
			return text;
		}

		public static string WebRequestPost(string postUrl, string postData, string _strReferer, Encoding resquestEn, Encoding responseEn, string cookies)
		{
			string text = string.Empty;
			try
			{
				if (resquestEn == null)
				{
					resquestEn = NetPublicFuncation.defualtEncode;
				}
				// A null request encoding means UTF-8; ContentLength below uses the byte count,
				// not the character count, so multibyte text is sized correctly.
				byte[] bytes = resquestEn.GetBytes(postData);
				WebRequest webRequest = WebRequest.Create(postUrl);
				webRequest.Method = "POST";
				webRequest.ContentType = "application/x-www-form-urlencoded";
				webRequest.ContentLength = bytes.Length;
				webRequest.Timeout = 30000;
				HttpWebRequest httpWebRequest = webRequest as HttpWebRequest;
				// Sends the body at once instead of waiting for a 100 Continue reply; with
				// redirects off, the body of a 3xx response is what gets returned.
				httpWebRequest.ServicePoint.Expect100Continue = false;
				httpWebRequest.AllowAutoRedirect = false;
				httpWebRequest.Accept = "AcceptPlaceholder";
				httpWebRequest.Headers.Add("Accept-Language", "AcceptLanguagePlaceholder");
				httpWebRequest.Headers.Add("HeaderNamePlaceholder", "HeaderValuePlaceholder");
				httpWebRequest.KeepAlive = true;
				httpWebRequest.Headers.Add("Origin", "http://origin.example");
				if (!string.IsNullOrEmpty(cookies))
				{
					webRequest.Headers.Add(HttpRequestHeader.Cookie, cookies);
				}
				if (!string.IsNullOrEmpty(_strReferer))
				{
					httpWebRequest.Referer = _strReferer;
				}
				Stream requestStream = webRequest.GetRequestStream();
				requestStream.Write(bytes, 0, bytes.Length);
				requestStream.Flush();
				requestStream.Close();
				HttpWebResponse httpWebResponse;
				try
				{
					httpWebResponse = (HttpWebResponse)webRequest.GetResponse();
				}
				catch (WebException ex)
				{
					httpWebResponse = (HttpWebResponse)ex.Response;
				}
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), responseEn ?? NetPublicFuncation.responseEncode);
				text = streamReader.ReadToEnd();
				streamReader.Close();
				httpWebResponse.Close();
			}
			catch (Exception)
			{
			}
			return text;
		}

		public static async Task<string> CheckUpdate(string UpdateURL, string ver)
		{
			string data;
			string result;
			Dictionary<string, string> updateDic;
			// Runs the blocking GET on a background task; ver is appended directly to UpdateURL
			// with no separator or escaping.
			data = await TaskEx.Run<string>(() => NetPublicFuncation.WebRequestGet(UpdateURL + ver, null, null));
			updateDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(data);
			// An empty reply deserializes to null and "{}" has no entries, both giving "";
			// {"downloadURL":"a"} gives "a", while a non-empty object without that key throws
			// KeyNotFoundException out of the task.
			result = ((updateDic != null && updateDic.Count > 0) ? updateDic["downloadURL"] : "");
			return result;
		}

		/// <summary>
		/// Request-body fallback when a caller passes null; the response fallback below is what
		/// WebRequestGet always uses.
		/// </summary>
		private static readonly Encoding defualtEncode;

		private static Encoding responseEncode;

		public delegate void DelegateHandler(object obj);
	}
}
