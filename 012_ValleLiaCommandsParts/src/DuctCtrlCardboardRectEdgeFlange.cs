/*
 * A settings panel for a rectangular edge flange part, with two numeric combo boxes for width and
 * height that are filled from stored list items when the control initializes. The same two values
 * move between the boxes and a SettingsProvider under the keys Duct_W and Duct_H. They go either
 * through a fresh provider for spot-part parameters, or through the Parameters store under a
 * caller-supplied prefix. GetPartsItem passes them in width, height order, and IsValid reports
 * whichever is empty or below 1.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;

namespace ValleLia.Commands.Parts
{
	 /// <summary>
	 /// DuctCtrlCardboardRectEdgeFlange の概要の説明です。
	 /// </summary>
	 public class DuctCtrlCardboardRectEdgeFlange : SpotPartsControl,IMoveFocusByEnterKey
	 {
		  /// <summary>
		  /// 必要なデザイナ変数です。
		  /// </summary>
		  private GroupBox groupBoxSetSizeForFlange;
		  private ComboBoxWithHeadline comboBoxWidth;
		  private ComboBoxWithHeadline comboBoxHeight;
		  private System.ComponentModel.Container components;

		  public DuctCtrlCardboardRectEdgeFlange()
		  {
				// constructed stays false if InitializeComponent or the font setup throws, so the
				// finally block disposes the half-built control before the exception leaves the
				// constructor.
				bool constructed = false;
				try
				{
					 InitializeComponent();
					 DpiHelper.SetupDefaultFont(this);
					 constructed = true;
				}
				finally
				{
					 if (!constructed)
					 {
						  base.Dispose(true);
					 }
				}
		  }

		  /// <summary>
		  /// 使用されているリソースに後処理を実行します。
		  /// </summary>
		  protected override void Dispose(bool disposing)
		  {
				// Designer components are released only on an explicit dispose; the finally keeps
				// the base dispose running even if releasing them throws.
				if (disposing)
				{
					 try
					 {
						  if (components != null)
						  {
								components.Dispose();
						  }
					 }
					 finally
					 {
						  base.Dispose(disposing);
					 }
				}
				else
				{
					 base.Dispose(disposing);
				}
		  }

		  #region コンポーネント デザイナで生成されたコード
		  /// <summary>
		  /// デザイナ サポートに必要なメソッドです。この部分のメソッドの内容を
		  /// コード エディタで変更しないでください。
		  /// </summary>
		  private void InitializeComponent()
		  {
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCardboardRectEdgeFlange));
				this.groupBoxSetSizeForFlange = new System.Windows.Forms.GroupBox();
				this.comboBoxHeight = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
				this.comboBoxWidth = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
				this.groupBoxSetSizeForFlange.SuspendLayout();
				this.SuspendLayout();
				// 
				// groupBoxSetSizeForFlange
				// 
				resources.ApplyResources(this.groupBoxSetSizeForFlange, "groupBoxSetSizeForFlange");
				this.groupBoxSetSizeForFlange.Controls.Add(this.comboBoxHeight);
				this.groupBoxSetSizeForFlange.Controls.Add(this.comboBoxWidth);
				this.groupBoxSetSizeForFlange.Name = "groupBoxSetSizeForFlange";
				this.groupBoxSetSizeForFlange.TabStop = false;
				// 
				// comboBoxHeight
				// 
				resources.ApplyResources(this.comboBoxHeight, "comboBoxHeight");
				((ValleLia.Forms.Controls.ValueBox)(this.comboBoxHeight)).Name = "comboBoxHeight";
				((ValleLia.Forms.Controls.ValueBox)(this.comboBoxHeight)).ValueType = ValleLia.Forms.Controls.ValueType.Double;
				// 
				// comboBoxWidth
				// 
				resources.ApplyResources(this.comboBoxWidth, "comboBoxWidth");
				((ValleLia.Forms.Controls.ValueBox)(this.comboBoxWidth)).Name = "comboBoxWidth";
				((ValleLia.Forms.Controls.ValueBox)(this.comboBoxWidth)).ValueType = ValleLia.Forms.Controls.ValueType.Double;
				// 
				// DuctCtrlCardboardRectEdgeFlange
				// 
				resources.ApplyResources(this, "$this");
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
				this.Controls.Add(this.groupBoxSetSizeForFlange);
				this.Name = "DuctCtrlCardboardRectEdgeFlange";
				this.groupBoxSetSizeForFlange.ResumeLayout(false);
				this.ResumeLayout(false);
		  }
		  #endregion

		  public override void OnInitializeCtrl()
		  {
				try
				{
					 // Any exception while filling the boxes is swallowed so the control still
					 // opens; if the width call throws, the height box is left unfilled.
					 SetComboBoxItem(comboBoxWidth, "Cardboard.Width", 300d);
					 SetComboBoxItem(comboBoxHeight, "Cardboard.Height", 300d);
				}
				catch (Exception)
				{
				}
		  }

		  public override SettingsProvider GetSpotPartsParameters()
		  {
				SettingsProvider prms = new SettingsProvider();
				const string valKey = "Duct_W";
				// These keys must match those read back in SetSpotPartsParameters and
				// AcquireParameters.
				prms.set_Double(valKey, comboBoxWidth.ValueDouble);
				const string valKey1 = "Duct_H";
				prms.set_Double(valKey1, comboBoxHeight.ValueDouble);
				return prms;
		  }

		  public override void SetSpotPartsParameters(SettingsProvider @params)
		  {
				const string valKey = "Duct_W";
				comboBoxWidth.ValueDouble = @params.GetDouble(valKey, comboBoxHeight.ValueDouble);
				const string valKey1 = "Duct_H";
				comboBoxHeight.ValueDouble = @params.GetDouble(valKey1, comboBoxWidth.ValueDouble);
		  }

		  public override PartsItem GetPartsItem()
		  {
				List<double> arr = new List<double>();
				arr.Add(comboBoxWidth.ValueDouble);
				arr.Add(comboBoxHeight.ValueDouble);
				// Width comes first and height second, so a 400 wide, 200 high entry yields {400,
				// 200}.
				return GetPartsItem(arr.ToArray());
		  }

		  public override bool IsChangeSize()
		  {
				return false;
		  }

		  public override void AcquireParameters(string prmKey)
		  {
				const string valKey = "Duct_W";
				// The stored key is the caller's prefix plus the suffix, so prefix "A." reads
				// "A.Duct_W"; the box's current value is passed as the default.
				comboBoxWidth.ValueDouble = Parameters.GetDouble(prmKey + valKey, comboBoxWidth.ValueDouble);
				const string valKey1 = "Duct_H";
				comboBoxHeight.ValueDouble = Parameters.GetDouble(prmKey + valKey1, comboBoxHeight.ValueDouble);
		  }

		  public override void UpdateParameters(string prmKey)
		  {
				const string valKey = "Duct_H";
				Parameters.set_Double(prmKey + valKey, comboBoxHeight.ValueDouble);
				const string valKey1 = "Duct_W";
				Parameters.set_Double(prmKey + valKey1, comboBoxWidth.ValueDouble);
		  }

		  public override StringCollection IsValid()
		  {
				StringCollection states = new StringCollection();
				// Empty text fails even if ValueDouble holds a number, and any value below 1,
				// including 0 or negatives, also fails; an empty collection means the input is
				// valid.
				if (string.IsNullOrEmpty(comboBoxHeight.Text) || comboBoxHeight.ValueDouble < 1)
				{
					 states.Add("H(厚み)");
				}
				if (string.IsNullOrEmpty(comboBoxWidth.Text) || comboBoxWidth.ValueDouble < 1)
				{
					 states.Add("W(幅)");
				}
				return states;
		  }


		  public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		  {
				// Both boxes are registered in width-then-height order for Enter-key focus
				// movement.
				list.Add(comboBoxWidth, 0);
				list.Add(comboBoxHeight, 0);
		  }
	 }
}
