/*
 * Turns the named ranges of a SpreadsheetGear worksheet template into row and column numbers.
 * LiftingHeightTemplateKeys holds the range names. The LiftingHeightTemplateIndex constructor
 * looks each name up once in the given worksheet and stores the Row or Column of that range. The
 * read-only properties then return those numbers to code that writes rows. With a null worksheet
 * or null Cells, every index keeps its default of 0.
 */
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// ExcelSheetTemplate 名前付範囲キー
	/// </summary>
	public class LiftingHeightTemplateKeys
	{
		/// <summary>
		/// Only the Row of this range is read, giving rowIndexEnd.
		/// </summary>
		public const string RowEnd = "End";

		/// <summary>
		/// Each name below is read for its Column; SystemName is also read for its Row, and
		/// Interval's Row doubles as the master row.
		/// </summary>
		public const string ColumnSystemName = "SystemName";
		public const string ColumnPipeName = "PipeName";
		public const string ColumnInterval = "Interval";
		public const string ColumnFlowVolume = "FlowVolume";
		public const string ColumnFlowVelocity = "FlowVelocity";
		public const string ColumnPipeSize = "PipeSize";
		public const string ColumnKind = "Kind";
		public const string ColumnEquivalentLengthPerPiece = "EquivalentLengthPerPiece";
		public const string ColumnQuantity = "Quantity";
		public const string ColumnEquivalentLength = "EquivalentLength";
		public const string ColumnTotalLength = "TotalLength";
		public const string ColumnConversionLength = "ConversionLength";
		public const string ColumnFrictionResistance = "FrictionResistance";
		public const string ColumnResistancePerInterval = "ResistancePerInterval";
		public const string ColumnRemark = "Remark";

		/// <summary>
		/// A second group of column names, read the same way as the ones above.
		/// </summary>
		public const string ColumnMachineName = "MachineName";
		public const string ColumnMachineDrag = "MachineDrag";
		public const string ColumnOtherName = "OtherName";
		public const string ColumnOtherDrag = "OtherDrag";
		public const string ColumnAllowance = "Allowance";
	}

	/// <summary>
	/// ExcelSheetTemplate インデックス
	/// </summary>
	public class LiftingHeightTemplateIndex
	{
		/// <summary>
		/// rowIndexMaster has no range of its own: it is the row of the Interval range, so moving
		/// that range in the template moves both the master row and the Interval column.
		/// </summary>
		public int rowIndexMaster;
		public int rowIndexEnd;
		public int rowIndexSystemName;

		public int columnSystemName;
		public int columnPipeName;
		public int columnInterval;
		public int columnFlowVolume;
		public int columnFlowVelocity;
		public int columnPipeSize;
		public int columnKind;
		public int columnEquivalentLengthPerPiece;
		public int columnQuantity;
		public int columnEquivalentLength;
		public int columnTotalLength;
		public int columnConversionLength;
		public int columnFrictionResistance;
		public int columnResistancePerInterval;
		public int columnRemark;

		public int columnMachineName;
		public int columnMachineDrag;
		public int columnOtherName;
		public int columnOtherDrag;
		public int columnAllowance;

		/// <summary>
		/// The null guard covers only the worksheet and its Cells collection; each name is used as
		/// given as a range address, with no check made here.
		/// </summary>
		public LiftingHeightTemplateIndex(SpreadsheetGear.IWorksheet worksheet)
		{
			if (worksheet != null && worksheet.Cells != null)
			{
				// Row and Column give the first row and column of each named range, so a
				// multi-cell range is identified by its top-left cell.
				this.rowIndexMaster = worksheet.Cells[LiftingHeightTemplateKeys.ColumnInterval].Row;
				this.rowIndexEnd = worksheet.Cells[LiftingHeightTemplateKeys.RowEnd].Row;
				this.rowIndexSystemName = worksheet.Cells[LiftingHeightTemplateKeys.ColumnSystemName].Row;

				this.columnSystemName = worksheet.Cells[LiftingHeightTemplateKeys.ColumnSystemName].Column;
				this.columnPipeName = worksheet.Cells[LiftingHeightTemplateKeys.ColumnPipeName].Column;
				this.columnInterval = worksheet.Cells[LiftingHeightTemplateKeys.ColumnInterval].Column;
				this.columnFlowVolume = worksheet.Cells[LiftingHeightTemplateKeys.ColumnFlowVolume].Column;
				this.columnFlowVelocity = worksheet.Cells[LiftingHeightTemplateKeys.ColumnFlowVelocity].Column;
				this.columnPipeSize = worksheet.Cells[LiftingHeightTemplateKeys.ColumnPipeSize].Column;
				this.columnKind = worksheet.Cells[LiftingHeightTemplateKeys.ColumnKind].Column;
				this.columnEquivalentLengthPerPiece = worksheet.Cells[LiftingHeightTemplateKeys.ColumnEquivalentLengthPerPiece].Column;
				this.columnQuantity = worksheet.Cells[LiftingHeightTemplateKeys.ColumnQuantity].Column;
				this.columnEquivalentLength = worksheet.Cells[LiftingHeightTemplateKeys.ColumnEquivalentLength].Column;
				this.columnTotalLength = worksheet.Cells[LiftingHeightTemplateKeys.ColumnTotalLength].Column;
				this.columnConversionLength = worksheet.Cells[LiftingHeightTemplateKeys.ColumnConversionLength].Column;
				this.columnFrictionResistance = worksheet.Cells[LiftingHeightTemplateKeys.ColumnFrictionResistance].Column;
				this.columnResistancePerInterval = worksheet.Cells[LiftingHeightTemplateKeys.ColumnResistancePerInterval].Column;
				this.columnRemark = worksheet.Cells[LiftingHeightTemplateKeys.ColumnRemark].Column;

				this.columnMachineName = worksheet.Cells[LiftingHeightTemplateKeys.ColumnMachineName].Column;
				this.columnMachineDrag = worksheet.Cells[LiftingHeightTemplateKeys.ColumnMachineDrag].Column;
				this.columnOtherName = worksheet.Cells[LiftingHeightTemplateKeys.ColumnOtherName].Column;
				this.columnOtherDrag = worksheet.Cells[LiftingHeightTemplateKeys.ColumnOtherDrag].Column;
				this.columnAllowance = worksheet.Cells[LiftingHeightTemplateKeys.ColumnAllowance].Column;
			}
		}

		/// <summary>
		/// The fields are public as well, so these properties and the fields always return the same
		/// values.
		/// </summary>
		public int RowIndexMaster
		{
			get
			{
				return this.rowIndexMaster;
			}
		}

		public int RowIndexEnd
		{
			get
			{
				return this.rowIndexEnd;
			}
		}

		public int RowIndexSystemName
		{
			get
			{
				return this.rowIndexSystemName;
			}
		}

		/// <summary>
		/// The ColIndex properties return the matching column fields one-to-one, in the same order
		/// as the keys.
		/// </summary>
		public int ColIndexSystemName
		{
			get
			{
				return this.columnSystemName;
			}
		}

		public int ColIndexPipeName
		{
			get
			{
				return this.columnPipeName;
			}
		}

		public int ColIndexInterval
		{
			get
			{
				return this.columnInterval;
			}
		}

		public int ColIndexFlowVolume
		{
			get
			{
				return this.columnFlowVolume;
			}
		}

		public int ColIndexFlowVelocity
		{
			get
			{
				return this.columnFlowVelocity;
			}
		}

		public int ColIndexPipeSize
		{
			get
			{
				return this.columnPipeSize;
			}
		}

		public int ColIndexKind
		{
			get
			{
				return this.columnKind;
			}
		}

		public int ColIndexEquivalentLengthPerPiece
		{
			get
			{
				return this.columnEquivalentLengthPerPiece;
			}
		}

		public int ColIndexQuantity
		{
			get
			{
				return this.columnQuantity;
			}
		}

		public int ColIndexEquivalentLength
		{
			get
			{
				return this.columnEquivalentLength;
			}
		}

		public int ColIndexTotalLength
		{
			get
			{
				return this.columnTotalLength;
			}
		}

		public int ColIndexConversionLength
		{
			get
			{
				return this.columnConversionLength;
			}
		}

		public int ColIndexFrictionResistance
		{
			get
			{
				return this.columnFrictionResistance;
			}
		}

		public int ColIndexResistancePerInterval
		{
			get
			{
				return this.columnResistancePerInterval;
			}
		}

		public int ColIndexRemark
		{
			get
			{
				return this.columnRemark;
			}
		}

		public int ColIndexMachineName
		{
			get
			{
				return this.columnMachineName;
			}
		}

		public int ColIndexMachineDrag
		{
			get
			{
				return this.columnMachineDrag;
			}
		}

		public int ColIndexOtherName
		{
			get
			{
				return this.columnOtherName;
			}
		}

		public int ColIndexOtherDrag
		{
			get
			{
				return this.columnOtherDrag;
			}
		}

		/// <summary>
		/// Last of the column lookups, taken from the Allowance range.
		/// </summary>
		public int ColIndexAllowance
		{
			get
			{
				return this.columnAllowance;
			}
		}
	}
}
