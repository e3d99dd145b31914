/*
 * Property-grid value editor that lets the user pick a valve part from a parts-tree dialog built
 * over the database's cached parts sheets. SetDatabase must be called before ShowDialog, because
 * ShowDialog reads the stored database to build the dialog. The tree root is chosen from the
 * current value's prefix, the current value is pre-expanded, and the selected folder ID replaces
 * the value only when the dialog returns OK.
 */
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
	/// このクラスは弁類を選択する
	/// </summary>
	public class DropDownValveSelectEditor : ValueEditor
	{
		/// <summary>
		/// Set through SetDatabase; ShowDialog dereferences it, so it must be set before the dialog
		/// opens.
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
		/// 編集用のダイアログ.
		/// </summary>
		public override bool IsDialog
		{
			get { return true; }
		}

		/// <summary>
		/// 弁類選択ダイアログ表示
		/// </summary>
		/// <param name="owner">親コントロール</param>
		/// <param name="cellBounds">セル領域</param>
		/// <param name="value">現在値</param>
		/// <returns>変更後の値</returns>
		public override string ShowDialog(Control owner, Rectangle cellBounds, string value)
		{
			PartsSubSetAssemblyFileDialog dialog = new PartsSubSetAssemblyFileDialog(database.CachePartsSheets);
			dialog.Text = "弁類の選択";
			// The second panel is collapsed before the tree is filled.
			dialog.CollapsePanel2();

			// A value already under the damper branch keeps that branch as the root so Expand can
			// find it; any other value, including empty, roots the tree at the valve folder.
			if (!string.IsNullOrEmpty(value) && value.StartsWith(@"ダクト[部材]\換気用配管部材\ダクトE管継手\ボリュームダンパー"))
			{
				dialog.SetRootNodes(@"ダクト[部材]\換気用配管部材\ダクトE管継手\ボリュームダンパー", 0);
			}
			else
			{
				dialog.SetRootNodes(@"配管[部材]\弁類", 0);
			}

			dialog.Expand(value);

			// On OK the result is the dialog's GUID-form folder ID, or "" if no folder was
			// selected; on cancel the original value comes back unchanged.
			if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
			{
				string p = dialog.FolderFullID;
				GC.KeepAlive(this);
				return p;
			}
			GC.KeepAlive(this);
			return value;
		}
	}
}
