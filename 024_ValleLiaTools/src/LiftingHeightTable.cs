/*
 * Lookup table with pipe sizes as numeric row headers and joint-type names as text column headers,
 * read from the workbook sheet named after the pipe kind. GetLength finds the nearest size row.
 * When the size sits halfway between two rows, it returns the larger of the two entries.
 */
namespace ValleLia.Tools
{
	public class LiftingHeightTable : XmlTable
	{
		private LiftingHeightInterval.PipeKinds kind;

		public LiftingHeightTable( LiftingHeightInterval.PipeKinds kind) : base()
		{
			this.kind = kind;
			// These flag defaults can still be overridden by the sheet's ColumnHeader attributes
			// or by stored settings.
			rowNumber = true;
			columnNumber = false;
		}

		public override void Load(SettingsProvider settings, string baseKey)
		{
			base.Load(settings, baseKey);
		}

        /// <summary>
        /// Excelから取り込む
        /// </summary>
        /// <param name="filename"></param>
		public bool Load(string filename)
		{
			return Load(filename, kind.ToString());
		}

		public override void Save(SettingsProvider settings, string baseKey)
		{
			base.Save(settings, baseKey);
		}

		/// <summary>
		/// 管径と継手種類から土被りを求める
		/// </summary>
		/// <param name="pipeSize"></param>
		/// <param name="jointType"></param>
		/// <returns></returns>
		public double GetLength( double pipeSize, LiftingHeightResult.ResultKinds jointType)
		{
			double length = 0;
			if (GetNearValue( pipeSize, jointType.ToString(), ref length))
			{
				return length;
			}
			// 0 means there is no column for that joint type or there are no numeric rows.
			return 0;
		}

		public LiftingHeightTable Clone()
		{
			LiftingHeightTable table = new LiftingHeightTable(kind);
			table.Copy(this);
			return table;
		}
	}
}
