/*
 * Presents the zone editing modes as a group of image radio buttons and converts between the
 * checked button and a ZoneEditType value. The chosen mode is kept in a static field shared by
 * every instance, so AcquireParameters loads it into the buttons when a panel is set up and
 * UpdateParameters writes the current choice back for the next panel. A mode can also be chosen
 * from a context menu button whose Name is an enum member name. Every checked-state change is
 * passed on to subscribers as PanelChanged, with the panel as sender.
 */
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Forms.Controls;
using System;
using System.Windows.Forms;
#nullable enable

namespace ValleLia.Commands.General
{
	/// <summary>
	/// ZoneEditPanel (任意編集パネル) の概要の説明です。
	/// </summary>
	public class ZoneEditPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// There is one button per selectable mode, and EditType reads only their Checked states;
		/// the enum member DivideLineMove has no button of its own.
		/// </summary>
		private FlatRadioButton radioButtonMove;
		private FlatRadioButton radioButtonDelete;
		private FlatRadioButton radioButtonAdd;
		private FlatRadioButton radioButtonMoveLine;
		private FlatRadioButton radioButtonDivideLine;
		private FlatRadioButton radioButtonCurve;
		private FlatRadioButton radioButtonModifyEdge;
		private FlatRadioButton radioButtonCombi;
		private FlatRadioButton radioButtonDivide;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// タイプを示す列挙体を定義する
		/// </summary>
		public enum ZoneEditType
		{
			/// <summary>
			/// 辺移動
			/// </summary>
			MoveLine,
			/// <summary>
			/// 辺分割
			/// </summary>
			DivideLine,
			/// <summary>
			/// 頂点追加
			/// </summary>
			AddPoint,
			/// <summary>
			/// 頂点削除
			/// </summary>
			DeletePoint,
			/// <summary>
			/// 頂点移動
			/// </summary>
			MovePoint,
			/// <summary>
			/// 移動曲線
			/// </summary>
			Curve,
			/// <summary>
			/// 辺の修正
			/// </summary>
			ModifyEdge,
			/// <summary>
			/// 同時移動分割
			/// </summary>
			DivideLineMove,
			/// <summary>
			/// 分割
			/// </summary>
			Divide,
			/// <summary>
			/// 結合
			/// </summary>
			Combi
		}
		// 変数定義 --------------------------------------------------------------
		// 保存用変数
		private static ZoneEditType type = ZoneEditType.MoveLine;
		// -----------------------------------------------------------------------

