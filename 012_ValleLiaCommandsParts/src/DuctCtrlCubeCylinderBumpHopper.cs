/*
 * Hosts the input panel for a duct part with diameter D, width W, thickness H, length L1 and bulge
 * L2, plus a right/left alignment pair and a T16 switch. The boxes for W, D and L2 are linked so
 * that W = D + L2: editing W recomputes L2, and editing D or L2 recomputes W. The aVailable flag
 * gates that linkage and stays false until AcquireParameters has restored the saved values. Values
 * are restored from and saved to Application.Parameters under prmKey-prefixed names, are exchanged
 * with a SettingsProvider under the keys "Duct_Phi", "Duct_W", "Duct_H", "Length", "Tumor" and
 * "T16", and are checked by IsValid. In edit mode the alignment choice is locked to R.
 */
using System;
using System.Collections.Generic;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
   public partial class DuctCtrlCubeCylinderBumpHopper : SpotPartsControl, IMoveFocusByEnterKey
   {
       public DuctCtrlCubeCylinderBumpHopper()
       {
           InitializeComponent();
           // The default font is applied after InitializeComponent, because that call is what
           // creates the child controls the font is set on.
           Application.DpiHelper.SetupDefaultFont(this);
       }
       /// <summary>
       /// The flag is false from construction until AcquireParameters sets it, so the change
       /// handlers do no recomputation while the initial values are loaded. Every programmatic
       /// write to a linked box saves it, clears it and restores it afterwards, so that one
       /// recomputation cannot set off another.
       /// </summary>
       private bool aVailable;
       /// <summary>
       /// 概要、DuctCtrlCubeCylinderBumpHopper スポット部品生成制御を初期化します。
       /// 説明、継承元のメソッドをオーバラーライドして、コントロールの初期化処理を追加したメソッドです。
       /// </summary>
       public override void OnInitializeCtrl()
       {
           // Any exception while filling the lists ends this method silently, and the steps after
           // the failing one are skipped.
           try
           {
               //W
               SetComboBoxItem(comboBoxW2, "Duct.Width", 700);
               //H
               SetComboBoxItem(comboBoxH2, "Duct.Height");
               //D
               SetComboBoxItem(comboBoxD, "Duct.Diameter");
               SetComboBoxItem(comboBoxD, "Duct.Diameter2");
               //Length/L1あわせて寸法挿入
               SetComboBoxItem(comboBoxLength, "BumpHopper.Length1");
               //L2
               SetComboBoxItem(comboBoxLength2, "BumpHopper.Length2");
               // Editing an existing part disables the alignment buttons, which matches
               // UpdateEnabled forcing R and the alignment entry being left out of
               // GetSpotPartsParameters.
               if (Arg.IsEdit)
               {
                   //編集の場合に”L”,”R”を無効化
                   panelArrange.Enabled = false;
               }
           }
           catch (Exception)
           {
           }
       }

       /// <summary>
       /// 概要、引数キーで寸法を収集します。
       /// 説明、継承元のメソッドをオーバラーライドして、このコントロールの実装を行います。
       /// </summary>
       /// <returns>寸法キーで格納した寸法コレクションを、返します。</returns>
       public override SettingsProvider GetSpotPartsParameters()
       {
           // Each box's raw Text is stored as a string and is not parsed here; the L2 value goes
           // under the key "Tumor".
           SettingsProvider prms = new SettingsProvider();
           string prmKey = "Duct_Phi";
           prms.set_String(prmKey, comboBoxD.Text);
           prmKey = "Duct_W";
           prms.set_String(prmKey, comboBoxW2.Text);
           prmKey = "Duct_H";
           prms.set_String(prmKey, comboBoxH2.Text);
           prmKey = "Length";
           prms.set_String(prmKey, comboBoxLength.Text);
           prmKey = "Tumor";
           prms.set_String(prmKey, comboBoxLength2.Text);
           // Alignment is written only for new parts, and any state other than R checked is
           // recorded as the left end.
           if (!Arg.IsEdit)
           {
               if (flatButtonR.Checked)
               {
                   prms.set_String("揃え(平面)", "右端");
               }
               else
               {
                   prms.set_String("揃え(平面)", "左端");
               }
           }
           prmKey = "T16";
           prms.set_Boolean(prmKey, checkBoxT16.Checked);

           return prms;
       }

       /// <summary>
       /// 概要、寸法コレクションから寸法を設定します。
       /// 説明、継承元のメソッドをオーバラーライドして、このコントロールの実装を行います。
       /// </summary>
       public override void SetSpotPartsParameters(SettingsProvider @params)
       {
           // Linkage is switched off while the boxes are written, so setting W, D or L2 does not
           // recompute a partner that is about to be loaded as well. Each key falls back to the
           // box's current value when it is absent.
           bool prm = aVailable;
           aVailable = false;
           string prmKey = "Duct_H";
           this.comboBoxH2.ValueDouble = @params.GetDouble(prmKey, this.comboBoxH2.ValueDouble);
           prmKey = "Duct_W";
           this.comboBoxW2.ValueDouble = @params.GetDouble(prmKey, this.comboBoxW2.ValueDouble);
           prmKey = "Duct_Phi";
           this.comboBoxD.ValueDouble = @params.GetDouble(prmKey, this.comboBoxD.ValueDouble);
           prmKey = "Length";
           this.comboBoxLength.ValueDouble = @params.GetDouble(prmKey, this.comboBoxLength.ValueDouble);
           prmKey = "Tumor";
           this.comboBoxLength2.ValueDouble = @params.GetDouble(prmKey, this.comboBoxLength2.ValueDouble);
           prmKey = "T16";
           this.checkBoxT16.Checked = @params.GetBoolean(prmKey, this.checkBoxT16.Checked);
           aVailable = prm;
           // Refreshes the alignment state and the image only after the saved flag has been
           // restored.
           UpdateEnabled();
       }


       /// <summary>
       /// 概要、スポット部品を取得します。
       /// 説明、継承元のメソッドをオーバラーライドして、このコントロールの実装を行います。
       /// </summary>
       /// <returns>PartsItemを返します。</returns>
       public override Databases.PartsItem GetPartsItem()
       {
           List<double> D2 = new List<double>();
           D2.Add(comboBoxD.ValueDouble);
           // Only the diameter goes to the base overload, as a one-element array.
           Databases.PartsItem parts = GetPartsItem(D2.ToArray());
           return parts;
       }

       /// <summary>
       /// 概要、引数キーで寸法を復元します。
       /// 説明、継承元のメソッドをオーバラーライドして、このコントロールの実装を行います。
       /// </summary>
       /// <param name="prmKey">寸法を復元するキーです。</param>
       public override void AcquireParameters(string prmKey)
       {
           if (!Arg.IsEdit)
           {
               // L is set to the negation of R by way of a byte: R true gives 0, so L is false; R
               // false gives 1, so L is true. Exactly one of the two ends up checked.
               flatButtonR.Checked = Application.Parameters.GetBoolean(prmKey + "SelR", flatButtonR.Checked);
               Byte i = Convert.ToByte(!flatButtonR.Checked);
               flatButtonL.Checked = Convert.ToBoolean(i);
           }
           // Every name is prmKey plus a suffix, and the suffixes must match those written in
           // UpdateParameters. The box's current value is used when no value is stored.
           ComboBoxWithHeadline prmComp = this.comboBoxD;
           string prmName = "D";
           this.comboBoxD.ValueDouble = Application.Parameters.GetDouble(prmKey + prmName, prmComp.ValueDouble);
           prmComp = this.comboBoxW2;
           prmName = "W2";
           this.comboBoxW2.ValueDouble = Application.Parameters.GetDouble(prmKey + prmName, prmComp.ValueDouble);
           prmComp = this.comboBoxH2;
           prmName = "H2";
           this.comboBoxH2.ValueDouble = Application.Parameters.GetDouble(prmKey + prmName, prmComp.ValueDouble);
           prmComp = this.comboBoxLength;
           prmName = "Length";
           this.comboBoxLength.ValueDouble = Application.Parameters.GetDouble(prmKey + prmName, prmComp.ValueDouble);
           prmComp = this.comboBoxLength2;
           prmName = "Tumor";
           this.comboBoxLength2.ValueDouble = Application.Parameters.GetDouble(prmKey + prmName, prmComp.ValueDouble);
           prmName = "T16";
           this.checkBoxT16.Checked = Application.Parameters.GetBoolean(prmKey + prmName, this.checkBoxT16.Checked);
           // Linkage starts here, after the restored values are in place, so the derived values
           // below are filled in only when restoration gave a zero.
           this.aVailable = true;

           //7/28 コンボボックスが数値を保持していない=復元がされていない場合=（新規登録時）計算値を挿入する
           if (this.comboBoxLength2.ValueDouble == 0)
           {
               // With no stored L2 it is derived from W and D; for example W 700 and D 500 give L2
               // 200.
               SetL2();
           }
           if (this.comboBoxW2.ValueDouble == 0)
           {
               // With no stored W it is derived from D and L2; for example D 300 and L2 100 give W
               // 400.
               SetW2();
           }

           //7/13 描く方向にともない、表示の修正
           UpdateEnabled();
       }

       /// <summary>
       /// 概要、引数キーで寸法を保存します。
       /// 説明、継承元のメソッドをオーバラーライドして、このコントロールの実装を行います。
       /// </summary>
       /// <param name="prmKey">寸法を保存するキーです。</param>
       public override void UpdateParameters(string prmKey)
       {
           if (!Arg.IsEdit)
           {
               // SelR is saved only for new parts, the same condition under which
               // AcquireParameters reads it.
               Application.Parameters.set_Boolean(prmKey + "SelR", flatButtonR.Checked);
           }
           Application.Parameters.set_Double(prmKey + "D", this.comboBoxD.ValueDouble);
           Application.Parameters.set_Double(prmKey + "W2", this.comboBoxW2.ValueDouble);
           Application.Parameters.set_Double(prmKey + "H2", this.comboBoxH2.ValueDouble);
           Application.Parameters.set_Double(prmKey + "Length", this.comboBoxLength.ValueDouble);
           Application.Parameters.set_Double(prmKey + "Tumor", this.comboBoxLength2.ValueDouble);
           Application.Parameters.set_Boolean(prmKey + "T16", this.checkBoxT16.Checked);
       }

       /// <summary>
       /// 概要、入力エラーを返します。
       /// 説明、継承元のメソッドをオーバラーライドして、このコントロールの実装を行います。
       /// </summary>
       /// <returns>入力エラーの項目名を格納したコレクションを返します。</returns>
       public override StringCollection IsValid()
       {
           // An empty result means the input is valid; otherwise each empty or out-of-range box
           // adds its label.
           StringCollection errors = new StringCollection();
           if (string.IsNullOrEmpty(this.comboBoxD.Text) || (this.comboBoxD.ValueDouble <= 0))
           {
               errors.Add("D(直径)");
           }
           if (string.IsNullOrEmpty(this.comboBoxW2.Text) || (this.comboBoxW2.ValueDouble <= 0))
           {
               errors.Add("W(幅)");
           }
           if (string.IsNullOrEmpty(this.comboBoxH2.Text) || (this.comboBoxH2.ValueDouble <= 0))
           {
               errors.Add("H(厚み)");
           }
           if (string.IsNullOrEmpty(this.comboBoxLength.Text) || (this.comboBoxLength.ValueDouble <= 0))
           {
               errors.Add("L1(長さ)");
           }
           // L2 may be zero, because only a negative value fails here, while every other dimension
           // must be greater than zero.
           if (string.IsNullOrEmpty(this.comboBoxLength2.Text) || (this.comboBoxLength2.ValueDouble < 0))
           {
               errors.Add("L2(膨らみ)");
           }
           return errors;
       }

       /// <summary>
       /// 概要、画像ファイルのパスを取得します。
       /// 説明、継承元のメソッドをオーバラーライドして、このコントロールの実装を行います。
       /// </summary>
       /// <returns>画像ファイルのパスを文字列で返します。</returns>
       public override string GetImagePath()
       {
           // Suffixes are added in a fixed order, so a base path P with L selected and T16 checked
           // becomes P.L.T16.
           string imagePath = base.GetImagePath();
           if (flatButtonR.Checked)
           {
               imagePath += ".R";
           }
           else
           {
               imagePath += ".L";
           }
           if (checkBoxT16.Checked)
           {
               imagePath += ".T16";
           }
           return imagePath;
       }

       public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
       {
           // Enter moves focus in the order D, W, H, L1, L2, all within group 0.
           list.Add(comboBoxD, 0);
           list.Add(comboBoxW2, 0);
           list.Add(comboBoxH2, 0);
           list.Add(comboBoxLength, 0);
           list.Add(comboBoxLength2, 0);
       }

       // [ 7/28 ] 配置反転制御のApi
       public override bool IsReverseLeftSide()
       {
           // Returns true whenever R is selected.
           return flatButtonR.Checked;
       }


       /// <summary>
       ///概要、W2計算値の挿入
       ///説明、L2と直径より、W2を計算して挿入する。
       /// </summary>
       private void SetW2()
       {
           double L2 = this.comboBoxLength2.ValueDouble;
           double D2 = this.comboBoxD.ValueDouble;
           // For example D 300 and L2 150 give W 450.
           this.comboBoxW2.ValueDouble = D2 + L2;
       }

       /// <summary>
       /// 概要、L2計算値の挿入
       /// 説明、W2と直径よりL2を計算して挿入する。
       /// </summary>
       private void SetL2()
       {
           double W2 = this.comboBoxW2.ValueDouble;
           double D2 = this.comboBoxD.ValueDouble;
           // For example W 700 and D 500 give L2 200. A W smaller than D gives a negative L2,
           // which IsValid then reports.
           this.comboBoxLength2.ValueDouble = W2 - D2;
       }


       /// <summary>
       /// 概要、Enable切り替え
       /// 説明、Enable切り替え
       /// </summary>
       void UpdateEnabled()
       {
           //編集の場合は”R”を強制
           if (Arg.IsEdit)
           {
               flatButtonR.Checked = true;
               flatButtonL.Checked = false;
           }

           // Raised after every alignment change and every parameter load, so the image chosen by
           // GetImagePath is requested again.
           raise_ImageChanged(this, null);
       }

       private void comboBoxW2_TextChanged(object sender, System.EventArgs e)
       {
           // Editing W keeps D fixed and recomputes L2.
           if (aVailable == true)
           {
               // The flag is cleared during SetL2 so that the write to the L2 box does not run its
               // own handler and recompute W.
               bool stopRe = aVailable;
               aVailable = false;
               SetL2();
               aVailable = stopRe;
           }
       }

       private void comboBoxW2_SelectedIndexChanged(object sender, System.EventArgs e)
       {
           if (aVailable == true)
           {
               bool sp = aVailable;
               aVailable = false;
               SetL2();
               aVailable = sp;
           }
       }

       /// <summary>
       /// Editing L2 keeps D fixed and recomputes W, using the same guard as the W handlers.
       /// </summary>
       private void comboBoxLength2_TextChanged(object sender, System.EventArgs e)
       {
           if (aVailable == true)
           {
               bool sp = aVailable;
               aVailable = false;
               SetW2();
               aVailable = sp;
           }
       }

       private void comboBoxLength2_SelectedIndexChanged(object sender, System.EventArgs e)
       {
           if (aVailable == true)
           {
               bool sp = aVailable;
               aVailable = false;
               SetW2();
               aVailable = sp;
           }
       }

      //7/28 直径の変更から
       private void comboBoxD_TextChanged(object sender, System.EventArgs e)
       {
           // Editing D keeps L2 fixed and recomputes W; L2 is not changed.
           if (aVailable == true)
           {
               bool sp = aVailable;
               aVailable = false;
               SetW2();
               aVailable = sp;
           }
       }

       private void comboBoxD_SelectedIndexChanged(object sender, System.EventArgs e)
       {
           if (aVailable == true)
           {
               bool sp = aVailable;
               aVailable = false;
               SetW2();
               aVailable = sp;
           }
       }

       private void flatButtonR_Click(object sender, System.EventArgs e)
       {
           // The two buttons act as a radio pair, and each click sets both explicitly.
           flatButtonR.Checked = true;
           flatButtonL.Checked = false;
           UpdateEnabled();
       }

       private void flatButtonL_Click(object sender, System.EventArgs e)
       {
           flatButtonR.Checked = false;
           flatButtonL.Checked = true;
           UpdateEnabled();
       }

       /// <summary>
       /// T16スイッチに飛んできた「変更イベント」
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
       private void CheckBoxT16_CheckedChanged(object sender, System.EventArgs e)
       {
           // T16 adds the ".T16" suffix to the image path, so the image must be refreshed when it
           // changes.
           raise_ImageChanged(null, null);
       }
   }
}
