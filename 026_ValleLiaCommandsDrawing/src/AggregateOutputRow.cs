/*
 * Holds one output row's name, type, value, unit and note text with a nesting level, and builds an
 * indent prefix from that level.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Drawing
{
	public class AggregateOutputRow
	{
		public int Level;
		public string Col0_Name;
		public string Col1_Type;
		public string Col1_TypeFormat;
		public string Col2_Value;
		public string Col3_Unit;
		public string Col4_Note;
		public string Col4_Type;
		public Type Col4_ValueType;
		public Dictionary<string, object> ExtraDict;

		public AggregateOutputRow(int level, string col0, string col1, string col2, string col3, string col4)
		{
			Level = level;
			Col0_Name = col0;
			Col1_Type = col1;
			Col1_TypeFormat = "";
			Col2_Value = col2;
			Col3_Unit = col3;
			Col4_Note = col4;
			// A non-empty note makes the fourth column string-typed; an empty or null note leaves
			// it typed as double.
			if (!string.IsNullOrEmpty(col4))
				Col4_ValueType = typeof(string);
			else
				Col4_ValueType = typeof(double);

			ExtraDict = new Dictionary<string, object>();
		}

		//階層フォーマットを取得
		public string GetLevelFormat()
		{
			var strFormat = "";
			// Level 3 runs i=1,2, giving two pairs of full-width spaces followed by "@"; level 1
			// or below returns an empty string without "@".
			for (var i = 1; i < Level; ++i)
			{
				strFormat += "　　";
			}

			if (!string.IsNullOrEmpty(strFormat))
			{
				strFormat += "@";
			}

			return strFormat;
		}
	}

}
