/*
 * Collects and checks the sizes of a rectangular duct branch with a bent side outlet: an inlet
 * W1/H1, a straight outlet W2/H2 with offsets Y2/Z2, and a branch W3/H3 with offset Z3. The branch
 * bend is given either as a ratio R3 of W3 or as an inner radius RI3 with straight lengths X3/Y3,
 * plus a main length L, a split of W1 into S2/S3, and a T16 flag. Values flow between the boxes, a
 * stored parameter set keyed by prmKey (AcquireParameters/UpdateParameters) and a SettingsProvider
 * for the part (Get/SetSpotPartsParameters). In connect mode, SelectedEntity and
 * SelectedConnectPoints fill that provider from picked ducts and points. SetRadius and
 * SetSplitSize keep the derived fields consistent whenever an input changes, and aVailable stops
 * the S2/S3 handlers from feeding back into each other.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// ダクトの分岐と曲り部品のユーザーコントロールです。
	/// </summary>
	public partial class DuctCtrlBranch : SpotPartsControl, IMoveFocusByEnterKey
	{
		/// <summary>
		/// False until OnInitializeCtrl completes, so the S2/S3 text handlers do nothing before
		/// then. Those handlers clear it while they write the other split box, and
		/// SetSpotPartsParameters clears it while loading split values, so one box updating the
		/// other does not re-enter the first one's handler.
		/// </summary>
		private bool aVailable;

		/// <summary>
		/// ダクトの分岐と曲り部品のユーザーコントロールのインスタンスを初期化します。
		/// </summary>
		public DuctCtrlBranch()
		{
			// Stays false if InitializeComponent or the font setup throws; the finally block then
			// disposes the half-built control before the exception leaves the constructor.
			bool initialized = false;
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// コントロールを初期化します。
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public override void OnInitializeCtrl()
		{
			// Any exception during setup is swallowed; aVailable then stays false, so the S2/S3
			// handlers remain inert.
			try
			{
				// When editing an existing part, placement method and left/right choice cannot
				// change; the block after the lists also disables the offset boxes.
				if (Arg.IsEdit)
				{
					radioButtonPoint.Enabled = false;
					radioButtonEntity.Enabled = false;
					label1.Enabled = false;
					flatButtonR.Enabled = false;
					flatButtonL.Enabled = false;
				}
				// Each box is given an item list by key, so all three widths share "Duct.Width",
				// all heights "Duct.Height", and so on; W1 and Length also pass a value (800 and
				// 900) that the others do not.
				SetComboBoxItem(comboBoxW1, "Duct.Width", 800.0);
				SetComboBoxItem(comboBoxH1, "Duct.Height");
				SetComboBoxItem(comboBoxW2, "Duct.Width");
				SetComboBoxItem(comboBoxH2, "Duct.Height");
				SetComboBoxItem(comboBoxY2, "Duct.Offset");
				SetComboBoxItem(comboBoxZ2, "Duct.Offset");
				SetComboBoxItem(comboBoxW3, "Duct.Width");
				SetComboBoxItem(comboBoxH3, "Duct.Height");
				SetComboBoxItem(comboBoxR3, "Duct.R");
				SetComboBoxItem(comboBoxRI3, "Duct.Length2");
				SetComboBoxItem(comboBoxX3, "Duct.Length2");
				SetComboBoxItem(comboBoxY3, "Duct.Length2");
				SetComboBoxItem(comboBoxZ3, "Duct.Offset");
				SetComboBoxItem(comboBoxLength, "Duct.Length", 900.0);
				// Index 0 is the cross-sectional area ratio split and index 1 is the actual-size
				// split; SetSplitSize, UpdateEnabled, IsValid and the Distribution mapping all
				// depend on this order.
				comboBoxSplitType.Items.Add("断面積比");
				comboBoxSplitType.Items.Add("実寸");
				SetComboBoxItem(comboBoxS2, "Duct.Width");
				SetComboBoxItem(comboBoxS3, "Duct.Width");
				// Y2, Z2 and Z3 are disabled in edit mode because GetSpotPartsParameters writes
				// these offsets only when placing a new part.
				if (Arg.IsEdit)
				{
					radioButtonEntity.Enabled = false;
					radioButtonPoint.Enabled = false;
					flatButtonL.Enabled = false;
					flatButtonR.Enabled = false;
					comboBoxY2.Enabled = false;
					comboBoxZ2.Enabled = false;
					comboBoxZ3.Enabled = false;
				}
				aVailable = true;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// 部品の、ダクトパラメータを取得します。
		/// </summary>
		/// <returns>部品の、ダクトパラメータ。</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public override SettingsProvider GetSpotPartsParameters()
		{
			// Built fresh on each call from the current box contents; most sizes are passed as
			// text, while the offsets are passed as numbers.
			SettingsProvider @params = new SettingsProvider();
			// With IsDuctSwapWH true while editing, each box's text is written under the opposite
			// key (the W1 box goes to Duct_H1). SetSpotPartsParameters swaps the same way, so a
			// load followed by a save returns every value to its own box.
			if (Arg.IsEdit && IsDuctSwapWH())
			{
				@params.set_String("Duct_W1", comboBoxH1.Text);
				@params.set_String("Duct_H1", comboBoxW1.Text);
				@params.set_String("Duct_W2", comboBoxH2.Text);
				@params.set_String("Duct_H2", comboBoxW2.Text);
				@params.set_String("Duct_W3", comboBoxH3.Text);
				@params.set_String("Duct_H3", comboBoxW3.Text);
			}
			else
			{
				@params.set_String("Duct_W1", comboBoxW1.Text);
				@params.set_String("Duct_H1", comboBoxH1.Text);
				@params.set_String("Duct_W2", comboBoxW2.Text);
				@params.set_String("Duct_H2", comboBoxH2.Text);
				@params.set_String("Duct_W3", comboBoxW3.Text);
				@params.set_String("Duct_H3", comboBoxH3.Text);
			}
			if (!Arg.IsEdit)
			{
				@params.set_String("Y2(ずれ)", comboBoxY2.Text);
				// Same condition as GetDefaultMatrix. When L is chosen in point mode the section
				// is aligned to the top (天端) and the Z offset is negated, e.g. Z2 = 50 is written
				// as -50; otherwise the bottom (下端) is used with Z2 as entered.
				if (!flatButtonR.Checked && !IsConnectMode())
				{
					@params.set_String("揃え(断面)2", "天端");
					@params.set_Double("Z2(ずれ)", comboBoxZ2.ValueDouble * -1.0);
				}
				else
				{
					@params.set_String("揃え(断面)2", "下端");
					@params.set_Double("Z2(ずれ)", comboBoxZ2.ValueDouble);
				}
			}
			// The bend values are written in both bend modes; in ratio mode SetRadius has already
			// filled RI3, X3 and Y3 from R3.
			@params.set_String("CurveRadiusOfInside", comboBoxRI3.Text);
			@params.set_String("LengthX", comboBoxX3.Text);
			@params.set_String("LengthY", comboBoxY3.Text);
			if (!Arg.IsEdit)
			{
				if (!flatButtonR.Checked && !IsConnectMode())
				{
					@params.set_String("揃え(断面)3", "天端");
					@params.set_Double("Z3(ずれ)", comboBoxZ3.ValueDouble * -1.0);
				}
				else
				{
					@params.set_String("揃え(断面)3", "下端");
					@params.set_Double("Z3(ずれ)", comboBoxZ3.ValueDouble);
				}
			}
			@params.set_String("Length", comboBoxLength.Text);
			// Always 90 here; SelectedEntity and SelectedConnectPoints may work with other angles
			// in the connect-mode provider.
			@params.set_String("角度", "90");
			// Index 0 gives 0 and any other index, including -1 when nothing is selected, gives 2;
			// SetSpotPartsParameters maps any non-zero value back to index 1.
			int distribution = (comboBoxSplitType.SelectedIndex != 0) ? 2 : 0;
			@params.set_Int32("Distribution", distribution);
			// Only S3 is passed; S2 is always recovered as W1 − S3.
			@params.set_String("DistributeSize", comboBoxS3.Text);
			@params.set_Boolean("T16", checkBoxT16.Checked);
			// Keeps this control reachable until the method has finished; the same call ends most
			// methods below.
			GC.KeepAlive(this);
			return @params;
		}

		/// <summary>
		/// 部品のダクトパラメータを設定します。
		/// </summary>
		/// <param name="params">部品のダクトパラメータ。</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			// Assumes the edited entity is a PartsEntity; the cast throws otherwise. An upward
			// normal (Z > 0) selects L, anything else selects R.
			ValleLia.Math.Point normal = ((PartsEntity)Arg.EditSelectEntityBase).Normal;
			if (normal.Z > 0.0)
			{
				flatButtonR.Checked = false;
				flatButtonL.Checked = !flatButtonR.Checked;
			}
			else
			{
				flatButtonR.Checked = true;
				flatButtonL.Checked = !flatButtonR.Checked;
			}
			// The offsets are read only when not editing; every GetDouble here falls back to the
			// box's current value when the key is absent.
			if (!Arg.IsEdit)
			{
				comboBoxY2.ValueDouble = @params.GetDouble("Y2(ずれ)", comboBoxY2.ValueDouble);
				comboBoxZ2.ValueDouble = @params.GetDouble("Z2(ずれ)", comboBoxZ2.ValueDouble);
				comboBoxZ3.ValueDouble = @params.GetDouble("Z3(ずれ)", comboBoxZ3.ValueDouble);
			}
			if (Arg.IsEdit && IsDuctSwapWH())
			{
				comboBoxW1.ValueDouble = @params.GetDouble("Duct_H1", comboBoxW1.ValueDouble);
				comboBoxH1.ValueDouble = @params.GetDouble("Duct_W1", comboBoxH1.ValueDouble);
				comboBoxW2.ValueDouble = @params.GetDouble("Duct_H2", comboBoxW2.ValueDouble);
				comboBoxH2.ValueDouble = @params.GetDouble("Duct_W2", comboBoxH2.ValueDouble);
				comboBoxW3.ValueDouble = @params.GetDouble("Duct_H3", comboBoxW3.ValueDouble);
				comboBoxH3.ValueDouble = @params.GetDouble("Duct_W3", comboBoxH3.ValueDouble);
			}
			else
			{
				comboBoxW1.ValueDouble = @params.GetDouble("Duct_W1", comboBoxW1.ValueDouble);
				comboBoxH1.ValueDouble = @params.GetDouble("Duct_H1", comboBoxH1.ValueDouble);
				comboBoxW2.ValueDouble = @params.GetDouble("Duct_W2", comboBoxW2.ValueDouble);
				comboBoxH2.ValueDouble = @params.GetDouble("Duct_H2", comboBoxH2.ValueDouble);
				comboBoxW3.ValueDouble = @params.GetDouble("Duct_W3", comboBoxW3.ValueDouble);
				comboBoxH3.ValueDouble = @params.GetDouble("Duct_H3", comboBoxH3.ValueDouble);
			}
			comboBoxRI3.ValueDouble = @params.GetDouble("CurveRadiusOfInside", comboBoxRI3.ValueDouble);
			comboBoxX3.ValueDouble = @params.GetDouble("LengthX", comboBoxX3.ValueDouble);
			comboBoxY3.ValueDouble = @params.GetDouble("LengthY", comboBoxY3.ValueDouble);
			// Equal RI3, X3 and Y3 are read back as ratio mode with R3 = (RI3 + W3/2) / W3, e.g.
			// RI3 = 200 and W3 = 400 give (200 + 200) / 400 = 1.0, the inverse of SetRadius; any
			// other combination selects inner-radius mode.
			if (comboBoxRI3.ValueDouble == comboBoxX3.ValueDouble && comboBoxRI3.ValueDouble == comboBoxY3.ValueDouble)
			{
				double centerRadius = comboBoxRI3.ValueDouble + comboBoxW3.ValueDouble * 0.5;
				double ratio = Calc.Round(centerRadius / comboBoxW3.ValueDouble);
				comboBoxR3.ValueDouble = ratio;
				radioButtonR3.Checked = true;
			}
			else
			{
				radioButtonRI3.Checked = true;
			}
			comboBoxLength.ValueDouble = @params.GetDouble("Length", comboBoxLength.ValueDouble);
			// Falls back to the current index when the key is absent; any non-zero stored value
			// selects the actual-size split.
			int distribution = @params.GetInt32("Distribution", comboBoxSplitType.SelectedIndex);
			comboBoxSplitType.SelectedIndex = ((distribution != 0) ? 1 : 0);
			// Clears aVailable so writing S3 and S2 below does not run the handlers that would
			// recompute one from the other; the old value is restored afterwards.
			bool available = aVailable;
			aVailable = false;
			// For actual size, S3 defaults to half of W1 rounded to 0 digits (W1 = 800 gives 400)
			// and S2 takes the remainder; otherwise the area-ratio split is recomputed.
			if (comboBoxSplitType.SelectedIndex == 1)
			{
				double halfW1 = comboBoxW1.ValueDouble * 0.5;
				comboBoxS3.ValueDouble = @params.GetDouble("DistributeSize", Calc.Round(halfW1, 0));
				comboBoxS2.ValueDouble = comboBoxW1.ValueDouble - comboBoxS3.ValueDouble;
			}
			else
			{
				SetSplitSize(0);
			}
			aVailable = available;
			checkBoxT16.Checked = @params.GetBoolean("T16", checkBoxT16.Checked);
			raise_ImageChanged(null, null);
		}

		/// <summary>
		/// 部品ごとの制御点に合わすための変換式を取得します。
		/// </summary>
		/// <returns>部品ごとの制御点に合わすための変換式。</returns>
		public override Matrix GetDefaultMatrix()
		{
			// Identity only for the L direction in point mode; R, and every connect-mode case,
			// rotate 180 degrees about X.
			if (!flatButtonR.Checked && !IsConnectMode())
			{
				Matrix identity = Matrix.Identity;
				GC.KeepAlive(this);
				return identity;
			}
			Matrix rotation = Matrix.RotationX(180.0);
			GC.KeepAlive(this);
			return rotation;
		}

		/// <summary>
		/// 登録または更新する、部品項目を取得します。
		/// </summary>
		/// <returns>登録または更新する、部品項目。</returns>
		public override PartsItem GetPartsItem()
		{
			// Sizes are handed to the base overload in the order W1, H1, W2, H2, W3, H3.
			List<double> list = new List<double>();
			list.Add(comboBoxW1.ValueDouble);
			list.Add(comboBoxH1.ValueDouble);
			list.Add(comboBoxW2.ValueDouble);
			list.Add(comboBoxH2.ValueDouble);
			list.Add(comboBoxW3.ValueDouble);
			list.Add(comboBoxH3.ValueDouble);
			PartsItem partsItem = GetPartsItem(list.ToArray());
			GC.KeepAlive(this);
			return partsItem;
		}

		/// <summary>
		/// ダクトのパラメータを取得します。
		/// </summary>
		/// <param name="prmKey">パラメータキー。</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public override void AcquireParameters(string prmKey)
		{
			// The point/entity choice is stored under a fixed key not prefixed by prmKey; point
			// mode and R are the defaults for a new part.
			if (!Arg.IsEdit)
			{
				radioButtonPoint.Checked = Parameters.GetBoolean("Cmd.Parts.SpotParts.SetPoint", true);
				radioButtonEntity.Checked = !radioButtonPoint.Checked;
				flatButtonR.Checked = Parameters.GetBoolean(prmKey + "SelR", true);
				flatButtonL.Checked = !flatButtonR.Checked;
				comboBoxY2.ValueDouble = Parameters.GetDouble(prmKey + "Y2", 0.0);
				comboBoxZ2.ValueDouble = Parameters.GetDouble(prmKey + "SideZ2", 0.0);
				comboBoxZ3.ValueDouble = Parameters.GetDouble(prmKey + "SideZ3", 0.0);
			}
			else
			{
				// In edit mode the offsets are emptied; IsValid does not check them when editing.
				comboBoxY2.Text = "";
				comboBoxZ2.Text = "";
				comboBoxZ3.Text = "";
			}
			// Each value falls back to the box's current content when nothing is stored under the
			// key.
			comboBoxW1.ValueDouble = Parameters.GetDouble(prmKey + "W1", comboBoxW1.ValueDouble);
			comboBoxH1.ValueDouble = Parameters.GetDouble(prmKey + "H1", comboBoxH1.ValueDouble);
			comboBoxW2.ValueDouble = Parameters.GetDouble(prmKey + "W2", comboBoxW2.ValueDouble);
			comboBoxH2.ValueDouble = Parameters.GetDouble(prmKey + "H2", comboBoxH2.ValueDouble);
			comboBoxW3.ValueDouble = Parameters.GetDouble(prmKey + "W3", comboBoxW3.ValueDouble);
			comboBoxH3.ValueDouble = Parameters.GetDouble(prmKey + "H3", comboBoxH3.ValueDouble);
			// Defaults are ratio mode with R3 = 1.0 and RI3 = half of W3 rounded, with X3 and Y3
			// equal to RI3; W3 = 400 gives RI3 = X3 = Y3 = 200. In ratio mode, UpdateEnabled below
			// recomputes RI3, X3 and Y3 from W3 and R3 anyway.
			radioButtonR3.Checked = Parameters.GetBoolean(prmKey + "SelR3", true);
			radioButtonRI3.Checked = !radioButtonR3.Checked;
			comboBoxR3.ValueDouble = Parameters.GetDouble(prmKey + "R3", 1.0);
			double halfW3 = comboBoxW3.ValueDouble * 0.5;
			comboBoxRI3.ValueDouble = Parameters.GetDouble(prmKey + "RadiusIn3", Calc.Round(halfW3, 0));
			comboBoxX3.ValueDouble = Parameters.GetDouble(prmKey + "LengthX", comboBoxRI3.ValueDouble);
			comboBoxY3.ValueDouble = Parameters.GetDouble(prmKey + "LengthY", comboBoxRI3.ValueDouble);
			comboBoxLength.ValueDouble = Parameters.GetDouble(prmKey + "Length", comboBoxLength.ValueDouble);
			// The stored index is used directly, so the stored value is expected to be 0 or 1.
			comboBoxSplitType.SelectedIndex = Parameters.GetInt32(prmKey + "SplitType", 0);
			double halfW1 = comboBoxW1.ValueDouble * 0.5;
			// S3 defaults to half of W1 and S2 is derived; in ratio mode the SetSplitSize(0) call
			// inside UpdateEnabled replaces both.
			comboBoxS3.ValueDouble = Parameters.GetDouble(prmKey + "Split3", Calc.Round(halfW1, 0));
			comboBoxS2.ValueDouble = comboBoxW1.ValueDouble - comboBoxS3.ValueDouble;
			checkBoxT16.Checked = Parameters.GetBoolean(prmKey + "T16", checkBoxT16.Checked);
			// Applies the enabled states for the loaded values and recomputes the bend and split
			// fields.
			UpdateEnabled();
		}

		/// <summary>
		/// ダクトのパラメータを保存します。
		/// </summary>
		/// <param name="prmKey">パラメータキー。</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public override void UpdateParameters(string prmKey)
		{
			// Mirrors the keys read by AcquireParameters. Placement and offset values are stored
			// only when placing a part, so editing leaves them unchanged; S2 is not stored because
			// it is derived from W1 and S3.
			if (!Arg.IsEdit)
			{
				Parameters.set_Boolean("Cmd.Parts.SpotParts.SetPoint", radioButtonPoint.Checked);
				Parameters.set_Boolean(prmKey + "SelR", flatButtonR.Checked);
				Parameters.set_Double(prmKey + "Y2", comboBoxY2.ValueDouble);
				Parameters.set_Double(prmKey + "SideZ2", comboBoxZ2.ValueDouble);
				Parameters.set_Double(prmKey + "SideZ3", comboBoxZ3.ValueDouble);
			}
			Parameters.set_Double(prmKey + "W1", comboBoxW1.ValueDouble);
			Parameters.set_Double(prmKey + "H1", comboBoxH1.ValueDouble);
			Parameters.set_Double(prmKey + "W2", comboBoxW2.ValueDouble);
			Parameters.set_Double(prmKey + "H2", comboBoxH2.ValueDouble);
			Parameters.set_Double(prmKey + "W3", comboBoxW3.ValueDouble);
			Parameters.set_Double(prmKey + "H3", comboBoxH3.ValueDouble);
			Parameters.set_Boolean(prmKey + "SelR3", radioButtonR3.Checked);
			Parameters.set_Double(prmKey + "R3", comboBoxR3.ValueDouble);
			Parameters.set_Double(prmKey + "RadiusIn3", comboBoxRI3.ValueDouble);
			Parameters.set_Double(prmKey + "LengthX", comboBoxX3.ValueDouble);
			Parameters.set_Double(prmKey + "LengthY", comboBoxY3.ValueDouble);
			Parameters.set_Double(prmKey + "Length", comboBoxLength.ValueDouble);
			Parameters.set_Int32(prmKey + "SplitType", comboBoxSplitType.SelectedIndex);
			Parameters.set_Double(prmKey + "Split3", comboBoxS3.ValueDouble);
			Parameters.set_Boolean(prmKey + "T16", checkBoxT16.Checked);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 入力された値が有効かどうか検証します。
		/// </summary>
		/// <returns>無効な値。</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public override StringCollection IsValid()
		{
			// Returns the labels of failing fields, and an empty collection when everything
			// passes. Sizes must be non-empty and positive, while the offsets only need text, so
			// negative offsets are accepted.
			StringCollection stringCollection = new StringCollection();
			if (string.IsNullOrEmpty(comboBoxW1.Text) || comboBoxW1.ValueDouble <= 0.0)
			{
				stringCollection.Add("W1(幅)");
			}
			if (string.IsNullOrEmpty(comboBoxH1.Text) || comboBoxH1.ValueDouble <= 0.0)
			{
				stringCollection.Add("H1(厚み)");
			}
			if (string.IsNullOrEmpty(comboBoxW2.Text) || comboBoxW2.ValueDouble <= 0.0)
			{
				stringCollection.Add("W2(幅)");
			}
			if (string.IsNullOrEmpty(comboBoxH2.Text) || comboBoxH2.ValueDouble <= 0.0)
			{
				stringCollection.Add("H2(厚み)");
			}
			if (!Arg.IsEdit)
			{
				if (comboBoxY2.Enabled && string.IsNullOrEmpty(comboBoxY2.Text))
				{
					stringCollection.Add("Y2(振り幅)");
				}
				if (comboBoxZ2.Enabled && string.IsNullOrEmpty(comboBoxZ2.Text))
				{
					stringCollection.Add("Z2(高さ)");
				}
			}
			if (string.IsNullOrEmpty(comboBoxW3.Text) || comboBoxW3.ValueDouble <= 0.0)
			{
				stringCollection.Add("W3(幅)");
			}
			if (string.IsNullOrEmpty(comboBoxH3.Text) || comboBoxH3.ValueDouble <= 0.0)
			{
				stringCollection.Add("H3(厚み)");
			}
			// In ratio mode the entry fails when RI3 has no text or R3 is not positive.
			if (radioButtonR3.Checked)
			{
				if (string.IsNullOrEmpty(comboBoxRI3.Text) || comboBoxR3.ValueDouble <= 0.0)
				{
					stringCollection.Add("R3(曲率)");
				}
			}
			else
			{
				// In inner-radius mode RI3 may be zero but not negative.
				if (string.IsNullOrEmpty(comboBoxRI3.Text) || comboBoxRI3.ValueDouble < 0.0)
				{
					stringCollection.Add("RI3(内半径)");
				}
				// A straight length fails when it is the shorter one (or equal) and below RI3.
				// With RI3 = 200, X3 = 150 and Y3 = 300, only X3 is flagged; with X3 = Y3 = 150,
				// both are flagged.
				if (comboBoxX3.Enabled && (string.IsNullOrEmpty(comboBoxX3.Text) || comboBoxX3.ValueDouble < 0.0 || (comboBoxX3.ValueDouble <= comboBoxY3.ValueDouble && comboBoxX3.ValueDouble < comboBoxRI3.ValueDouble)))
				{
					stringCollection.Add("X3(長さ)");
				}
				if (comboBoxY3.Enabled && (string.IsNullOrEmpty(comboBoxY3.Text) || comboBoxY3.ValueDouble < 0.0 || (comboBoxY3.ValueDouble <= comboBoxX3.ValueDouble && comboBoxY3.ValueDouble < comboBoxRI3.ValueDouble)))
				{
					stringCollection.Add("Y3(長さ)");
				}
			}
			if (comboBoxZ3.Enabled && string.IsNullOrEmpty(comboBoxZ3.Text))
			{
				stringCollection.Add("Z3(高さ)");
			}
			if (comboBoxLength.Enabled)
			{
				if (string.IsNullOrEmpty(comboBoxLength.Text) || comboBoxLength.ValueDouble <= 0.0)
				{
					stringCollection.Add("L(長さ)");
				}
				else if (comboBoxLength.ValueDouble < GetFlangeWidth() + (comboBoxW3.ValueDouble + comboBoxX3.ValueDouble))
				{
					double minLength = GetFlangeWidth() + (comboBoxW3.ValueDouble + comboBoxX3.ValueDouble);
					stringCollection.Add("L(長さ):最小 " + minLength);
				}
			}
			// Split widths are checked only for the actual-size split, where the user enters them.
			if (comboBoxSplitType.SelectedIndex == 1 && (string.IsNullOrEmpty(comboBoxS2.Text) || comboBoxS2.ValueDouble <= 0.0))
			{
				stringCollection.Add("S2(割付幅)");
			}
			if (comboBoxSplitType.SelectedIndex == 1 && (string.IsNullOrEmpty(comboBoxS3.Text) || comboBoxS3.ValueDouble <= 0.0))
			{
				stringCollection.Add("S3(割付幅)");
			}
			GC.KeepAlive(this);
			return stringCollection;
		}

		/// <summary>
		/// 画像のパスを取得します。
		/// </summary>
		/// <returns>画像のパス。</returns>
		public override string GetImagePath()
		{
			string text = base.GetImagePath();
			// Appends the direction and then the optional T16 marker, so a base path P with L
			// selected and T16 checked becomes P.L.T16.
			text = ((!flatButtonR.Checked) ? (text + ".L") : (text + ".R"));
			if (checkBoxT16.Checked)
			{
				text += ".T16";
			}
			GC.KeepAlive(this);
			return text;
		}

		/// <summary>
		/// フォーカスを移動するキーグループを追加します。
		/// </summary>
		/// <param name="list">キーグループのリスト。</param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Enter moves focus through the boxes in this listed order, with all of them in group
			// 0.
			list.Add(comboBoxW1, 0);
			list.Add(comboBoxH1, 0);
			list.Add(comboBoxW2, 0);
			list.Add(comboBoxH2, 0);
			list.Add(comboBoxY2, 0);
			list.Add(comboBoxZ2, 0);
			list.Add(comboBoxW3, 0);
			list.Add(comboBoxH3, 0);
			list.Add(comboBoxR3, 0);
			list.Add(comboBoxRI3, 0);
			list.Add(comboBoxX3, 0);
			list.Add(comboBoxY3, 0);
			list.Add(comboBoxZ3, 0);
			list.Add(comboBoxLength, 0);
			list.Add(comboBoxSplitType, 0);
			list.Add(comboBoxS2, 0);
			list.Add(comboBoxS3, 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コネクトモードかどうか取得します。
		/// </summary>
		/// <returns>コネクトモードの場合 true、それ以外は false。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsConnectMode()
		{
			// Connect mode means the entity radio button is checked; several methods use this to
			// decide alignment and which fields are enabled.
			bool result = radioButtonEntity.Checked;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// インサートするアイテム数を取得します。
		/// </summary>
		/// <returns>インサートするアイテム数。</returns>
		public override int GetConnectItemCount()
		{
			// Matches the three point and entity indices 0 to 2 handled by SelectedConnectPoints
			// and SelectedEntity.
			return 3;
		}

		/// <summary>
		/// コネクトモードの場合、選択したポイントでダクトパラメータを更新します。
		/// </summary>
		/// <param name="points">選択したポイントリスト。</param>
		/// <param name="baseVector">ベースになるベクトル。</param>
		/// <param name="ductParam">ダクトパラメータ。</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public override void SelectedConnectPoints(List<ValleLia.Math.Point> points, ValleLia.Math.Point baseVector, SettingsProvider ductParam)
		{
			// Z × baseVector is horizontal and perpendicular to baseVector; for a base along +X it
			// points along +Y.
			ValleLia.Math.Point sideVector = ValleLia.Math.Point.Cross(ValleLia.Math.Point.ZVector, baseVector);
			bool isLeft = false;
			// Normalised by Revise360, with 90 degrees when the provider has no angle.
			double angle = ValleLia.Math.Angle.Revise360(ductParam.GetDouble("角度", 90.0));
			double w1 = ductParam.GetDouble("Duct_W1", comboBoxW1.ValueDouble);
			double h1 = ductParam.GetDouble("Duct_H1", comboBoxH1.ValueDouble);
			double h2 = ductParam.GetDouble("Duct_H2", comboBoxH2.ValueDouble);
			double h3 = ductParam.GetDouble("Duct_H3", comboBoxH3.ValueDouble);
			bool connected2 = ductParam.GetBoolean("Connected2", false);
			bool connected3 = ductParam.GetBoolean("Connected3", false);
			// The branch is handled only when a third point exists; otherwise isLeft stays false
			// and the right-side formulas below are used.
			if (points.Count > 2)
			{
				// A branch point on the left negates the angle, so baseVector is rotated the other
				// way to get the branch direction. The main line through points[0] and the branch
				// line through points[2] are then intersected in XY.
				ValleLia.Math.Point branchVector = points[2] - points[0];
				if (baseVector.IsLeftVectorXY(branchVector))
				{
					isLeft = true;
					angle *= -1.0;
				}
				ValleLia.Math.Matrix rotation = ValleLia.Math.Matrix.RotationV(ValleLia.Math.Point.ZVector, -angle);
				ValleLia.Math.Point branchDirection = baseVector * rotation;
				ValleLia.Math.Point branchEnd = points[2] + branchDirection;
				ValleLia.Math.Point branchStart = points[2];
				ValleLia.Math.Point mainEnd = points[0] + baseVector;
				ValleLia.Math.Point crossPoint = default(ValleLia.Math.Point);
				ValleLia.Math.Line.GetCrossPointXY(points[0], mainEnd, branchStart, branchEnd, ref crossPoint);
				double w3 = ductParam.GetDouble("Duct_W3", comboBoxW3.ValueDouble);
				// Example: points[0] at the origin, base along +X, and a right-hand branch point
				// at (1000, -800) at 90 degrees gives a crossing at (1000, 0). With W3 = 400,
				// LengthX = 1000 − 200 = 800; with W1 = 800, LengthY = 800 − 400 = 400.
				double lengthX = crossPoint.DistanceXY(points[0]) - w3 * 0.5;
				ductParam.set_Double("LengthX", lengthX);
				double lengthY = crossPoint.DistanceXY(points[2]) - w1 * 0.5;
				ductParam.set_Double("LengthY", lengthY);
				// An unconnected branch at the same height as points[0] keeps the Z3 box value
				// (negated on the left). Otherwise Z3 comes from the vertical rise corrected by
				// half the height difference: on the right, a rise of 300 with h3 = 300 and h1 =
				// 500 gives 300 − (−100) = 400.
				if (!connected3 && Calc.IsNearValue(points[2].Z, points[0].Z))
				{
					if (isLeft)
					{
						ductParam.set_Double("Z3(ずれ)", -comboBoxZ3.ValueDouble);
					}
					else
					{
						ductParam.set_Double("Z3(ずれ)", comboBoxZ3.ValueDouble);
					}
				}
				else if (isLeft)
				{
					double z3 = branchVector.ComponentsOfVector(-ValleLia.Math.Point.ZVector) + (h3 - h1) * 0.5;
					ductParam.set_Double("Z3(ずれ)", z3);
				}
				else
				{
					double z3 = branchVector.ComponentsOfVector(ValleLia.Math.Point.ZVector) - (h3 - h1) * 0.5;
					ductParam.set_Double("Z3(ずれ)", z3);
				}
			}
			if (points.Count > 1)
			{
				// L becomes ComponentsOfVector of the main vector on baseVector, so the outlet
				// point sets the length.
				ValleLia.Math.Point mainVector = points[1] - points[0];
				ductParam.set_Double("Length", mainVector.ComponentsOfVector(baseVector));
				double w2 = ductParam.GetDouble("Duct_W2", comboBoxW2.ValueDouble);
				// Same rule as for Z3: the Z2 box value is kept only for an unconnected outlet at
				// the inlet's height.
				bool sameLevel = !connected2 && Calc.IsNearValue(points[1].Z, points[0].Z);
				if (isLeft)
				{
					// The side offset is shifted by half the width difference; a lateral value of
					// 0 with W1 = 800 and W2 = 600 gives Y2 = −100.
					double y2 = mainVector.ComponentsOfVector(-sideVector) - w1 * 0.5 + w2 * 0.5;
					ductParam.set_Double("Y2(ずれ)", y2);
					if (sameLevel)
					{
						ductParam.set_Double("Z2(ずれ)", -comboBoxZ2.ValueDouble);
					}
					else
					{
						double z2 = mainVector.ComponentsOfVector(-ValleLia.Math.Point.ZVector) + (h2 - h1) * 0.5;
						ductParam.set_Double("Z2(ずれ)", z2);
					}
				}
				else
				{
					double y2 = mainVector.ComponentsOfVector(sideVector) - w1 * 0.5 + w2 * 0.5;
					ductParam.set_Double("Y2(ずれ)", y2);
					if (sameLevel)
					{
						ductParam.set_Double("Z2(ずれ)", comboBoxZ2.ValueDouble);
					}
					else
					{
						double z2 = mainVector.ComponentsOfVector(ValleLia.Math.Point.ZVector) - (h2 - h1) * 0.5;
						ductParam.set_Double("Z2(ずれ)", z2);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// エンティティ選択時、選択したエンティティでダクトパラメータを更新します。
		/// </summary>
		/// <param name="item">選択したアイテム。</param>
		/// <param name="no">ポイントの順番。</param>
		/// <param name="baseVector">ベースになるベクトル。</param>
		/// <param name="normal">選択した場所の法線。</param>
		/// <param name="ductParam">ダクトパラメータ。</param>
		/// <returns>成功した場合 true、それ以外は false。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SelectedEntity(ChainedItem item, int no, ValleLia.Math.Point baseVector, ValleLia.Math.Point normal, SettingsProvider ductParam)
		{
			// Both the base vector and the picked item's vector are mapped into the plane of the
			// picked normal, so the branch angle is measured in that plane.
			ValleLia.Math.Point vertical = normal.Vertical();
			ValleLia.Math.Matrix toPlane = ValleLia.Math.Matrix.ToPlane(normal, vertical);
			ValleLia.Math.Point basePlaneVector = baseVector * toPlane;
			ValleLia.Math.Point itemPlaneVector = default(ValleLia.Math.Point);
			// For indices above 1 with nothing picked, the angle resets to 90 degrees.
			if (no > 1)
			{
				if (item != null)
				{
					itemPlaneVector = item.Vector * toPlane;
				}
				else
				{
					ductParam.set_Double("角度", 90.0);
				}
			}
			// A rectangular duct gives its nearest size to the slot (0 inlet, 1 outlet, 2 branch)
			// and marks it connected; the Connected2/Connected3 flags decide whether
			// SelectedConnectPoints derives Z offsets from geometry.
			if (item != null && item.Size.IsRectDuctType())
			{
				ValleLia.Entities.FacilityItems.Size nearRectDuctSize = item.GetNearRectDuctSize(normal);
				switch (no)
				{
				case 0:
					ductParam.set_Double("Duct_W1", nearRectDuctSize.W);
					ductParam.set_Double("Duct_H1", nearRectDuctSize.H);
					break;
				case 1:
					ductParam.set_Double("Duct_W2", nearRectDuctSize.W);
					ductParam.set_Double("Duct_H2", nearRectDuctSize.H);
					ductParam.set_Boolean("Connected2", true);
					break;
				case 2:
				{
					ductParam.set_Double("Duct_W3", nearRectDuctSize.W);
					ductParam.set_Double("Duct_H3", nearRectDuctSize.H);
					ductParam.set_Boolean("Connected3", true);
					// The angle is stored as 180 minus the angle between the vectors;
					// perpendicular vectors give 90, and 60 gives 120.
					double branchAngle = 180.0 - basePlaneVector.AngleXY(itemPlaneVector);
					ductParam.set_Double("角度", branchAngle);
					break;
				}
				default:
					if (no > 2)
					{
						double branchAngle = 180.0 - basePlaneVector.AngleXY(itemPlaneVector);
						ductParam.set_Double("角度", branchAngle);
					}
					break;
				}
			}
			else
			{
				// Without a rectangular duct, the slot takes the current box texts and is marked
				// unconnected; indices above 2 change nothing here.
				switch (no)
				{
				case 0:
					ductParam.set_String("Duct_W1", comboBoxW1.Text);
					ductParam.set_String("Duct_H1", comboBoxH1.Text);
					break;
				case 1:
					ductParam.set_String("Duct_W2", comboBoxW2.Text);
					ductParam.set_String("Duct_H2", comboBoxH2.Text);
					ductParam.set_Boolean("Connected2", false);
					break;
				case 2:
					ductParam.set_String("Duct_W3", comboBoxW3.Text);
					ductParam.set_String("Duct_H3", comboBoxH3.Text);
					ductParam.set_Boolean("Connected3", false);
					break;
				}
			}
			GC.KeepAlive(this);
			// Always reports success, whatever was picked.
			return true;
		}

		/// <summary>
		/// 左側の場合 true、それ以外は false。
		/// </summary>
		/// <returns>左側の場合 true、それ以外は false。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsReverseLeftSide()
		{
			return true;
		}

		/// <summary>
		/// no 0 follows an R3 or W3 change, no 1 an RI3 change, and no 2 applies both rules. In
		/// ratio mode RI3 = round(W3 × R3 − W3/2, 0), e.g. W3 = 400 and R3 = 1.0 give 200, and X3
		/// and Y3 are set to the same value.
		/// </summary>
		private void SetRadius(int no)
		{
			if (no == 0)
			{
				if (radioButtonR3.Checked)
				{
					double centerRadius = comboBoxW3.ValueDouble * comboBoxR3.ValueDouble;
					double innerRadius = Calc.Round(centerRadius - comboBoxW3.ValueDouble * 0.5, 0);
					comboBoxRI3.ValueDouble = innerRadius;
					comboBoxX3.ValueDouble = innerRadius;
					comboBoxY3.ValueDouble = innerRadius;
				}
			}
			else if (no == 1)
			{
				// In inner-radius mode, X3 and Y3 are only raised, never lowered, so neither stays
				// below RI3.
				if (radioButtonRI3.Checked)
				{
					if (comboBoxRI3.ValueDouble > comboBoxX3.ValueDouble)
					{
						comboBoxX3.ValueDouble = comboBoxRI3.ValueDouble;
					}
					if (comboBoxRI3.ValueDouble > comboBoxY3.ValueDouble)
					{
						comboBoxY3.ValueDouble = comboBoxRI3.ValueDouble;
					}
				}
			}
			else if (no == 2)
			{
				if (radioButtonR3.Checked)
				{
					double centerRadius = comboBoxW3.ValueDouble * comboBoxR3.ValueDouble;
					double innerRadius = Calc.Round(centerRadius - comboBoxW3.ValueDouble * 0.5, 0);
					comboBoxRI3.ValueDouble = innerRadius;
					comboBoxX3.ValueDouble = innerRadius;
					comboBoxY3.ValueDouble = innerRadius;
				}
				else
				{
					if (comboBoxRI3.ValueDouble > comboBoxX3.ValueDouble)
					{
						comboBoxX3.ValueDouble = comboBoxRI3.ValueDouble;
					}
					if (comboBoxRI3.ValueDouble > comboBoxY3.ValueDouble)
					{
						comboBoxY3.ValueDouble = comboBoxRI3.ValueDouble;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Splits W1 between the outlet (S2) and branch (S3). If either cross-section area is zero,
		/// both splits become 0.
		/// </summary>
		private void SetSplitSize(int no)
		{
			double area2 = comboBoxW2.ValueDouble * comboBoxH2.ValueDouble;
			double area3 = comboBoxW3.ValueDouble * comboBoxH3.ValueDouble;
			if (area3 * area2 == 0.0)
			{
				comboBoxS2.ValueDouble = 0.0;
				comboBoxS3.ValueDouble = 0.0;
				GC.KeepAlive(this);
				return;
			}
			// no 0 follows size or type changes and acts only for the area-ratio split. W1 = 800
			// with a 600×400 outlet (240000) and a 400×300 branch (120000) gives S3 = 800 × 120000
			// / 360000 ≈ 266.7, rounded to 267, so S2 = 533.
			if (no == 0)
			{
				if (comboBoxSplitType.SelectedIndex == 0)
				{
					double split3 = comboBoxW1.ValueDouble * area3 / (area3 + area2);
					comboBoxS3.ValueDouble = Calc.Round(split3, 0);
					comboBoxS2.ValueDouble = comboBoxW1.ValueDouble - comboBoxS3.ValueDouble;
				}
			}
			else if (no == 1)
			{
				comboBoxS2.ValueDouble = comboBoxW1.ValueDouble - comboBoxS3.ValueDouble;
			}
			else if (no == 2)
			{
				comboBoxS3.ValueDouble = comboBoxW1.ValueDouble - comboBoxS2.ValueDouble;
			}
			else if (no == 3)
			{
				double split3 = comboBoxW1.ValueDouble * area3 / (area3 + area2);
				comboBoxS3.ValueDouble = Calc.Round(split3, 0);
				comboBoxS2.ValueDouble = comboBoxW1.ValueDouble - comboBoxS3.ValueDouble;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Recomputes every enabled state from the current mode and then re-derives the bend and
		/// split values, so it must run after the boxes are loaded.
		/// </summary>
		private void UpdateEnabled()
		{
			raise_ImageChanged(this, null);
			bool useRatio = radioButtonR3.Checked;
			comboBoxR3.Enabled = useRatio;
			comboBoxRI3.Enabled = !useRatio;
			comboBoxX3.Enabled = !useRatio;
			comboBoxY3.Enabled = !useRatio;
			// In connect mode the direction, Y2, L, X3 and Y3 are disabled, since
			// SelectedConnectPoints derives these from the picked points; IsValid then skips the
			// disabled fields.
			if (IsConnectMode())
			{
				flatButtonR.Enabled = false;
				flatButtonL.Enabled = false;
				comboBoxY2.Enabled = false;
				comboBoxLength.Enabled = false;
				comboBoxX3.Enabled = false;
				comboBoxY3.Enabled = false;
			}
			else
			{
				flatButtonR.Enabled = !Arg.IsEdit;
				flatButtonL.Enabled = !Arg.IsEdit;
				comboBoxY2.Enabled = true;
				comboBoxLength.Enabled = true;
			}
			if (comboBoxSplitType.SelectedIndex == 0)
			{
				comboBoxS2.Enabled = false;
				comboBoxS3.Enabled = false;
			}
			else
			{
				comboBoxS2.Enabled = true;
				comboBoxS3.Enabled = true;
			}
			// Editing forces R as the direction and locks placement and offsets, overriding the
			// choices made above.
			if (Arg.IsEdit)
			{
				radioButtonPoint.Enabled = false;
				radioButtonEntity.Enabled = false;
				label1.Enabled = false;
				flatButtonR.Checked = true;
				flatButtonR.Enabled = false;
				flatButtonL.Enabled = false;
				comboBoxY2.Enabled = false;
				comboBoxZ2.Enabled = false;
				comboBoxZ3.Enabled = false;
			}
			SetRadius(0);
			SetSplitSize(0);
		}

		/// <summary>
		/// Looks up the flange by the larger of W1 and H1 (H1 when they are equal) and returns the
		/// first out value; IsValid adds it to the minimum length.
		/// </summary>
		private double GetFlangeWidth()
		{
			double outdia = 0.0;
			double flange = 0.0;
			double india = 0.0;
			if (comboBoxW1.ValueDouble > comboBoxH1.ValueDouble)
			{
				FacilityEntity.GetFlangeSizeByRectDuct(comboBoxW1.ValueDouble, ref outdia, ref flange, ref india);
			}
			else
			{
				FacilityEntity.GetFlangeSizeByRectDuct(comboBoxH1.ValueDouble, ref outdia, ref flange, ref india);
			}
			GC.KeepAlive(this);
			return outdia;
		}

		/// <summary>
		/// Both buttons share this handler, so clicking either one flips the pair, even when it is
		/// already selected.
		/// </summary>
		private void flatButtonLR_Click(object sender, EventArgs e)
		{
			flatButtonR.Checked = !flatButtonR.Checked;
			flatButtonL.Checked = !flatButtonR.Checked;
			raise_ImageChanged(null, null);
		}

		private void comboBoxW1_TextChanged(object sender, EventArgs e)
		{
			// W1 always forces the area-ratio split.
			SetSplitSize(3);
		}

		private void comboBoxW3_TextChanged(object sender, EventArgs e)
		{
			// W3 changes both the branch area and, in ratio mode, the derived bend radius.
			SetSplitSize(0);
			SetRadius(0);
		}

		private void comboBoxWH_TextChanged(object sender, EventArgs e)
		{
			// Wired to H1, W2, H2 and H3, and updates only the split.
			SetSplitSize(0);
		}

		private void radioButtonR3RI3_CheckedChanged(object sender, EventArgs e)
		{
			// Runs for both radio buttons; applies the same enabling rules as UpdateEnabled for
			// the bend fields only.
			bool useRatio = radioButtonR3.Checked;
			comboBoxR3.Enabled = useRatio;
			comboBoxRI3.Enabled = !useRatio;
			comboBoxX3.Enabled = !useRatio;
			comboBoxY3.Enabled = !useRatio;
			if (IsConnectMode())
			{
				comboBoxX3.Enabled = false;
				comboBoxY3.Enabled = false;
			}
			SetRadius(0);
		}

		private void comboBoxR3_TextChanged(object sender, EventArgs e)
		{
			SetRadius(0);
		}

		private void comboBoxRI3_TextChanged(object sender, EventArgs e)
		{
			// Changing RI3 only raises X3 and Y3 in inner-radius mode.
			SetRadius(1);
		}

		private void comboBoxSplitType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The split widths are editable only for the actual-size split.
			if (comboBoxSplitType.SelectedIndex == 0)
			{
				comboBoxS3.Enabled = false;
				comboBoxS2.Enabled = false;
			}
			else
			{
				comboBoxS3.Enabled = true;
				comboBoxS2.Enabled = true;
			}
			SetSplitSize(0);
		}

		private void comboBoxS2_TextChanged(object sender, EventArgs e)
		{
			// Entering S2 derives S3 = W1 − S2; clearing aVailable stops S3's handler from
			// recomputing S2.
			if (aVailable)
			{
				aVailable = false;
				SetSplitSize(2);
				aVailable = true;
			}
		}

		private void comboBoxS3_TextChanged(object sender, EventArgs e)
		{
			// Entering S3 derives S2 = W1 − S3, with the same guard as S2.
			if (aVailable)
			{
				aVailable = false;
				SetSplitSize(1);
				aVailable = true;
			}
		}

		private void radioButtonPoint_CheckedChanged(object sender, EventArgs e)
		{
			// Both radio buttons change on every switch, so ResetMatrix runs whenever the
			// placement method changes in either direction.
			ResetMatrix();
			UpdateEnabled();
		}

		private void radioButtonEntity_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnabled();
		}

		private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
		{
			// T16 changes only the image suffix produced by GetImagePath.
			raise_ImageChanged(null, null);
		}

		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The finally block makes sure the base control is disposed even if disposing the
			// components throws.
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
