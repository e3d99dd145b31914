/*
 * Lets the user build a numeric formula for room specification text and pick how its result is
 * rounded, then checks that formula before the dialog may close with OK. Operator buttons type
 * into a text link box, and the item picker inserts links to room items taken from the shared
 * setting object. StringFormat joins the box's format with the chosen rounding by wrapping it as
 * Round, RoundUp or RoundDown(formula,n). The setter splits such a wrapper back into the box text
 * and a list index. FormClosing swaps every link for a dummy number and parses and evaluates the
 * result, keeping the dialog open on any failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using ValleLia.Tools;
using ValleLia.Tools.NumericalExpressions;
using ValleLia.Math;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 室指定文字列の数式設定ダイアログのダイアログボールーです。
	/// </summary>
	public partial class RoomSpecificationFormulaSettingDialog : System.Windows.Forms.Form, ValleLia.Tools.IHelpTopic
	{
		RoomSpecificationSetting setting = null;
		string bfTitle = "";

		/// <summary>
		/// The setting object is read later for existing titles and room item titles, so it must
		/// not be null when the dialog closes with OK or a picker opens.
		/// </summary>
		public RoomSpecificationFormulaSettingDialog(RoomSpecificationSetting setting, string title)
			: base()
		{
			// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// データ領域のサイズを設定する
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			// The size is read after the font setup and the switch to a sizable border, so the
			// user can enlarge the laid-out dialog but not shrink it below its starting size.
			System.Drawing.Size minSize = this.Size;
			this.MinimumSize = minSize;

			// 設定
			this.setting = setting;
			// The incoming title is kept so the closing check can skip the duplicate test when an
			// existing title is left unchanged.
			this.bfTitle = title;
			this.titleValueBox.Value = title;

			//文字切捨て方法リストをセットアップ
			this.roundListValueBox.Items.AddRange(RoomSpecificationFormulaSettingDialog.GetValueRoundList().GetNameArray());
			// Index 0 is the whole-number round entry, so a new formula defaults to a Round(...,0)
			// wrapper.
			this.roundListValueBox.SelectedIndex = 0;
		}

		/// <summary>
		/// タイトル。
		/// </summary>
		public string Title
		{
			get { return this.titleValueBox.Value; }
		}

		/// <summary>
		/// 室指定文字列の書式化文字列。
		/// </summary>
		public string StringFormat
		{
			get
			{
				// 文字切捨て方法を処理する。
				string priefix = "";
				string suffix = "";
				// Names and values are identical in the rounding list, so this returns the
				// selected label itself.
				string roundListValue = GetValueRoundList().get_ValueOfName((string)roundListValueBox.SelectedItem);
				// The label text carries the rounding rule. The digits after the valvavan give the
				// decimal count, and the parenthesised word gives the type. For example, "1,000.01
				// (切上げ)" yields "RoundUp(" + formula + ",2)".
				Match match = Regex.Match(roundListValue, @"^1,000\.?([0-9]*) \((.+)\)");
				// For "1,000 (四捨五入)", group 1 is empty and the result is "Round(" + formula +
				// ",0)". A label with an unknown type leaves the formula unwrapped.
				if (match.Success && match.Groups.Count >= 3)
				{
					string roundType = match.Groups[2].Value;
					int decimalCount = match.Groups[1].Value.Length;
					if (roundType == "四捨五入")
					{
						priefix = "Round(";
						suffix = "," + decimalCount.ToString() + ")";
					}
					else if (roundType == "切上げ")
					{
						priefix = "RoundUp(";
						suffix = "," + decimalCount.ToString() + ")";
					}
					else if (roundType == "切捨て")
					{
						priefix = "RoundDown(";
						suffix = "," + decimalCount.ToString() + ")";
					}
				}

				return priefix + this.formulaTextLinkBox.StringFormat + suffix;
			}
			set
			{
				// The wrapper must span the whole string, with a single digit 0 to 4. The greedy
				// middle group runs to the last comma, so "Round(MIN(a,b),2)" yields formula
				// "MIN(a,b)" and 2. Singleline lets the formula span lines.
				Match match = Regex.Match(value, @"^(Round(?:Up|Down)?)\((.*),([0-4])\)$", RegexOptions.Singleline);
				if (match.Success && match.Groups.Count >= 4)
				{
					string roundCommand = match.Groups[1].Value;
					string formula = match.Groups[2].Value;
					int decimalCount = StringConvert.ToInt32(match.Groups[3].Value);

					this.formulaTextLinkBox.StringFormat = formula;
					// Plain Round keeps index 0, while RoundUp and RoundDown start at their own
					// whole-number entries (5 and 10). Adding the digit selects the entry, so
					// "RoundDown(x,3)" gives 10 + 3 = 13, "1,000.001 (切捨て)".
					int index = 0;
					ValueList valueList = RoomSpecificationFormulaSettingDialog.GetValueRoundList();
					if (roundCommand == "RoundUp")
					{
						index = valueList.get_IndexOfValue("1,000 (切上げ)");
					}
					else if (roundCommand == "RoundDown")
					{
						index = valueList.get_IndexOfValue("1,000 (切捨て)");
					}
					roundListValueBox.SelectedIndex = index + decimalCount;
				}
				else
				{
					// Without a recognised wrapper the formula box is cleared and the rounding
					// selection is left as it was.
					this.formulaTextLinkBox.StringFormat = "";
				}
			}
		}

		/// <summary>
		/// ヘルプトピックを取得する。
		/// </summary>
		/// <returns>ヘルプトピック。</returns>
		public virtual string GetHelpTopic()
		{
			return "Main.RoomSpecificationBar";
		}

		/// <summary>
		/// 室指定文字列の書式化文字列からリンクパラメータをダミー数値に置換する。
		/// </summary>
		/// <param name="format">室指定文字列の書式化文字列</param>
		/// <returns>リンクパラメータ抽出後の数式</returns>
		private static string ReplaceLinkToDummyValueFromStringFormat(string format)
		{
			// Each link becomes a plain number, and the value rises by one per link, giving
			// 1000001.12345, then 1000002.12345 and so on. This lets the expression parser check
			// the formula without real entity values.
			double dummyValue = 1000001.12345;
			List<StringConvert.FormatComponent> components = StringConvert.DivStringFormat(format);
			foreach (StringConvert.FormatComponent component in components)
			{
				if (component.LinkName != null)
				{
					component.LinkName = null;
					component.EntityID = null;
					component.PropertyID = null;
					component.ParameterType = null;
					component.Value = dummyValue.ToString();
					dummyValue++;
				}
			}
			return StringConvert.JoinStringFormat(components);
		}

		/// <summary>
		/// 文字切捨て方法の戻り値を管理するオブジェクト生成
		/// </summary>
		private static ValleLia.Tools.ValueList GetValueRoundList()
		{
			// The order matters to the StringFormat setter: each rounding type has five
			// consecutive entries with 0 to 4 decimals, in the order round, round up, round down.
			ValleLia.Tools.ValueList TypeValueList = new ValleLia.Tools.ValueList();
			TypeValueList.Add("1,000 (四捨五入)", "1,000 (四捨五入)");
			TypeValueList.Add("1,000.1 (四捨五入)", "1,000.1 (四捨五入)");
			TypeValueList.Add("1,000.01 (四捨五入)", "1,000.01 (四捨五入)");
			TypeValueList.Add("1,000.001 (四捨五入)", "1,000.001 (四捨五入)");
			TypeValueList.Add("1,000.0001 (四捨五入)", "1,000.0001 (四捨五入)");
			TypeValueList.Add("1,000 (切上げ)", "1,000 (切上げ)");
			TypeValueList.Add("1,000.1 (切上げ)", "1,000.1 (切上げ)");
			TypeValueList.Add("1,000.01 (切上げ)", "1,000.01 (切上げ)");
			TypeValueList.Add("1,000.001 (切上げ)", "1,000.001 (切上げ)");
			TypeValueList.Add("1,000.0001 (切上げ)", "1,000.0001 (切上げ)");
			TypeValueList.Add("1,000 (切捨て)", "1,000 (切捨て)");
			TypeValueList.Add("1,000.1 (切捨て)", "1,000.1 (切捨て)");
			TypeValueList.Add("1,000.01 (切捨て)", "1,000.01 (切捨て)");
			TypeValueList.Add("1,000.001 (切捨て)", "1,000.001 (切捨て)");
			TypeValueList.Add("1,000.0001 (切捨て)", "1,000.0001 (切捨て)");
			return TypeValueList;
		}

		/// <summary>
		/// 閉じるのをキャンセルします。
		/// </summary>
		private void RoomSpecificationFormulaSettingDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Only an OK close is validated, so Cancel or the window's close always goes through.
			if (this.DialogResult != System.Windows.Forms.DialogResult.OK) return;

			if (string.IsNullOrEmpty(this.titleValueBox.Value))
			{
				Application.MessageBox.ShowError("タイトル表示名を入力してください。", this.Text);
				e.Cancel = true;
				return;
			}

			// A title is rejected when it matches any title in the setting, unless it equals the
			// unchanged original.
			if ((string.IsNullOrEmpty(this.bfTitle) || this.bfTitle != this.titleValueBox.Value) && Array.IndexOf(setting.GetAllTitles(), this.titleValueBox.Value) >= 0)
			{
				Application.MessageBox.ShowError("指定されたタイトル表示名は既に使用されています。");
				e.Cancel = true;
				return;
			}

			// The string checked here already includes the rounding wrapper from the selected list
			// entry.
			string stringFormat = StringFormat.ToString();
			if (string.IsNullOrWhiteSpace(stringFormat))
			{
				Application.MessageBox.ShowError("計算式を入力してください。", this.Text);
				e.Cancel = true;
				return;
			}

			// 室指定文字列の数式内のリンクパラメータをダミー数値に置換
			stringFormat = RoomSpecificationFormulaSettingDialog.ReplaceLinkToDummyValueFromStringFormat(stringFormat);
			// An invalid formula can show up either as an exception or as a false return, and both
			// keep the dialog open with the same message.
			try
			{
				ExpressionNode root = new ExpressionNode(stringFormat);
				root.ParseExpression();

				//ダミー値で計算実行
				double val = 0;
				// The computed value is thrown away, because only whether the evaluation succeeded
				// matters.
				if (!root.CalculateExpressionTree(ref val))
				{
					Application.MessageBox.ShowError("不正な計算式です。", this.Text);
					e.Cancel = true;
					return;
				}
			}
			catch (NumericalExpressionException)
			{
				Application.MessageBox.ShowError("不正な計算式です。", this.Text);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// 項目を追加ボタンを押したときの処理。
		/// </summary>
		private void AddItemButton_ButtonClick(object sender, System.EventArgs e)
		{
			//ListBoxをセットアップ
			StringCollection items = new StringCollection();
			items.AddRange(this.setting.GetRoomItemTitles());

			ValleLia.Forms.ListBoxDialog dlg = new ValleLia.Forms.ListBoxDialog();
			dlg.Text = "項目を追加";
			dlg.SetItem(items);
			// The dialog key passed here is the same one the link-click picker uses.
			if (Application.ModalDialog.Show(dlg, "Cmd.Drawing.RoomSpecificationFormulaSettingDialog.ListBoxDialog") != System.Windows.Forms.DialogResult.OK) return;
			string selectedItem = dlg.SelectedItem;
			if (string.IsNullOrEmpty(selectedItem)) return;

			// The chosen title is inserted with the "{#EntityID/#}" placeholder and is passed in
			// braces as well. Focus then returns to the box so typing can continue.
			this.formulaTextLinkBox.InsertValue("", "{#EntityID/#}", selectedItem, "", "{" + selectedItem + "}");
			this.formulaTextLinkBox.Select();
		}

		/// <summary>
		/// 加算ボタンを押したときの処理。
		/// </summary>
		private void AddButton_ButtonClick(object sender, System.EventArgs e)
		{
			// Setting SelectedText replaces the current selection, or inserts at the caret when
			// nothing is selected.
			this.formulaTextLinkBox.SelectedText = "+";
		}

		/// <summary>
		/// 減算ボタンを押したときの処理。
		/// </summary>
		private void SubtractButton_ButtonClick(object sender, System.EventArgs e)
		{
			this.formulaTextLinkBox.SelectedText = "-";
		}

		/// <summary>
		/// 乗算ボタンを押したときの処理。
		/// </summary>
		private void MultiplyButton_ButtonClick(object sender, System.EventArgs e)
		{
			this.formulaTextLinkBox.SelectedText = "*";
		}

		/// <summary>
		/// 除算ボタンを押したときの処理。
		/// </summary>
		private void DivideButton_ButtonClick(object sender, System.EventArgs e)
		{
			this.formulaTextLinkBox.SelectedText = "/";
		}

		/// <summary>
		/// (ボタンを押したときの処理。
		/// </summary>
		private void OpenParenthesesButton_ButtonClick(object sender, System.EventArgs e)
		{
			this.formulaTextLinkBox.SelectedText = "(";
		}

		/// <summary>
		/// )ボタンを押したときの処理。
		/// </summary>
		private void CloseParenthesesButton_ButtonClick(object sender, System.EventArgs e)
		{
			this.formulaTextLinkBox.SelectedText = ")";
		}

		/// <summary>
		/// MINボタンを押したときの処理。
		/// </summary>
		private void MinButton_ButtonClick(object sender, System.EventArgs e)
		{
			string priefix = "MIN(";
			string suffix = ")";
			// This wraps the current selection, so selecting "a,b" gives "MIN(a,b)". With no
			// selection it inserts an empty "MIN()".
			this.formulaTextLinkBox.SelectedText = priefix + this.formulaTextLinkBox.SelectedText + suffix;
		}

		/// <summary>
		/// MAXボタンを押したときの処理。
		/// </summary>
		private void MaxButton_ButtonClick(object sender, System.EventArgs e)
		{
			string priefix = "MAX(";
			string suffix = ")";
			this.formulaTextLinkBox.SelectedText = priefix + this.formulaTextLinkBox.SelectedText + suffix;
		}

		/// 定義パラメータをクリックした時のイベント。
		private void FormulaTextLinkBox_LinkParameterClicked(object sender, System.EventArgs e)
		{
			// 定義パラメータに対し左クリックされた場合。
			ValleLia.Forms.Controls.TextLinkBox clickedTextLinkBox = sender as ValleLia.Forms.Controls.TextLinkBox;
			// The handler only works with a TextLinkBox sender, since it needs that box's
			// clicked-link index and property ID.
			if (clickedTextLinkBox == null) return;

			// ListBoxをセットアップ
			StringCollection items = new StringCollection();
			items.AddRange(setting.GetRoomItemTitles());

			ValleLia.Forms.ListBoxDialog dlg = new ValleLia.Forms.ListBoxDialog();
			dlg.SetItem(items);
			// The clicked link's current property ID is preselected, so confirming the dialog
			// unchanged keeps the same item.
			dlg.SelectedItem = clickedTextLinkBox.onLinkPropertyID;
			if (Application.ModalDialog.Show(dlg, "Cmd.Drawing.RoomSpecificationFormulaSettingDialog.ListBoxDialog") != System.Windows.Forms.DialogResult.OK) return;
			string selectedItem = dlg.SelectedItem;
			if (string.IsNullOrEmpty(selectedItem)) return;

			// This replaces the clicked link at its index instead of inserting a new one, leaving
			// the rest of the formula untouched.
			this.formulaTextLinkBox.SetAtValue(clickedTextLinkBox.onLinkIndex, "", "{#EntityID/#}", selectedItem, "", "{" + selectedItem + "}");
		}
	}
}
