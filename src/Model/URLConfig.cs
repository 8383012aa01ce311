/*
 * Holds one static table that maps string keys to request addresses or values, built once when the
 * class is first used; most entries are fixed literals, and the last three are read from
 * application configuration at that moment.
 */
using System.Collections.Generic;

namespace TelroNor.Model
{
	public class URLConfig
	{
		/// <summary>
		/// Instances carry no state; the table is reached through the class itself.
		/// </summary>
		public URLConfig()
		{
		}

		/// <summary>
		/// The collection initializer calls Add for each pair, so a repeated key would throw during
		/// type initialization and break every later use of the class; configuration changes made
		/// after that are not seen, because the three lookups run only once.
		/// </summary>
		public static Dictionary<string, string> Dic_URL = new Dictionary<string, string>
		{
			{ "Key01", "Value01" },
			{ "Key02", "http://localhost:4010/api/Student/StudentLogin" },
			{ "Key03", "Value03" },
			{ "Key04", "Value04" },
			{ "Key05", "Value05" },
			{ "Key06", "Value06" },
			{ "Key07", "Value07" },
			{ "Key08", "Value08" },
			{ "Key09", "Value09" },
			{ "Key10", "Value10" },
			{ "Key11", "Value11" },
			{ "Key12", "Value12" },
			{ "Key13", "Value13" },
			{ "Key14", "Value14" },
			{ "Key15", "Value15" },
			{ "Key16", "Value16" },
			{ "Key17", "Value17" },
			{ "Key18", "Value18" },
			{ "Key19", "Value19" },
			{ "Key20", "Value20" },
			{ "Key21", "Value21" },
			{ "Key22", "Value22" },
			{ "Key23", "Value23" },
			{ "Key24", "Value24" },
			{ "Key25", "Value25" },
			{ "Key26", "Value26" },
			{ "Key27", "Value27" },
			{ "Key28", "Value28" },
			{ "Key29", "Value29" },
			{ "Key30", "Value30" },
			{ "Key31", "Value31" },
			{ "Key32", "Value32" },
			{ "Key33", "Value33" },
			{ "Key34", "Value34" },
			{ "Key35", "Value35" },
			{ "Key36", "Value32" },
			{ "Key37", "Value37" },
			{ "Key38", "Value38" },
			{ "Key39", "Value39" },
			{ "Key40", "Value40" },
			{ "Key41", "Value41" },
			{ "Key42", "Value42" },
			{ "Key43", "Value43" },
			{ "Key44", "Value44" },
			{ "Key45", "Value45" },
			{ "Key46", "Value46" },
			{ "Key47", "Value47" },
			{ "Key48", "Value48" },
			{ "Key49", "Value49" },
			{ "Key50", "Value50" },
			{ "Key51", "Value51" },
			{ "Key52", "Value52" },
			{ "Key53", "Value53" },
			{ "Key54", "Value54" },
			// 学校服务器的地址，取自config.xml
			{ "UserInfo", TelroNor.Other.PublicProperty.GetAppConfig("UserInfo") },
			{ "ExamHost", TelroNor.Other.PublicProperty.GetAppConfig("ExamHost") },
			{ "unhandler", TelroNor.Other.PublicProperty.GetAppConfig("unhandler") }
		};
	}
}
