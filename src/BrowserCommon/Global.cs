/*
 * Invokes a public method on an object by name through reflection, turning a comma-separated
 * argument string into String, Int32, Boolean or Double values, and also holds two static values
 * that other code can read and set.
 */
using System;

namespace TelroNor.BrowserCommon
{
	public static class Global
	{
		// 为true则重启浏览器
		public static bool RestartBrowser = false;
		// JS执行返回的值
		public static object JsEvaResult = "";
		internal static string CallMethod(object ObjectJs, string methodName, string paramValues)
		{
			Type type = ObjectJs.GetType();
			if (type == null)
			{
				return "类型为null";
			}
			System.Reflection.MethodInfo method = type.GetMethod(methodName);
			if (method == null)
			{
				return "对应方法未找到";
			}
			object[] parameters = null;
			string[] actParams = new string[0];
			// A null argument string gives zero arguments, so only parameterless methods match,
			// while an empty string splits into one empty element; "3,true" becomes ["3","true"].
			if (paramValues != null)
			{
				actParams = paramValues.Split(',');
			}
			parameters = new object[actParams.Length];
			System.Reflection.ParameterInfo[] sysParams = method.GetParameters();
			// The count is checked before any conversion, so a mismatch returns a message string
			// rather than failing inside Invoke.
			if (parameters.Length != sysParams.Length)
			{
				return "参数不匹配";
			}
			for (int index = 0; index < sysParams.Length; index++)
			{
				System.Reflection.ParameterInfo sysParam = sysParams[index];
				// Parameter types other than these four leave null in that slot.
				switch (sysParam.ParameterType.Name)
				{
				case "String":
				{
					string value = actParams[index];
					parameters[index] = value;
					break;
				}
				case "Int32":
				{
					// Parse throws on text that is not a valid number or boolean, and nothing here
					// catches it.
					int value = int.Parse(actParams[index]);
					parameters[index] = value;
					break;
				}
				case "Boolean":
				{
					bool value = bool.Parse(actParams[index]);
					parameters[index] = value;
					break;
				}
				case "Double":
				{
					double value = double.Parse(actParams[index]);
					parameters[index] = value;
					break;
				}
				}
			}
			object res = method.Invoke(ObjectJs, parameters);
			string result = string.Empty;
			// A null return value or a void method yields an empty string.
			if (res != null)
			{
				result = res.ToString();
			}
			return result;
		}
	}
}
