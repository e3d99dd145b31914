/*
 * Holds a script entry's type and an optional parameter ID and value as settable properties, with
 * no checks on any of them.
 */
using System;

namespace ValleLia.Tools
{
   public class ScriptInfo
   {
		public enum Type
		{
			None			= 0x0,
			Command	  = 0x1,
			Operation = 0x2,
			Parameter = 0x3,
			Point			= 0x4
			,
			// 呼び出し側が使う項目
			Key = 5,
			Param = 6,
		}
		Type commandType;
		string? paramID;
		string? paramValue;
		public ScriptInfo()
		{

		}
		public Type CommandType { get => commandType; set => commandType = value; }
		public string? ParamID { get => paramID; set => paramID = value; }
		public string? ParamValue { get => paramValue; set => paramValue = value; }
	}
}