		/// <summary>
		/// ZoneEditPanel のインスタンスを初期化する
		/// </summary>
		public ZoneEditPanel()
		{
			// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();

			// DPI の異なる環境でも同じフォントになるように、フォントを再設定する。
			DpiHelper.SetupDefaultFont(this);

			// タイトルを変更
			this.Text = "編集方法";
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// base.Dispose runs in the finally block so the control's own resources are still
			// released when disposing the designer container throws.
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoneEditPanel));
			this.radioButtonMove = new FlatRadioButton();
			this.radioButtonDelete = new FlatRadioButton();
			this.radioButtonAdd = new FlatRadioButton();
			this.radioButtonMoveLine = new FlatRadioButton();
			this.radioButtonDivideLine = new FlatRadioButton();
			this.radioButtonCurve = new FlatRadioButton();
			this.radioButtonModifyEdge = new FlatRadioButton();
			this.radioButtonCombi = new FlatRadioButton();
			this.radioButtonDivide = new FlatRadioButton();
			this.SuspendLayout();
			// 
			// radioButtonMove
			// 
			resources.ApplyResources(this.radioButtonMove, "radioButtonMove");
			this.radioButtonMove.ButtonImageKey = "Cmd.General.ZoneEdit.MovePoint";
			this.radioButtonMove.LargeImage = true;
			this.radioButtonMove.Name = "radioButtonMove";
			this.radioButtonMove.ShowImage = true;
			this.radioButtonMove.Vertical = true;
			this.radioButtonMove.CheckedChanged += new System.EventHandler(this.RadioButtonMove_CheckedChanged);
			// 
			// radioButtonDelete
			// 
			resources.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
			this.radioButtonDelete.ButtonImageKey = "Cmd.General.ZoneEdit.DeletePoint";
			this.radioButtonDelete.LargeImage = true;
			this.radioButtonDelete.Name = "radioButtonDelete";
			this.radioButtonDelete.ShowImage = true;
			this.radioButtonDelete.Vertical = true;
			this.radioButtonDelete.CheckedChanged += new System.EventHandler(this.RadioButtonDelete_CheckedChanged);
			// 
			// radioButtonAdd
			// 
			resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
			this.radioButtonAdd.ButtonImageKey = "Cmd.General.ZoneEdit.AddPoint";
			this.radioButtonAdd.LargeImage = true;
			this.radioButtonAdd.Name = "radioButtonAdd";
			this.radioButtonAdd.ShowImage = true;
			this.radioButtonAdd.Vertical = true;
			this.radioButtonAdd.CheckedChanged += new System.EventHandler(this.RadioButtonAdd_CheckedChanged);
			// 
			// radioButtonMoveLine
			// 
			resources.ApplyResources(this.radioButtonMoveLine, "radioButtonMoveLine");
			this.radioButtonMoveLine.ButtonImageKey = "Cmd.General.ZoneEdit.MoveLine";
			this.radioButtonMoveLine.Checked = true;
			this.radioButtonMoveLine.LargeImage = true;
			this.radioButtonMoveLine.Name = "radioButtonMoveLine";
			this.radioButtonMoveLine.ShowImage = true;
			this.radioButtonMoveLine.TabStop = true;
			this.radioButtonMoveLine.Vertical = true;
			this.radioButtonMoveLine.CheckedChanged += new System.EventHandler(this.RadioButtonMoveLine_CheckedChanged);
			// 
			// radioButtonDivideLine
			// 
			resources.ApplyResources(this.radioButtonDivideLine, "radioButtonDivideLine");
			this.radioButtonDivideLine.ButtonImageKey = "Cmd.General.ZoneEdit.DivideLine";
			this.radioButtonDivideLine.LargeImage = true;
			this.radioButtonDivideLine.Name = "radioButtonDivideLine";
			this.radioButtonDivideLine.ShowImage = true;
			this.radioButtonDivideLine.Vertical = true;
			this.radioButtonDivideLine.CheckedChanged += new System.EventHandler(this.RadioButtonDivideLine_CheckedChanged);
			// 
			// radioButtonCurve
			// 
			resources.ApplyResources(this.radioButtonCurve, "radioButtonCurve");
			this.radioButtonCurve.ButtonImageKey = "Cmd.General.ZoneEdit.Curve";
			this.radioButtonCurve.LargeImage = true;
			this.radioButtonCurve.Name = "radioButtonCurve";
			this.radioButtonCurve.ShowImage = true;
			this.radioButtonCurve.Vertical = true;
			this.radioButtonCurve.CheckedChanged += new System.EventHandler(this.RadioButtonCurve_CheckedChanged);
			// 
			// radioButtonModifyEdge
			// 
			resources.ApplyResources(this.radioButtonModifyEdge, "radioButtonModifyEdge");
			this.radioButtonModifyEdge.ButtonImageKey = "Cmd.General.ZoneEdit.ModifyEdge";
			this.radioButtonModifyEdge.LargeImage = true;
			this.radioButtonModifyEdge.Name = "radioButtonModifyEdge";
			this.radioButtonModifyEdge.ShowImage = true;
			this.radioButtonModifyEdge.Vertical = true;
			this.radioButtonModifyEdge.CheckedChanged += new System.EventHandler(this.RadioButtonModifyEdge_CheckedChanged);
			// 
			// radioButtonCombi
			// 
			resources.ApplyResources(this.radioButtonCombi, "radioButtonCombi");
			this.radioButtonCombi.ButtonImageKey = "Cmd.General.ZoneEdit.Combi";
			this.radioButtonCombi.LargeImage = true;
			this.radioButtonCombi.Name = "radioButtonCombi";
			this.radioButtonCombi.ShowImage = true;
			this.radioButtonCombi.Vertical = true;
			this.radioButtonCombi.CheckedChanged += new System.EventHandler(this.RadioButtonCombi_CheckedChanged);
			// 
			// radioButtonDivide
			// 
			resources.ApplyResources(this.radioButtonDivide, "radioButtonDivide");
			this.radioButtonDivide.ButtonImageKey = "Cmd.General.ZoneEdit.Divide";
			this.radioButtonDivide.LargeImage = true;
			this.radioButtonDivide.Name = "radioButtonDivide";
			this.radioButtonDivide.ShowImage = true;
			this.radioButtonDivide.Vertical = true;
			this.radioButtonDivide.CheckedChanged += new System.EventHandler(this.RadioButtonDivide_CheckedChanged);
			// 
			// ZoneEditPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.radioButtonCombi);
			this.Controls.Add(this.radioButtonDivide);
			this.Controls.Add(this.radioButtonModifyEdge);
			this.Controls.Add(this.radioButtonCurve);
			this.Controls.Add(this.radioButtonDivideLine);
			this.Controls.Add(this.radioButtonMoveLine);
			this.Controls.Add(this.radioButtonMove);
			this.Controls.Add(this.radioButtonDelete);
			this.Controls.Add(this.radioButtonAdd);
			this.Name = "ZoneEditPanel";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// 変更されたときに発生する
		/// </summary>
		public event EventHandler? PanelChanged;

		/// <summary>
		/// 各種パラメータを使いやすいように内部変数に転送する
		/// </summary>
		public virtual void AcquireParameters()
		{
			// 編集方法
			EditType = type;
		}

		/// <summary>
		/// 内部変数のパラメータを保存しやすい形にして戻す
		/// </summary>
		public virtual void UpdateParameters()
		{
			// 編集方法
			type = EditType;
		}

		/// <summary>
		/// 編集方法を取得、設定する
		/// </summary>
		public ZoneEditType EditType
		{
			// The buttons are tested in a fixed order, and the first checked one decides the
			// value; for example, with radioButtonCurve checked the result is Curve.
			// radioButtonMove is never tested directly: when none of the other eight buttons is
			// checked, the result falls through to MovePoint.
			get
			{
				if (radioButtonMoveLine.Checked)
					return ZoneEditType.MoveLine;
				else if (radioButtonDivideLine.Checked)
					return ZoneEditType.DivideLine;
				else if (radioButtonAdd.Checked)
					return ZoneEditType.AddPoint;
				else if (radioButtonDelete.Checked)
					return ZoneEditType.DeletePoint;
				else if (radioButtonCurve.Checked)
					return ZoneEditType.Curve;
				else if (radioButtonModifyEdge.Checked)
					return ZoneEditType.ModifyEdge;
				else if (radioButtonDivide.Checked)
					return ZoneEditType.Divide;
				else if (radioButtonCombi.Checked)
					return ZoneEditType.Combi;
				else
					return ZoneEditType.MovePoint;
			}
			set
			{
				// The only action here is checking one button, which raises that button's
				// CheckedChanged and so PanelChanged. A value with no case, such as
				// DivideLineMove, leaves the current selection unchanged.
				switch (value)
				{
					case ZoneEditType.MoveLine:
						radioButtonMoveLine.Checked = true;
						break;
					case ZoneEditType.DivideLine:
						radioButtonDivideLine.Checked = true;
						break;
					case ZoneEditType.AddPoint:
						radioButtonAdd.Checked = true;
						break;
					case ZoneEditType.DeletePoint:
						radioButtonDelete.Checked = true;
						break;
					case ZoneEditType.MovePoint:
						radioButtonMove.Checked = true;
						break;
					case ZoneEditType.Curve:
						radioButtonCurve.Checked = true;
						break;
					case ZoneEditType.ModifyEdge:
						radioButtonModifyEdge.Checked = true;
						break;
					case ZoneEditType.Divide:
						radioButtonDivide.Checked = true;
						break;
					case ZoneEditType.Combi:
						radioButtonCombi.Checked = true;
						break;
				}
			}
		}

		/// <summary>
		/// コンテキストメニューから編集方法が変更された場合に、呼び出される
		/// </summary>
		public void OnContextMenuClicked(object? sender, EventArgs e)
		{
			// The menu button's Name must spell an enum member exactly, because Enum.Parse is case
			// sensitive here and throws ArgumentException for an unknown name. For example, a
			// button named Curve selects radioButtonCurve. Senders that are not a FlatButton are
			// ignored.
			if (sender is FlatButton mune)
				this.EditType = (ZoneEditType)Enum.Parse(typeof(ZoneEditType), mune.Name);
		}

		/// <summary>
		/// Each CheckedChanged handler reports the change with the panel itself as sender, so
		/// subscribers can read EditType without knowing which button fired.
		/// </summary>
		private void RadioButtonMoveLine_CheckedChanged(object? sender, EventArgs e)
		{
			// パネルが変更された時に発生する
			PanelChanged?.Invoke(this, e);
		}

		private void RadioButtonAdd_CheckedChanged(object? sender, EventArgs e)
		{
			// パネルが変更された時に発生する
			PanelChanged?.Invoke(this, e);
		}

		private void RadioButtonMove_CheckedChanged(object? sender, EventArgs e)
		{
			// パネルが変更された時に発生する
			PanelChanged?.Invoke(this, e);
		}

		private void RadioButtonDelete_CheckedChanged(object? sender, EventArgs e)
		{
			// パネルが変更された時に発生する
			PanelChanged?.Invoke(this, e);
		}

		private void RadioButtonDivideLine_CheckedChanged(object? sender, EventArgs e)
		{
			// パネルが変更された時に発生する
			PanelChanged?.Invoke(this, e);
		}

		private void RadioButtonCurve_CheckedChanged(object? sender, EventArgs e)
		{
			// パネルが変更された時に発生する
			PanelChanged?.Invoke(this, e);
		}

		private void RadioButtonModifyEdge_CheckedChanged(object? sender, EventArgs e)
		{
			// パネルが変更された時に発生する
			PanelChanged?.Invoke(this, e);
		}

		private void RadioButtonDivide_CheckedChanged(object? sender, EventArgs e)
		{
			// パネルが変更された時に発生する
			PanelChanged?.Invoke(this, e);
		}

		private void RadioButtonCombi_CheckedChanged(object? sender, EventArgs e)
		{
			// パネルが変更された時に発生する
			PanelChanged?.Invoke(this, e);
		}
	}
}
