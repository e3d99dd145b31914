/*
 * Backs a WinForms panel for entering a rectangular duct box part: width, height and depth,
 * optional insulation with type and thickness, a T16 flag, and an optional notch with face, handle
 * position and S1/S2 sizes. The host calls OnInitializeCtrl to fill the value lists and build one
 * handle-point set per notch face; the face combo's index (0 bottom, 1 side, 2 top) also indexes
 * handlePointInfos in every notch-related method. GetSpotPartsParameters and
 * SetSpotPartsParameters exchange values with the part as a SettingsProvider, while
 * AcquireParameters and UpdateParameters read and write application parameters under a key prefix.
 * GetImagePath builds the preview name from the current choices, and change handlers call
 * raise_ImageChanged so the preview follows the controls.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts
{
    public partial class DuctCtrlBox : SpotPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// One handle-point set per notch face, in the same order as the comboBoxFaceOrientation
        /// items, so a face index picks its set directly. Each set's SelectedIndex is the chosen
        /// handle on that face, which becomes the notch direction.
        /// </summary>
        private List<SpotPartsControl.HandlePointInfo> handlePointInfos;

        #region コンストラクタ

        public DuctCtrlBox()
        {
            // Controls must exist before the font setup walks them, so InitializeComponent runs
            // first.
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            // Starts as an empty list so the Count checks elsewhere hold before OnInitializeCtrl
            // has built the real sets.
            this.handlePointInfos = new List<HandlePointInfo>();
        }

        #endregion コンストラクタ

        #region 独自メソッド

        /// <summary>
        /// 初期化 SpotPartsForm.cs
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // Any exception stops the remaining setup steps, so later lists may stay unfilled and
            // handlePointInfos may keep its empty list.
            try
            {
                //寸法
                //W (幅)
                SetComboBoxItem(this.comboBoxWidth, "Box.Width");
                //H (高さ)
                SetComboBoxItem(this.comboBoxHeight, "Box.Height");
                //L (長さ)
                SetComboBoxItem(this.comboBoxDepth, "Box.Depth");

                //切り欠き
                SetComboBoxItem(this.comboBoxS1, "Box.S1");
                // The text keys passed to SetComboBoxItem select each box's entries; S1 and S2 are
                // the two notch sizes checked in IsValid.
                SetComboBoxItem(this.comboBoxS2, "Box.S2");

                //保温
                SetComboBoxItem(this.comboBoxInsulationThickness, "Insulation");

                //保温種類
                {
                    string name;
                    //内貼り
                    name = "内貼り";
                    // Item order is significant: index 0 is read as InsulationType false and index
                    // 1 as true by the parameter methods.
                    this.comboBoxInsulationType.Items.Add(name);
                    //外貼り
                    name = "外貼り";
                    this.comboBoxInsulationType.Items.Add(name);
                }

                //切り欠き面方向
                {
                    string name;
                    //底面
                    name = "底面";
                    // Items go in as bottom, side, top; these indexes 0, 1 and 2 must match the
                    // order of the sets returned by CreateHandlePointInfos and the cases in
                    // GetImagePath and IsValid.
                    this.comboBoxFaceOrientation.Items.Add(name);
                    //側面
                    name = "側面";
                    this.comboBoxFaceOrientation.Items.Add(name);
                    //上面
                    name = "天面";
                    this.comboBoxFaceOrientation.Items.Add(name);
                }

                //ハンドルポイント情報初期化
                this.handlePointInfos = CreateHandlePointInfos();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 部品値取得
        /// </summary>
        /// <returns></returns>
        public override Tools.SettingsProvider GetSpotPartsParameters()
        {
            // Fills one key per control; the notch keys are always written, with 0 standing for no
            // notch, so SetSpotPartsParameters can read them back unconditionally.
            var keyValuePairs = new Tools.SettingsProvider();

            keyValuePairs.set_Double("WidthSize", this.comboBoxWidth.ValueDouble);

            keyValuePairs.set_Double("HeightSize", this.comboBoxHeight.ValueDouble);

            keyValuePairs.set_Double("DepthSize", this.comboBoxDepth.ValueDouble);

            // Only index 0 maps to false; index 1, and also -1 when nothing is selected, map to
            // true.
            byte tmp = (byte)((this.comboBoxInsulationType.SelectedIndex == 0) ? 0 : 1);
            keyValuePairs.set_Boolean("InsulationType", (tmp == 0) ? false : true);

            // When insulation is off the thickness is saved as 0.0 rather than the box value,
            // which SetSpotPartsParameters relies on to restore the checkbox as unchecked.
            keyValuePairs.set_Double("InsulationThickness", this.checkBoxInsulation.Checked ? this.comboBoxInsulationThickness.ValueDouble : 0.0);

            keyValuePairs.set_Boolean("T16", this.checkBoxT16.Checked);

            if (this.checkBoxNotch.Checked)
            {
                // Stored one higher than the face index so that 0 can mean no notch; for example
                // the side face (index 1) is saved as NotchType 2.
                keyValuePairs.set_Int32("NotchType", this.comboBoxFaceOrientation.SelectedIndex + 1);
                // Out-of-range face indexes, such as -1 with no selection, fall back to direction
                // 0 instead of indexing the list.
                var direction = (this.comboBoxFaceOrientation.SelectedIndex >= 0 && this.comboBoxFaceOrientation.SelectedIndex < this.handlePointInfos.Count) ? this.handlePointInfos[this.comboBoxFaceOrientation.SelectedIndex].SelectedIndex : 0;
                keyValuePairs.set_Int32("NotchDirection", direction);
            }
            else
            {
                keyValuePairs.set_Int32("NotchType", 0);
                keyValuePairs.set_Int32("NotchDirection", 0);
            }

            keyValuePairs.set_Double("S1Size", this.comboBoxS1.ValueDouble);

            keyValuePairs.set_Double("S2Size", this.comboBoxS2.ValueDouble);
            return keyValuePairs;
        }

        /// <summary>
        /// 部品値設定
        /// </summary>
        /// <param name="params"></param>
        public override void SetSpotPartsParameters(Tools.SettingsProvider @params)
        {
            // Each GetDouble falls back to the control's current value, so a missing key leaves
            // that box unchanged.
            this.comboBoxWidth.ValueDouble = @params.GetDouble("WidthSize", comboBoxWidth.ValueDouble);

            this.comboBoxHeight.ValueDouble = @params.GetDouble("HeightSize", comboBoxHeight.ValueDouble);

            this.comboBoxDepth.ValueDouble = @params.GetDouble("DepthSize", comboBoxDepth.ValueDouble);

            // A missing InsulationType key defaults to true, which selects index 1.
            int buttonId = @params.GetBoolean("InsulationType", true) ? 1 : 0;
            this.comboBoxInsulationType.SelectedIndex = buttonId;

            this.comboBoxInsulationThickness.ValueDouble = @params.GetDouble("InsulationThickness", comboBoxInsulationThickness.ValueDouble);

            this.checkBoxT16.Checked = @params.GetBoolean("T16", checkBoxT16.Checked);

            // The checkbox is derived from the thickness just loaded: 0.0, as written when
            // insulation was off, unchecks it and any positive value checks it.
            this.checkBoxInsulation.Checked = (0.0 < this.comboBoxInsulationThickness.ValueDouble) ? true : false;

            int notchType = 0;
            // When GetValue returns true, notchType holds the stored value; otherwise the notch is
            // turned off and the face reset to index 0.
            if (@params.GetValue("NotchType", ref notchType))
            {
                var selectIndex = 0;
                if (notchType != 0)
                {
                    this.checkBoxNotch.Checked = true;
                    // Reverses the +1 from GetSpotPartsParameters; NotchType 3 becomes face index
                    // 2 (top).
                    selectIndex = notchType - 1;
                    // The direction is only restored when the face has a handle-point set; a
                    // larger stored NotchType still selects that face index below but skips the
                    // direction.
                    if (selectIndex < this.handlePointInfos.Count)
                    {
                        var selectedIndex = @params.get_Int32("NotchDirection");
                        this.handlePointInfos[selectIndex].SelectedIndex = selectedIndex;
                    }
                }
                else
                {
                    this.checkBoxNotch.Checked = false;
                }
                // Setting the face index raises SelectedIndexChanged, which refreshes the preview
                // once more.
                this.comboBoxFaceOrientation.SelectedIndex = selectIndex;
            }
            else
            {
                this.checkBoxNotch.Checked = false;
                this.comboBoxFaceOrientation.SelectedIndex = 0;
            }

            this.comboBoxS1.ValueDouble = @params.GetDouble("S1Size", comboBoxS1.ValueDouble);

            this.comboBoxS2.ValueDouble = @params.GetDouble("S2Size", comboBoxS2.ValueDouble);

            // Raised after all values are in place so the preview reflects the complete loaded
            // state.
            this.raise_ImageChanged(null, null);
        }

        /// <summary>
        /// 部品取得
        /// </summary>
        /// <returns></returns>
        public override ValleLia.Databases.PartsItem GetPartsItem()
        {
            // The order width, height, depth is the order the base GetPartsItem overload receives
            // the sizes in.
            var sizes = new List<double>();

            sizes.Add(this.comboBoxWidth.ValueDouble);
            sizes.Add(this.comboBoxHeight.ValueDouble);
            sizes.Add(this.comboBoxDepth.ValueDouble);

            return GetPartsItem(sizes.ToArray());
        }

        /// <summary>
        /// サイズ変更が発生したか
        /// </summary>
        /// <returns></returns>
        public override bool IsChangeSize()
        {
            // Always reports no size change.
            return false;
        }

        /// <summary>
        /// システムから情報を取得
        /// </summary>
        /// <param name="prmKey"></param>
        public override void AcquireParameters(string prmKey)
        {
            // Keys are the caller's prefix plus a fixed suffix; each read falls back to the
            // control's current value or a fixed default. Handle positions are not read here but
            // in CreateHandlePointInfos.
            this.comboBoxWidth.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Width", comboBoxWidth.ValueDouble);
            this.comboBoxHeight.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Height", comboBoxHeight.ValueDouble);
            this.comboBoxDepth.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Depth", comboBoxDepth.ValueDouble);
            this.comboBoxInsulationThickness.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "InsulationThickness", comboBoxInsulationThickness.ValueDouble);
            this.checkBoxInsulation.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + "Insulation", true);
            this.comboBoxInsulationType.SelectedIndex = ValleLia.Application.Parameters.GetInt32(prmKey + "InsulationType", 0);
            this.checkBoxNotch.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + "Notch", false);
            this.comboBoxFaceOrientation.SelectedIndex = ValleLia.Application.Parameters.GetInt32(prmKey + "FaceOrientation", 0);
            this.comboBoxS1.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "S1", comboBoxS1.ValueDouble);
            this.comboBoxS2.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "S2", comboBoxS2.ValueDouble);
            this.checkBoxT16.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + "T16", checkBoxT16.Checked);

            // The handlers are called directly because setting Checked to the value it already
            // holds does not raise CheckedChanged, and the Enabled states of the dependent boxes
            // must still match the loaded checkboxes.
            CheckBoxInsulation_CheckedChanged(this, null);
            CheckBoxNotch_CheckedChanged(this, null);
        }

        /// <summary>
        /// システムに情報を書き込む
        /// </summary>
        /// <param name="prmKey"></param>
        public override void UpdateParameters(string prmKey)
        {
            // Uses the same suffixes that AcquireParameters reads, so writing then reading with
            // one prefix round-trips the panel.
            ValleLia.Application.Parameters.set_Double(prmKey + "Height", this.comboBoxHeight.ValueDouble);

            ValleLia.Application.Parameters.set_Double(prmKey + "Width", this.comboBoxWidth.ValueDouble);

            ValleLia.Application.Parameters.set_Double(prmKey + "Depth", this.comboBoxDepth.ValueDouble);

            ValleLia.Application.Parameters.set_Boolean(prmKey + "Insulation", this.checkBoxInsulation.Checked);

            ValleLia.Application.Parameters.set_Double(prmKey + "InsulationThickness", this.comboBoxInsulationThickness.ValueDouble);

            ValleLia.Application.Parameters.set_Int32(prmKey + "InsulationType", this.comboBoxInsulationType.SelectedIndex);

            ValleLia.Application.Parameters.set_Boolean(prmKey + "Notch", this.checkBoxNotch.Checked);

            ValleLia.Application.Parameters.set_Int32(prmKey + "FaceOrientation", this.comboBoxFaceOrientation.SelectedIndex);

            ValleLia.Application.Parameters.set_Double(prmKey + "S1", this.comboBoxS1.ValueDouble);

            ValleLia.Application.Parameters.set_Double(prmKey + "S2", this.comboBoxS2.ValueDouble);

            ValleLia.Application.Parameters.set_Boolean(prmKey + "T16", this.checkBoxT16.Checked);

            // One entry per face, suffixed by the list index (HandlePointSelectedIndex0, 1, 2),
            // matching the keys CreateHandlePointInfos reads under Arg.ParametersKeyList.
            for (int ii = 0; ii < this.handlePointInfos.Count; ++ii)
            {
                var selectedIndex = this.handlePointInfos[ii].SelectedIndex;
                ValleLia.Application.Parameters.set_Int32(prmKey + "HandlePointSelectedIndex" + ii, selectedIndex);
            }
        }

        /// <summary>
        /// エラー内容
        /// </summary>
        /// <returns></returns>
        public override Tools.StringCollection IsValid()
        {
            // Collects the label of each invalid field; an empty collection means the input
            // passed.
            Tools.StringCollection res = new Tools.StringCollection();

            //W幅
            if (string.IsNullOrEmpty(this.comboBoxHeight.Text) || (this.comboBoxHeight.ValueDouble < 1.0))
            {
                res.Add("W(幅)");
            }

            //L長さ
            if (string.IsNullOrEmpty(this.comboBoxWidth.Text) || (this.comboBoxWidth.ValueDouble < 1.0))
            {
                res.Add("L(長さ)");
            }

            //H厚み
            if (string.IsNullOrEmpty(this.comboBoxDepth.Text) || (this.comboBoxDepth.ValueDouble < 1.0))
            {
                res.Add("H(厚み)");
            }

            // Thickness must be positive only while insulation is on; a disabled thickness box is
            // not checked.
            if (this.checkBoxInsulation.Checked)
            {
                if (string.IsNullOrEmpty(this.comboBoxInsulationThickness.Text) || (this.comboBoxInsulationThickness.ValueDouble <= 0.0))
                {
                    res.Add("保温");
                }
            }

            //切り欠き
            if (this.checkBoxNotch.Checked)
            {
                {
                    // The face index selects both the handle-point set and which dimensions bound
                    // S1 and S2.
                    var index = this.comboBoxFaceOrientation.SelectedIndex;

                    var aOrientationSideIndex = this.handlePointInfos[index].SelectedIndex;

                    double sideMax, sideMin;

                    // For the bottom and top faces, handles 0 and 2 bound S1 by the width and
                    // other handles by the height, with S2 bounded by the depth; the side face
                    // uses width for S1 and height for S2. For example, bottom face, handle 1,
                    // height 300 and depth 200 allow S1 from 0.1 to 299 and S2 from 0.1 to 199.
                    switch (index)
                    {
                        //底面,天面
                        case 0:
                        case 2:
                            {
                                switch (aOrientationSideIndex)
                                {
                                    case 0:
                                    case 2:
                                        sideMax = this.comboBoxWidth.ValueDouble;
                                        break;

                                    default:
                                        sideMax = this.comboBoxHeight.ValueDouble;
                                        break;
                                }
                                sideMin = this.comboBoxDepth.ValueDouble;
                            }
                            break;

                        //側面
                        default:
                            {
                                sideMax = this.comboBoxWidth.ValueDouble;
                                sideMin = this.comboBoxHeight.ValueDouble;
                            }
                            break;
                    }

                    //S1
                    if (string.IsNullOrEmpty(this.comboBoxS1.Text) || (this.comboBoxS1.ValueDouble < 0.1) || (this.comboBoxS1.ValueDouble > (sideMax - 1.0)))
                    {
                        res.Add(this.comboBoxS1.Title);
                    }

                    //S2
                    if (string.IsNullOrEmpty(this.comboBoxS2.Text) || (this.comboBoxS2.ValueDouble < 0.1) || (this.comboBoxS2.ValueDouble > (sideMin - 1.0)))
                    {
                        res.Add(this.comboBoxS2.Title);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// エンターキー押下時のフォーカスの移動（設定用）
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Fields are visited in the order added, all in group 0; the checkboxes are not part
            // of the Enter-key sequence.
            list.Add(comboBoxWidth, 0);
            list.Add(comboBoxHeight, 0);
            list.Add(comboBoxDepth, 0);

            list.Add(comboBoxInsulationType, 0);
            list.Add(comboBoxInsulationThickness, 0);

            list.Add(comboBoxFaceOrientation, 0);
            list.Add(comboBoxS1, 0);
            list.Add(comboBoxS2, 0);
        }
        #endregion 独自メソッド

        /// <summary>
        /// 画像パスの取得
        /// </summary>
        /// <returns></returns>
        public override string GetImagePath()
        {
            // Suffixes are appended to the base image path: first the notch face and direction
            // when notched, then ".T16".
            var res = base.GetImagePath();

            //チェックボックスチェック
            if (this.checkBoxNotch.Checked)
            {
                //ハンドル選択結果
                string aDirection = "";

                //平面図（横断図）頂点番号
                string aDir = aDirection;

                //切り欠き面方向
                switch (this.comboBoxFaceOrientation.SelectedIndex)
                {
                    //底面
                    case 0:
                        aDirection = ".NotchBottom";
                        {
                            //切り欠き方向
                            var result = this.handlePointInfos[this.comboBoxFaceOrientation.SelectedIndex].SelectedIndex;
                            // For the bottom face, handles 0 to 3 map to Left, Bottom, Right and
                            // Top; any other index leaves aDir empty so only ".NotchBottom" is
                            // added.
                            switch (result)
                            {
                                case 0:
                                    aDir = "Left";
                                    break;

                                case 1:
                                    aDir = "Bottom";
                                    break;

                                case 2:
                                    aDir = "Right";
                                    break;

                                case 3:
                                    aDir = "Top";
                                    break;

                                default:
                                    break;
                            }
                        }
                        break;

                    //側面
                    case 1:
                        aDirection = ".NotchSide";
                        {
                            //切り欠き方向
                            var result = this.handlePointInfos[this.comboBoxFaceOrientation.SelectedIndex].SelectedIndex;
                            // The side face uses corner names instead; for example handle 2 gives
                            // ".NotchSideTopRight", and with T16 checked the path ends
                            // ".NotchSideTopRight.T16".
                            switch (result)
                            {
                                case 0:
                                    aDir = "BottomLeft";
                                    break;

                                case 1:
                                    aDir = "BottomRight";
                                    break;

                                case 2:
                                    aDir = "TopRight";
                                    break;

                                case 3:
                                    aDir = "TopLeft";
                                    break;

                                default:
                                    break;
                            }
                        }
                        break;

                    //上面
                    case 2:
                        // The top face uses the same handle-to-name mapping as the bottom face.
                        aDirection = ".NotchTop";
                        {
                            //切り欠き方向
                            var result = this.handlePointInfos[this.comboBoxFaceOrientation.SelectedIndex].SelectedIndex;
                            switch (result)
                            {
                                case 0:
                                    aDir = "Left";
                                    break;

                                case 1:
                                    aDir = "Bottom";
                                    break;

                                case 2:
                                    aDir = "Right";
                                    break;

                                case 3:
                                    aDir = "Top";
                                    break;

                                default:
                                    break;
                            }
                        }
                        break;

                    // With no face selected both parts stay empty, so the notch adds nothing to
                    // the path.
                    default:
                        break;
                }
                res += aDirection + aDir;
            }

            if (this.checkBoxT16.Checked)
            {
                res += ".T16";
            }
            return res;
        }

        /// <summary>
        /// ハンドルポイント情報の作成
        /// </summary>
        /// <returns></returns>
        public List<SpotPartsControl.HandlePointInfo> CreateHandlePointInfos()
        {
            // The stored handle choice for each face is read under this key with the face index as
            // suffix, defaulting to handle 0.
            var key = Arg.ParametersKeyList;
            //底面
            var handlePointInfo = new SpotPartsControl.HandlePointInfo();
            {
                // The bottom and top faces share the same four screen positions; list order must
                // stay bottom, side, top to match the face combo.
                handlePointInfo.PointList = new Point[] { new Point(70, 104), new Point(119, 153), new Point(168, 104), new Point(119, 55) };
                handlePointInfo.SelectedIndex = Application.Parameters.GetInt32(key + "HandlePointSelectedIndex" + 0, 0);
            }

            //側面
            var handlePointInfo2 = new SpotPartsControl.HandlePointInfo();
            {
                handlePointInfo2.PointList = new Point[] { new Point(101, 153), new Point(200, 153), new Point(200, 55), new Point(101, 55) };
                handlePointInfo2.SelectedIndex = Application.Parameters.GetInt32(key + "HandlePointSelectedIndex" + 1, 0);
            }

            //天面
            var handlePointInfo3 = new SpotPartsControl.HandlePointInfo();
            {
                handlePointInfo3.PointList = new Point[] { new Point(70, 104), new Point(119, 153), new Point(168, 104), new Point(119, 55) };
                handlePointInfo3.SelectedIndex = Application.Parameters.GetInt32(key + "HandlePointSelectedIndex" + 2, 0);
            }

            var list = new List<HandlePointInfo>();
            list.Add(handlePointInfo);
            list.Add(handlePointInfo2);
            list.Add(handlePointInfo3);

            // Three sets, one per face, in face-index order.
            return list;
        }

        /// <summary>
        /// ハンドルポイント情報の取得
        /// </summary>
        /// <returns></returns>
        public override SpotPartsControl.HandlePointInfo GetHandlePointInfo()
        {
            // The host gets no handle points while the notch is off, and none for a face index
            // outside the list.
            if (!this.checkBoxNotch.Checked)
            {
                return null;
            }

            if (this.comboBoxFaceOrientation.SelectedIndex >= 0 && this.comboBoxFaceOrientation.SelectedIndex < this.handlePointInfos.Count)
            {
                return handlePointInfos[this.comboBoxFaceOrientation.SelectedIndex];
            }
            return null;
        }

        #region イベント

        /// <summary>
        /// 保温ボックスチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxInsulation_CheckedChanged(object sender, EventArgs e)
        {
            // Type and thickness are usable only while insulation is on; IsValid likewise checks
            // thickness only then.
            this.comboBoxInsulationThickness.Enabled = this.checkBoxInsulation.Checked;
            this.comboBoxInsulationType.Enabled = this.checkBoxInsulation.Checked;
        }

        /// <summary>
        /// T16ボックスチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
        {
            // T16 changes the image path suffix, so the preview is refreshed.
            raise_ImageChanged(null, null);
        }

        /// <summary>
        /// チェックボックスチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxNotch_CheckedChanged(object sender, EventArgs e)
        {
            // The notch toggles the face and direction part of the image path, then the notch
            // inputs are enabled to match.
            raise_ImageChanged(null, null);
            var isChecked = this.checkBoxNotch.Checked;
            //切り欠き方向（面、位置）
            this.comboBoxFaceOrientation.Enabled = isChecked;//切り欠き面方向
            this.comboBoxS1.Enabled = isChecked;//切り欠き寸法（S1）
            this.comboBoxS2.Enabled = isChecked;//切り欠き寸法（S2）
        }

        /// <summary>
        /// コンボボックス変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxFaceOrientation_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The face decides the notch part of the image name and which handle-point set
            // GetHandlePointInfo returns.
            raise_ImageChanged(null, null);
        }
        #endregion イベント

        #region 破棄

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes base.Dispose run even if disposing the designer
                // container throws.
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
                base.Dispose(false);
        }

        private void DisposeComponents()
        {
            // components is the designer container; it is null when the designer added no
            // components needing disposal.
            IContainer container = components;
            if (container != null)
            {
                container.Dispose();
            }
            // Keeps this instance reachable until the container has been disposed.
            GC.KeepAlive(this);
        }

        #endregion 破棄
    }
}
