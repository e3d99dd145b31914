using System;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Math = System.Math;
using Rectangle = System.Drawing.Rectangle;

using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	///  このクラスは機器を選択する
	/// </summary>
	public class DropDownMachineSelectEditor : ValueEditor
	{
		/// <summary>
		/// Database
		/// </summary>
		private Database database;

		/// <summary>
		/// SetDatabase
		/// </summary>
		/// <param name="database">database</param>
		public virtual void SetDatabase(Database database)
		{
			this.database = database;
		}

		/// <summary>
		/// 指定された値をプロパティグリッドのセルの表示テキストに変換する
		/// </summary>
		/// <param name="value">値</param>
		/// <returns>表示テキスト</returns>
		public override string ValueToDisplayText(string value)
		{
			return value;
		}

		/// <summary>
		/// 編集用のダイアログ
		/// </summary>
		public override bool IsDialog
		{
			get { return true; }
		}

		/// <summary>
		/// 機器類選択ダイアログ表示
		/// </summary>
		/// <param name="owner">親コントロール</param>
		/// <param name="cellBounds">セル領域</param>
		/// <param name="value">現在値</param>
		/// <returns>変更後の値</returns>
		public override string ShowDialog(Control owner, Rectangle cellBounds, string value)
		{
			// No dialog is shown: whatever the current value, this always returns an empty string,
			// and the stored database is not read here.
			return "";
		}
	}
}
