/*
 * Defines the row data behind the layout tab dialog: group rows, layout rows and viewport rows,
 * which all derive from ItemData, plus the context-menu action that LayoutTabSetting.OnStart runs
 * after OK. Each row type can copy itself from another ItemData through Copy and duplicate itself
 * through Clone, giving a separate editable snapshot. IsChange compares a row against another
 * snapshot field by field and stops at the first difference. Viewport rows also read their print
 * settings and turn them into cell display names through application value lists.
 */
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Math;

using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	public partial class LayoutTabSettingDialog : Form
	{
		/// <summary>
		/// レイアウトグループ情報
		/// </summary>
		public partial class LayoutGroupData : ItemData
		{
			/// <summary>
			/// コピー
			/// </summary>
			/// <param name="sourceData">コピー元データ</param>
			public override void Copy(ItemData sourceData)
			{
				// The name is always copied. Collapse is copied only when the source is also a
				// group row.
				this.Name = sourceData.Name;

				LayoutGroupData layoutGroupData = sourceData as LayoutGroupData;
				if (layoutGroupData != null)
				{
					this.Collapse = layoutGroupData.Collapse;
				}
			}

			/// <summary>
			/// 変更されているか
			/// </summary>
			/// <param name="checkData">変更とともに評価するデータ</param>
			/// <returns>true:変更されている、false:変更はされていない</returns>
			public override bool IsChange(
				ItemData checkData)
			{
				// Only the base check is used, so a change to Collapse does not count as a change.
				return base.IsChange(checkData);
			}
		}

		/// <summary>
		/// レイアウト情報
		/// </summary>
		public class LayoutData : ItemData
		{
			/// <summary>
			/// 複写
			/// </summary>
			public bool Copied;

			/// <summary>
			/// 複写元ID
			/// </summary>
			public uint SourceID;

			/// <summary>
			/// レイアウトID
			/// </summary>
			public uint ID;

			/// <summary>
			/// 色
			/// </summary>
			public uint Color;

			/// <summary>
			/// レイアウトタブを非表示するか
			/// </summary>
			public bool Hide;

			/// <summary>
			/// グループ
			/// </summary>
			public string Group;

			/// <summary>
			/// 用紙サイズ
			/// </summary>
			public string PaperSize;

			/// <summary>
			/// 用紙幅
			/// </summary>
			public double PaperWidth;

			/// <summary>
			/// 用紙高さ
			/// </summary>
			public double PaperHeight;

			/// <summary>
			/// ビュースケール情報 key:ビューポートID value:ビュースケール
			/// </summary>
			public Dictionary<uint, double> ViewScales;

			/// <summary>
			/// 用紙サイズ変更の比率
			/// </summary>
			public double ChangeRatio;

			/// <summary>
			/// 用紙サイズ変更のビュー位置
			/// </summary>
			public ViewRangeSizeF ChangeViewSize;

			/// <summary>
			/// 用紙サイズ変更のビュー比率
			/// </summary>
			public double ChangeViewRatio;

			/// <summary>
			/// 畳み込み
			/// </summary>
			public bool Collapse;

			/// <summary>
			/// 複製
			/// </summary>
			/// <returns>複製データ</returns>
			public override ItemData Clone()
			{
				// Clone goes through Copy, so the clone gets its own ViewScales dictionary and a
				// cloned ChangeViewSize rather than sharing the originals.
				LayoutData layoutData = new LayoutData();
				layoutData.Copy(this);
				return layoutData;
			}

			/// <summary>
			/// コピー
			/// </summary>
			/// <param name="sourceData">コピー元データ</param>
			public override void Copy(ItemData sourceData)
			{
				// Only the name is taken from a source that is not a layout row.
				this.Name = sourceData.Name;

				LayoutData layoutData = sourceData as LayoutData;
				if (layoutData != null)
				{
					this.Copied = layoutData.Copied;

					this.SourceID = layoutData.SourceID;

					this.ID = layoutData.ID;

					this.Color = layoutData.Color;

					this.Hide = layoutData.Hide;

					this.Group = layoutData.Group;

					this.PaperSize = layoutData.PaperSize;
					this.PaperWidth = layoutData.PaperWidth;
					this.PaperHeight = layoutData.PaperHeight;

					this.ViewScales = new Dictionary<uint, double>();
					// Entries are copied into a new dictionary, so later edits to one row's scales
					// do not show in the other.
					foreach (uint key in layoutData.ViewScales.Keys)
					{
						this.ViewScales.Add(key, layoutData.ViewScales[key]);
					}

					this.ChangeRatio = layoutData.ChangeRatio;
					this.ChangeViewSize = layoutData.ChangeViewSize.Clone();
					this.ChangeViewRatio = layoutData.ChangeViewRatio;

					this.Collapse = layoutData.Collapse;
				}
			}

			/// <summary>
			/// 変更されているか
			/// </summary>
			/// <param name="checkData">変更とともに評価するデータ</param>
			/// <returns>true:変更されている、false:変更はされていない</returns>
			public override bool IsChange(
				ItemData checkData)
			{
				if (base.IsChange(checkData))
				{
					return true;
				}

				LayoutData layoutData = checkData as LayoutData;
				if (layoutData != null)
				{
					// A layout marked as copied always counts as changed, whatever its other
					// fields.
					if (this.Copied)
					{// コピーされている
						return true;
					}

					if (this.ID != layoutData.ID)
					{
						return true;
					}

					if (this.Color != layoutData.Color)
					{
						return true;
					}

					if (this.Hide != layoutData.Hide)
					{
						return true;
					}

					if (this.Group != layoutData.Group)
					{
						return true;
					}

					if (this.PaperSize != layoutData.PaperSize)
					{
						return true;
					}
					if (this.PaperWidth != layoutData.PaperWidth)
					{
						return true;
					}
					if (this.PaperHeight != layoutData.PaperHeight)
					{
						return true;
					}

					// ビュースケール情報
					int ViewScalsCount =
						layoutData.ViewScales.Count;
					// Two rows with equal scale counts are still different if any key is missing
					// from the other row or maps to an exactly different value.
					if (this.ViewScales.Count != ViewScalsCount)
					{
						return true;
					}

					foreach (uint key in
						this.ViewScales.Keys)
					{
						if (layoutData.ViewScales.ContainsKey(key))
						{
							double msrc = this.ViewScales[key];
							double mtgt = layoutData.ViewScales[key];
							if (msrc != mtgt)
							{
								return true;
							}
						}
						else
						{
							return true;
						}
					}

					if (this.ChangeRatio != layoutData.ChangeRatio)
					{
						return true;
					}

					// Only the X and Y offsets of the view size are compared. Collapse and
					// SourceID are not part of the comparison.
					ViewRangeSizeF viewRangeSizeSource = this.ChangeViewSize;
					ViewRangeSizeF viewRangeSizeTarget = layoutData.ChangeViewSize;
					if (viewRangeSizeSource.OffsetX != viewRangeSizeTarget.OffsetX)
					{
						return true;
					}
					if (viewRangeSizeSource.OffsetY != viewRangeSizeTarget.OffsetY)
					{
						return true;
					}

					if (this.ChangeViewRatio != layoutData.ChangeViewRatio)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// ビューポート情報
		/// </summary>
		public class ViewportData : ItemData
		{
			/// <summary>
			/// ビューポートID
			/// </summary>
			public uint ID;

			/// <summary>
			/// レイアウトID
			/// </summary>
			public uint LayoutID;

			/// <summary>
			/// 表示領域の中心座標
			/// </summary>
			public Point CenterPoint;

			/// <summary>
			/// プリント設定群
			/// </summary>
			public SettingsProvider PrintSetting;

			/// <summary>
			/// 上面図と一致
			/// </summary>
			public bool CommonTopPlane;

			/// <summary>
			/// ロック状態であるか
			/// </summary>
			public bool Lock;

			#region プロパティ

			/// <summary>
			/// 枠印刷
			/// </summary>
			public bool EnableFramePrint
			{
				get
				{
					// A missing key reads as false.
					return this.PrintSetting.GetBoolean(
						"PrintSettingViewPort.EnablePrint", false);
				}
			}

			/// <summary>
			/// ビューポート名印刷
			/// </summary>
			public bool EnableViewportNamePrint
			{
				get
				{
					return this.PrintSetting.GetBoolean(
						"PrintSettingViewPort.EnableViewportNamePrint", false);
				}
			}

			/// <summary>
			/// ビューポート名印刷区分
			/// </summary>
			public ViewportNamePrintType ViewportNamePrint
			{
				get
				{
					// Without a stored value the name print type defaults to ViewportNameAndScale.
					return this.PrintSetting.GetEnum<ViewportNamePrintType>(
						"PrintSettingViewPort.EnableViewportNamePrint.PrintType", ViewportNamePrintType.ViewportNameAndScale);
				}
			}

			#endregion プロパティ

			/// <summary>
			/// 複製
			/// </summary>
			/// <returns>複製データ</returns>
			public override ItemData Clone()
			{
				// Clone goes through Copy, which clones PrintSetting, so editing the clone's
				// settings leaves the source untouched.
				ViewportData viewportData = new ViewportData();
				viewportData.Copy(this);
				return viewportData;
			}

			/// <summary>
			/// コピー
			/// </summary>
			/// <param name="sourceData">コピー元データ</param>
			public override void Copy(ItemData sourceData)
			{
				// Only the name is taken from a source that is not a viewport row.
				this.Name = sourceData.Name;

				ViewportData viewportData = sourceData as ViewportData;
				if (viewportData != null)
				{
					this.ID = viewportData.ID;
					this.LayoutID = viewportData.LayoutID;

					this.CenterPoint = viewportData.CenterPoint;

					this.PrintSetting = viewportData.PrintSetting.Clone();
					this.CommonTopPlane = viewportData.CommonTopPlane;
					this.Lock = viewportData.Lock;
				}
			}

			/// <summary>
			/// 変更されているか
			/// </summary>
			/// <param name="checkData">変更とともに評価するデータ</param>
			/// <returns>true:変更されている、false:変更はされていない</returns>
			public override bool IsChange(
				ItemData checkData)
			{
				if (base.IsChange(checkData))
				{
					return true;
				}

				ViewportData viewportData = checkData as ViewportData;
				if (viewportData != null)
				{
					if (this.ID != viewportData.ID)
					{
						return true;
					}

					if (this.LayoutID != viewportData.LayoutID)
					{
						return true;
					}

					// The centre is compared with IsNear rather than exact equality, matching how
					// LayoutTabSetting decides whether to move the viewport. CommonTopPlane and
					// Lock are not compared.
					if (!this.CenterPoint.IsNear(viewportData.CenterPoint))
					{
						return true;
					}

					if (!SettingsProvider.Equal(this.PrintSetting, viewportData.PrintSetting))
					{
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// 枠印刷のセルに表示する名前を返す
			/// </summary>
			/// <returns>表示名称</returns>
			public string GetCellDisplayFramePrint()
			{
				const string DialogBooleanDoCancel =
					"BooleanDoCancel";
				// The boolean is turned into its text form, "True" or "False", and looked up in
				// the BooleanDoCancel value list. If that list is missing, the cell shows an empty
				// string.
				ValueList dialogBooleanDoCancel =
					Application.ValueLists[DialogBooleanDoCancel];
				if (dialogBooleanDoCancel != null)
				{
					bool enableFramePrint = this.EnableFramePrint;
					return dialogBooleanDoCancel.get_NameOfValue(enableFramePrint.ToString());
				}

				return "";
			}

			/// <summary>
			/// ビューポート名印刷のセルに表示する名前を返す
			/// </summary>
			/// <returns>表示名称</returns>
			public string GetCellDisplayViewportNamePrint()
			{
				// When name printing is on, the cell shows the print type's name; when it is off,
				// it shows the same name the frame cell shows for false.
				if (this.EnableViewportNamePrint)
				{
					const string DialogViewportNamePrintType =
						"ViewportNamePrintType";
					ValueList dialogViewportNamePrintType =
						Application.ValueLists[DialogViewportNamePrintType];
					if (dialogViewportNamePrintType != null)
					{
						return dialogViewportNamePrintType.get_NameOfValue(this.ViewportNamePrint.ToString());
					}
				}
				else
				{
					const string DialogBooleanDoCancel =
						"BooleanDoCancel";
					ValueList dialogBooleanDoCancel =
						Application.ValueLists[DialogBooleanDoCancel];
					if (dialogBooleanDoCancel != null)
					{
						return dialogBooleanDoCancel.get_NameOfValue(false.ToString());
					}
				}

				return "";
			}

			/// <summary>
			/// プリント設定群の混在プリント設定群に結合する
			/// </summary>
			/// <param name="printSetting">混在プリント設定群</param>
			public void GetCompositedPrintSetting(SettingsProvider printSetting)
			{
				// Used to fold several viewports' settings into one composite. The first viewport,
				// whose target is still empty, copies its whole set. Later ones are merged with
				// UnionKeyWith.
				if (printSetting.Count == 0)
				{
					printSetting.Copy(this.PrintSetting);
				}
				else
				{
					printSetting.UnionKeyWith(this.PrintSetting, false);
				}
			}

			/// <summary>
			/// プリント設定群を別のプリント設定群の値で更新する
			/// </summary>
			/// <param name="printSetting">プリント概要</param>
			public void UpdatePrintSetting(SettingsProvider printSetting)
			{
				// The loop runs over a snapshot of the keys so that writing values into the same
				// settings inside the loop does not disturb the enumeration. Only keys this row
				// already has are updated, and only when the source has a non-empty value for
				// them; keys found only in the source are not added.
				foreach (string key in new List<string>(this.PrintSetting.Keys))
				{
					if (printSetting.ContainsKey(key))
					{
						if (!printSetting.IsExistsEmptyValue(key))
						{
							this.PrintSetting.Dictionary[key] =
								printSetting.Dictionary[key];
						}
					}
				}
			}
		}

		/// <summary>
		/// コンテキストメニューのコマンドで最終的に動作させるコマンド
		/// メインフォームのコマンド処理で実行される
		/// </summary>
		public enum ContextMenuCommands
		{
			/// <summary>
			/// 指定なし
			/// </summary>
			None,
			/// <summary>
			/// 同一位置表示
			/// </summary>
			ViewOnly,
			/// <summary>
			/// 上面図一致
			/// </summary>
			CommonTopPlane,
			/// <summary>
			/// プロパティ（レイアウト）動作
			/// </summary>
			LayoutProperty,
			/// <summary>
			/// プロパティ（空間ビュー）動作
			/// </summary>
			ViewportProperty
		}
	}
}
