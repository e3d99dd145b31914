/*
 * Wraps point reads and writes for optional values: ReadPoint returns null when the reader reports
 * no point, and WritePoint writes nothing for null.
 */
using System;

namespace ValleLia.Tools
{
	public static class Nullable
	{
		public static ValleLia.Math.Point? ReadPoint(DictionaryReader reader, string key)
		{
			ValleLia.Math.Point result = default(ValleLia.Math.Point);

			if (reader.ReadPoint(key, ref result))
				return result;
			return null;
		}

		public static void WritePoint(DictionaryWriter writer, string key, ValleLia.Math.Point? value)
		{
			if (value == null )
				return;
  
			writer.WritePoint(key, value.Value);
		}
	}
}
