using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// One stack of route information texts placed at one base point (in paper coordinates): where
	/// the first text's corner stands, and how far the next text there is pushed.
	/// </summary>
	public class OffsetInfoItem
	{
		/// <summary>The first text of the stack.</summary>
		public EntityKey EntityKey;

		/// <summary>The base point of the stack in paper coordinates (Z = 0).</summary>
		public Point BasePoint;

		/// <summary>The corner of the first text, relative to its offset.</summary>
		public Point TopPoint;

		/// <summary>The offset the next text of the stack is moved by; it grows by each text's extent.</summary>
		public Point Offset;

		public OffsetInfoItem(EntityKey entityKey, Point basePoint, Point topPoint, Point offset)
		{
			EntityKey = entityKey;
			BasePoint = basePoint;
			TopPoint = topPoint;
			Offset = offset;
		}
	}

	/// <summary>
	/// The stacks of the texts placed by one run of a route information text command, so texts
	/// with the same base point are written under one another instead of over one another.
	/// </summary>
	public class OffsetInfos
	{
		private readonly List<OffsetInfoItem> items = new List<OffsetInfoItem>();

		/// <summary>The drawing the texts are placed in.</summary>
		public Database Database { get; private set; }

		public OffsetInfos(Database database)
		{
			Database = database;
		}

		/// <summary>The stack at the base point (compared in X and Y), or null.</summary>
		public OffsetInfoItem Find(Point basePointByPaper)
		{
			return items.Find(item => item.BasePoint.IsNearXY(basePointByPaper));
		}

		public OffsetInfoItem Add(EntityKey entityKey, Point basePointByPaper, Point topPoint, Point offset)
		{
			OffsetInfoItem item = new OffsetInfoItem(entityKey, basePointByPaper, topPoint, offset);
			items.Add(item);
			return item;
		}
	}
}
