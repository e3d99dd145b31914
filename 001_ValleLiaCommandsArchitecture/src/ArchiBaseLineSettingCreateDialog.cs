/*
 * Collects grid-line layouts for two directions in two grids, where each row holds a line name
 * and, in its second cell, the spacing to the next row, together with balloon size, offsets, sides
 * and text format. The constructor seeds each grid with one blank row and loads stored values
 * through AcquireParameters. When the user finishes the spacing of the bottom row, CellEndEdit
 * appends a row whose name the static helpers (DivideCategoryText, GetCountupValue,
 * GetCountupText) derive from the two names above it. Row edits, drags, reversal and deletion keep
 * the rule that the bottom row carries no spacing. Callers read results through GetXData/GetYData
 * and the length and count methods, and closing with OK validates spacings and saves settings
 * through UpdateParameters.
 */
namespace ValleLia.Commands.Architecture
{
    using System.Runtime.CompilerServices;

    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Tools;

    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Drawing;

    using DataGridView = System.Windows.Forms.DataGridView;
    using Point = System.Drawing.Point;
    using Rectangle = System.Drawing.Rectangle;

    /// <summary>
    /// 通り芯の割り付け設定のダイアログ
    /// </summary>
    public partial class ArchiBaseLineSettingCreateDialog : global::System.Windows.Forms.Form, ValleLia.Forms.IMoveFocusByEnterKey
    {

        /// <summary>
        /// バルーン文字のフォーマット
        /// </summary>
        public ValleLia.Tools.TextFormatSetting BalloonTextFormat
        {
            get
            {
                // Each property passes straight through to a control; GC.KeepAlive(this) after the
                // control access keeps the form reachable until that access has returned, and the
                // same pattern recurs throughout the class.
                ValleLia.Tools.TextFormatSetting result = this.balloonTextFormatSettingButton.TextFormat;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.balloonTextFormatSettingButton.TextFormat = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// バルーンの直径
        /// </summary>
        public double BalloonDiameter
        {
            get
            {
                // Read from the combo box as a real number; a negative value typed in is reset to
                // 0 by BalloonDiameterComboBox_TextChanged.
                double result = this.balloonDiameterComboBox.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.balloonDiameterComboBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// バルーンとパレットエッジのオフセット値
        /// </summary>
        public double BalloonOffset
        {
            get
            {
                // Like the diameter, this value is stored in the document settings and clamped at
                // 0 by its TextChanged handler.
                double result = this.balloonOffsetComboBox.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.balloonOffsetComboBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 外周オフセットの値
        /// </summary>
        public double Offset
        {
            get
            {
                // Unlike the two balloon values, Offset is kept in Application.Parameters rather
                // than the document settings (see AcquireParameters and UpdateParameters), and no
                // handler clamps it at 0.
                double result = this.offsetComboBox.ValueDouble;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.offsetComboBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 外周オフセットを表示するかどうか
        /// </summary>
        public bool ShowFloating
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Backed by balloonDispModeCheckBox; the MarshalAs attributes on these bool
                // accessors only fix the marshalled form to one byte.
                bool result = this.balloonDispModeCheckBox.Checked;
                GC.KeepAlive(this);
                return result;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.balloonDispModeCheckBox.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 下にバルーンを表示する
        /// </summary>
        public bool ShowBottomBalloon
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // One of four independent side flags held by archiBaseLineBalloonButton;
                // AcquireParameters defaults top and left to on and bottom and right to off.
                bool result = this.archiBaseLineBalloonButton.BottomChecked;
                GC.KeepAlive(this);
                return result;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.archiBaseLineBalloonButton.BottomChecked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 上にバルーンを表示する
        /// </summary>
        public bool ShowTopBalloon
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = this.archiBaseLineBalloonButton.TopChecked;
                GC.KeepAlive(this);
                return result;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.archiBaseLineBalloonButton.TopChecked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 左にバルーンを表示する
        /// </summary>
        public bool ShowLeftBalloon
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = this.archiBaseLineBalloonButton.LeftChecked;
                GC.KeepAlive(this);
                return result;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.archiBaseLineBalloonButton.LeftChecked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 右にバルーンを表示する
        /// </summary>
        public bool ShowRightBalloon
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = this.archiBaseLineBalloonButton.RightChecked;
                GC.KeepAlive(this);
                return result;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.archiBaseLineBalloonButton.RightChecked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// バルーン文字の数値をX型表示で表示するかどうか
        /// </summary>
        public string BalloonXTypeName
        {
            get
            {
                // Holds a type name string, not a flag, despite the summary; both the designer and
                // AcquireParameters default it to "Plane".
                string result = this.balloonTextFormatSettingButton.ArchiBalloonXTypeName;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.balloonTextFormatSettingButton.ArchiBalloonXTypeName = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// バルーン文字の数値をY型表示で表示するかどうか
        /// </summary>
        public string BalloonYTypeName
        {
            get
            {
                string result = this.balloonTextFormatSettingButton.ArchiBalloonYTypeName;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.balloonTextFormatSettingButton.ArchiBalloonYTypeName = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// エンターキーでフォーカスを移動させて欲しいフォームの各コントロールを登録する
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Only the two grids are registered for Enter-key focus movement, both with the same
            // second argument; the combo boxes and buttons are not.
            list.Add(this.xDataGridView, -1);
            list.Add(this.yDataGridView, -1);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// X方向のピッチの長さの合計値を取得します
        /// </summary>
        /// <returns></returns>
        public double GetXLength()
        {
            int i;
            string name;
            double position = 0;

            // Sums column 1 of every row whose name cell is non-empty; an unnamed row adds nothing
            // even if it holds a spacing, and a named row with an empty spacing adds 0. Example:
            // X1 3000, X2 4500, X3 blank gives 7500.
            for (i = 0; i < this.xDataGridView.Rows.Count; i++)
            {
                if (this.xDataGridView.Rows[i].Cells[0].Value != null)
                    name = this.xDataGridView.Rows[i].Cells[0].Value.ToString();
                else
                    name = string.Empty;
                if (!string.IsNullOrEmpty(name))
                {
                    if (this.xDataGridView.Rows[i].Cells[1].Value != null)
                    {
                        // Parses the raw cell text, not the rounded text that
                        // DataGridView_CellFormatting puts on screen, so fractional spacings still
                        // count in full.
                        position += StringConvert.ToDouble(this.xDataGridView.Rows[i].Cells[1].Value.ToString());
                    }
                }
            }
            GC.KeepAlive(this);
            return position;
        }

        /// <summary>
        /// Y方向のピッチの長さの合計値を取得します
        /// </summary>
        /// <returns></returns>
        public double GetYLength()
        {
            int i;
            string name;
            double position = 0;

            // Same summing rule as GetXLength, applied to the Y grid.
            for (i = 0; i < this.yDataGridView.Rows.Count; i++)
            {
                if (this.yDataGridView.Rows[i].Cells[0].Value != null)
                    name = this.yDataGridView.Rows[i].Cells[0].Value.ToString();
                else
                    name = string.Empty;
                if (!string.IsNullOrEmpty(name))
                {
                    if (this.yDataGridView.Rows[i].Cells[1].Value != null)
                    {
                        position += StringConvert.ToDouble(this.yDataGridView.Rows[i].Cells[1].Value.ToString());
                    }
                }
            }
            GC.KeepAlive(this);
            return position;
        }

        /// <summary>
        /// X方向の個数を取得します
        /// </summary>
        /// <returns></returns>
        public int GetXCount()
        {
            // Counts every row, including blank ones and the bottom row without a spacing, so it
            // can exceed the number of named lines; it is the exclusive upper bound for GetXData's
            // index.
            int result = this.xDataGridView.Rows.Count;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Y方向の個数を取得します
        /// </summary>
        /// <returns></returns>
        public int GetYCount()
        {
            int result = this.yDataGridView.Rows.Count;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// X方向の情報を取得します
        /// </summary>
        /// <param name="name">通り芯の名称</param>
        /// <param name="position">通り芯までの距離です</param>
        /// <param name="count"></param>
        /// <returns>1つ目の長さはpositionが、名称はnameが入ります。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetXData(int count, ref string name, ref double position)
        {
            // An index at or past the row count returns false at once and leaves name and position
            // exactly as the caller passed them.
            if (count >= this.xDataGridView.Rows.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            // From here on both outputs are overwritten, even on the paths that end up returning
            // false.
            name = string.Empty;
            position = 0;
            int i = 0;
            double pitch = default(double);

            // Walks rows 0 to count adding the spacing of each named row; a negative count skips
            // the loop, leaves name empty and so returns false.
            if (i <= count)
            {
                do
                {
                    if (this.xDataGridView.Rows[i].Cells[0].Value != null)
                        name = this.xDataGridView.Rows[i].Cells[0].Value.ToString();
                    else
                        name = string.Empty;
                    // Reset for every row so that after the loop pitch holds the spacing of the
                    // target row itself, or 0 when that row is unnamed.
                    pitch = 0.0;
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (this.xDataGridView.Rows[i].Cells[1].Value != null)
                        {
                            pitch = StringConvert.ToDouble(this.xDataGridView.Rows[i].Cells[1].Value.ToString());
                        }
                        position += pitch;
                    }
                    i++;
                } while (i <= count);
            }
            // An unnamed target row reports false, with position left at the full running total.
            if (string.IsNullOrEmpty(name))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Subtracting the target row's own spacing turns the total into the distance from row
            // 0 to the target, because a row's spacing is the gap to the next row. Example: X1
            // 3000, X2 4500, X3 blank; count 1 sums 7500, subtracts 4500 and yields X2 at 3000;
            // count 0 yields X1 at 0.
            position -= pitch;
            return true;
        }

        /// <summary>
        /// Y方向の情報を取得します
        /// </summary>
        /// <param name="name">通り芯の名称</param>
        /// <param name="position">通り芯までの距離です</param>
        /// <param name="count"></param>
        /// <returns>1つ目の長さはpositionが、名称はnameが入ります。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetYData(int count, ref string name, ref double position)
        {
            // Same contract as GetXData on the Y grid, written with a for loop instead of the
            // guarded do-while.
            if (count >= this.yDataGridView.Rows.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            name = string.Empty;
            position = 0;
            int i;
            double pitch = default(double);

            for (i = 0; i <= count; i++)
            {
                if (this.yDataGridView.Rows[i].Cells[0].Value != null)
                    name = this.yDataGridView.Rows[i].Cells[0].Value.ToString();
                else
                    name = string.Empty;
                pitch = 0.0;
                if (!string.IsNullOrEmpty(name))
                {
                    if (this.yDataGridView.Rows[i].Cells[1].Value != null)
                    {
                        pitch = StringConvert.ToDouble(this.yDataGridView.Rows[i].Cells[1].Value.ToString());
                    }
                    position += pitch;
                }
            }
            if (string.IsNullOrEmpty(name))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Example: Y1 6000, Y2 blank; count 1 sums 6000 plus 0, subtracts 0 and yields Y2 at
            // 6000.
            position -= pitch;
            return true;
        }

        public void ReflectParameters()
        {
            // With reflectDocSetting true, AcquireParameters re-reads only values present in the
            // document settings plus the text format; controls backed by Application.Parameters or
            // lacking a document entry keep their current state.
            this.AcquireParameters(true);
        }

        /// <summary>
        /// Character sets for GetTextType types 1, 3 and 4; a character's index in its set is its
        /// counting value, and GetTextDim returns the same strings for stepping.
        /// </summary>
        public const string halfNumbers = "0123456789";
        public const string halfAlphaS = "abcdefghijklmnopqrstuvwxyz";
        public const string halfAlphaL = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        // (位置の名付けの文字は名称の末尾にのみ存在する)
        public static string GetNewName(string upper, string moreUpper)
        {
            // Builds the name for the row after upper, where moreUpper is the row above upper: the
            // same base plus a usable step from GetCountupValue continues the pair's direction,
            // anything else counts up by one. Any trailing mark on upper is dropped. An empty
            // upper gives "", which CellEndEdit replaces with X or Y.
            if (string.IsNullOrEmpty(upper))
            {
                return "";
            }
            string baseText = null;
            // ('01'、'A'、'Aa'、'Aa01'等のランク間の数値を扱う)
            string numberText = null;
            string markText = null;
            // Example: "X2" splits into base "X", counting part "2" and an empty mark.
            ArchiBaseLineSettingCreateDialog.DivideCategoryText(upper, ref baseText, ref numberText, ref markText);
            int number = 0;
            if (!string.IsNullOrEmpty(moreUpper))
            {
                string moreBaseText = null;
                string moreNumberText = null;
                string moreMarkText = null;
                ArchiBaseLineSettingCreateDialog.DivideCategoryText(moreUpper, ref moreBaseText, ref moreNumberText, ref moreMarkText);
                // Example: upper X2 under X1 steps +1 to X3; upper X2 under X3 steps -1 to X1.
                if (baseText == moreBaseText && ArchiBaseLineSettingCreateDialog.GetCountupValue(numberText, markText, moreNumberText, moreMarkText, ref number))
                {
                    return baseText + ArchiBaseLineSettingCreateDialog.GetCountupText(numberText, number);
                }
                else
                {
                    // Reached when the bases differ or GetCountupValue gives false, for example X2
                    // under Xa, where digits and letters cannot be compared, so the result is X3.
                    return baseText + ArchiBaseLineSettingCreateDialog.GetCountupText(numberText, 1);
                }
            }
            else
            {
                return baseText + ArchiBaseLineSettingCreateDialog.GetCountupText(numberText, 1);
            }
        }

        /// <summary>
        /// 文字列を１つ変更する
        /// </summary>
        public static string GetNewName(string upper, [MarshalAs(UnmanagedType.U1)] bool up)
        {
            // Steps the counting part of upper one forward or back and drops any trailing mark,
            // keeping the base. Example: up false turns "A3'" into "A2", and "A0" stays "A0"
            // because numbers stop at 0.
            if (string.IsNullOrEmpty(upper))
            {
                return "";
            }
            string baseText = null;
            string numberText = null;
            string markText = null;
            ArchiBaseLineSettingCreateDialog.DivideCategoryText(upper, ref baseText, ref numberText, ref markText);
            if (up)
            {
                return baseText + ArchiBaseLineSettingCreateDialog.GetCountupText(numberText, 1);
            }
            else
            {
                return baseText + ArchiBaseLineSettingCreateDialog.GetCountupText(numberText, -1);
            }
        }

        /// <summary>
        /// １つ前の文字列からの加算値を取得する
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool GetCountupValue(string numberText, string markText, string moreNumberText, string moreMarkText, ref int value)
        {
            // Gives true with value set to 1, 0 or -1 only when both counting parts are non-empty
            // and start with the same character type from 1 to 6; otherwise it gives false without
            // assigning value.
            if (numberText.Length != 0 && moreNumberText.Length != 0)
            {
                int textType = ArchiBaseLineSettingCreateDialog.GetTextType(numberText[0]);
                if (textType != ArchiBaseLineSettingCreateDialog.GetTextType(moreNumberText[0]))
                {
                    return false;
                }
                int number, moreNumber;
                if (textType < 3)
                {
                    // Digit types 1 and 2 compare as whole numbers after full-width digits are
                    // converted, so 10 against 9 gives a positive difference.
                    string half = numberText;
                    string moreHalf = moreNumberText;
                    if (textType == 2)
                    {
                        half = ArchiBaseLineSettingCreateDialog.ToHalfNumber(numberText);
                        moreHalf = ArchiBaseLineSettingCreateDialog.ToHalfNumber(moreNumberText);
                    }
                    int temp = StringConvert.ToInt32(half);
                    value = temp - StringConvert.ToInt32(moreHalf);
                }
                else if (textType == 3)
                {
                    // Letter types compare only the last character's position in the alphabet, so
                    // "ab" against "aa" differs by 1 while "b" against "ab" differs by 0.
                    int lastChar = numberText.Length - 1;
                    number = ArchiBaseLineSettingCreateDialog.halfAlphaS.IndexOf(numberText[lastChar]);
                    int moreLastChar = moreNumberText.Length - 1;
                    moreNumber = ArchiBaseLineSettingCreateDialog.halfAlphaS.IndexOf(moreNumberText[moreLastChar]);
                    // A last character outside the alphabet leaves value as the caller passed it,
                    // and that value then goes through the sign and mark rules below.
                    if (number != -1 && moreNumber != -1)
                    {
                        value = number - moreNumber;
                    }
                }
                else if (textType == 4)
                {
                    int lastChar = numberText.Length - 1;
                    number = ArchiBaseLineSettingCreateDialog.halfAlphaL.IndexOf(numberText[lastChar]);
                    int moreLastChar = moreNumberText.Length - 1;
                    moreNumber = ArchiBaseLineSettingCreateDialog.halfAlphaL.IndexOf(moreNumberText[moreLastChar]);
                    if (number != -1 && moreNumber != -1)
                    {
                        value = number - moreNumber;
                    }
                }
                else if (textType == 5)
                {
                    int lastChar = numberText.Length - 1;
                    number = "ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ".IndexOf(numberText[lastChar]);
                    int moreLastChar = moreNumberText.Length - 1;
                    moreNumber = "ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ".IndexOf(moreNumberText[moreLastChar]);
                    if (number != -1 && moreNumber != -1)
                    {
                        value = number - moreNumber;
                    }
                }
                else if (textType == 6)
                {
                    int lastChar = numberText.Length - 1;
                    number = "ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ".IndexOf(numberText[lastChar]);
                    int moreLastChar = moreNumberText.Length - 1;
                    moreNumber = "ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ".IndexOf(moreNumberText[moreLastChar]);
                    if (number != -1 && moreNumber != -1)
                    {
                        value = number - moreNumber;
                    }
                }
                else
                {
                    return false;
                }
                // Only the sign of the difference is kept: 7 becomes 1, -3 becomes -1, 0 stays 0.
                int work = value;
                if (work > 0)
                {
                    value = 1;
                }
                else if (work < 0)
                {
                    value = -1;
                }
                // A mark on the upper name forbids stepping back: -1 becomes 0 and 0 becomes 1.
                // Example: upper X2' under X2 differ by 0, which becomes 1, so the next name is
                // X3.
                if (!string.IsNullOrEmpty(markText))
                {
                    value = value < 0 ? 0 : 1;
                }
                else if (!string.IsNullOrEmpty(moreMarkText))
                {
                    // When only the name above carries a mark, a zero difference becomes -1 and a
                    // positive one stays 1. Example: upper X3 under X2' gives 1, so the next name
                    // is X4.
                    value = value > 0 ? 1 : -1;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// '名称の基盤'、+、'番号'、+、'名称の終わり'で構成されている番号の簡易的な記号を分離する
        /// </summary>
        public static void DivideCategoryText(string text, ref string baseText, ref string numberText, ref string markText)
        {
            // Scans from the end grouping characters by GetTextType: the last run of one type is
            // the counting part and everything before it is the base. A run of type 100 characters
            // at the very end is first peeled off as the mark, then the scan continues. Example:
            // "Aa01'" gives base "Aa", counting part "01", mark "'"; "B" gives an empty base and
            // counting part "B".
            int temptype;
            int type = -1;
            int markCharIndex = -1;
            int baseLastChar;
            for (baseLastChar = text.Length - 1; baseLastChar >= 0; baseLastChar--)
            {
                temptype = ArchiBaseLineSettingCreateDialog.GetTextType(text[baseLastChar]);
                if (type == -1)
                {
                    type = temptype;
                }
                else if (type != temptype)
                {
                    // Only a trailing mark is split off; a mark character earlier in the text ends
                    // the scan like any other change of type, so "A'1" gives base "A'" and
                    // counting part "1".
                    if (type == 100)
                    {
                        // markCharIndex lands on the last character before the mark, so the mark
                        // is the substring after it and the rest is scanned as the name.
                        markCharIndex = baseLastChar;
                        type = temptype;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            string lastText = text;
            if (markCharIndex != -1)
            {
                markText = text.Substring(markCharIndex + 1);
                lastText = text.Substring(0, (markCharIndex + 1));
            }
            else
            {
                markText = "";
            }
            // A negative baseLastChar means the text without its mark is a single run, so all of
            // it becomes the counting part and the base is empty.
            if (baseLastChar < 0)
            {
                baseText = "";
                numberText = lastText;
            }
            else
            {
                int splicePosition = baseLastChar + 1;
                baseText = lastText.Substring(0, splicePosition);
                numberText = lastText.Substring(splicePosition);
            }
        }

        /// <summary>
        /// 文字の型を取得する
        /// </summary>
        public static int GetTextType([MarshalAs(UnmanagedType.U2)] char oneText)
        {
            // Types: 1 ASCII digit, 2 full-width digit, 3 ASCII lower-case, 4 ASCII upper-case, 5
            // full-width lower-case, 6 full-width upper-case, 100 the four quote characters used
            // as a trailing mark, 10 anything else. Values below 3 are the numeric types, which
            // callers test with a less-than-3 check.
            if (ArchiBaseLineSettingCreateDialog.halfNumbers.IndexOf(oneText) != -1)
            {
                return 1;
            }
            if ("０１２３４５６７８９".IndexOf(oneText) != -1)
            {
                return 2;
            }
            if (ArchiBaseLineSettingCreateDialog.halfAlphaS.IndexOf(oneText) != -1)
            {
                return 3;
            }
            if (ArchiBaseLineSettingCreateDialog.halfAlphaL.IndexOf(oneText) != -1)
            {
                return 4;
            }
            if ("ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ".IndexOf(oneText) != -1)
            {
                return 5;
            }
            if ("ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ".IndexOf(oneText) != -1)
            {
                return 6;
            }
            if ("\'\"’”".IndexOf(oneText) != -1)
            {
                return 100;
            }
            return 10;
        }

        /// <summary>
        /// ｎ番目の文字列を取得する
        /// </summary>
        public static string GetCountupText(string countupText, int value)
        {
            // Returns the counting part moved by value steps in its own character type; an empty
            // part gives "".
            if (string.IsNullOrEmpty(countupText))
            {
                return "";
            }
            string result;
            int countupTypeValue = ArchiBaseLineSettingCreateDialog.GetTextType(countupText[0]);
            // Numeric parts are added as integers and floored at 0, so "9" plus 1 gives "10" and
            // "0" minus 1 stays "0".
            if (countupTypeValue < 3)
            {
                string half;
                int number;
                int digit = countupText.Length;
                if (countupTypeValue == 2)
                {
                    half = ArchiBaseLineSettingCreateDialog.ToHalfNumber(countupText);
                }
                else
                {
                    half = countupText;
                }
                // A leading zero marks a fixed-width part: "01" plus 1 gives "02" and "09" plus 1
                // gives "10", while "1" plus 1 gives "2" without padding; a result longer than the
                // original is kept whole.
                bool zeroType = false;
                if (half.Length > 0)
                {
                    zeroType = half[0] == '0';
                }
                number = StringConvert.ToInt32(half) + value;
                number = number >= 0 ? number : 0;
                result = number.ToString();
                // (先頭が0の場合は元の桁数になるまで0で埋める)
                if (zeroType && result.Length < digit && result.Length < digit)
                {
                    while (result.Length < digit)
                    {
                        result = "0" + result;
                    }
                }
                // Full-width input is converted back, so the result keeps the width of the digits
                // it was given, e.g. "０９" plus 1 gives "１０".
                if (countupTypeValue == 2)
                {
                    result = ArchiBaseLineSettingCreateDialog.ToFullNumber(result);
                }
                return result;
            }
            // Non-numeric parts change only their last character through GetNextChar, using the
            // type of the first character: "AB" plus 1 gives "AC", a step past "Z" leaves it
            // unchanged, and type 10 text never changes.
            char lastChar = countupText[countupText.Length - 1];
            countupText = countupText.Remove(countupText.Length - 1);
            return countupText + ArchiBaseLineSettingCreateDialog.GetNextChar(lastChar, countupTypeValue, value);
        }

        /// <summary>
        /// 一文字だけ取得する
        /// </summary>
        [return: MarshalAs(UnmanagedType.U2)]
        public static char GetNextChar([MarshalAs(UnmanagedType.U2)] char text, int texttype, int value)
        {
            // Moves a character value places along the alphabet of its type; a type without an
            // alphabet, a character not in it, or a move past either end returns the character
            // unchanged. Example: 'c' with type 3 and -1 gives 'b'; 'a' with -1 gives 'a'.
            string dim = ArchiBaseLineSettingCreateDialog.GetTextDim(texttype);
            if (string.IsNullOrEmpty(dim))
            {
                return text;
            }
            int index;
            int pos;
            pos = dim.IndexOf(text);
            if (pos == -1)
            {
                return text;
            }
            index = pos + value;
            if (index < dim.Length && index >= 0)
            {
                return dim[index];
            }
            // dim[pos] is the input character itself, so stepping saturates at the ends of the
            // alphabet instead of wrapping round.
            return dim[pos];
        }

        public static string GetTextDim(int texttype)
        {
            // Maps types 1 to 6 from GetTextType to their ordered character sets; types 10 and 100
            // have none and give null, which GetNextChar treats as unchangeable.
            switch (texttype)
            {
                case 1:
                    return ArchiBaseLineSettingCreateDialog.halfNumbers;
                case 2:
                    return "０１２３４５６７８９";
                case 3:
                    return ArchiBaseLineSettingCreateDialog.halfAlphaS;
                case 4:
                    return ArchiBaseLineSettingCreateDialog.halfAlphaL;
                case 5:
                    return "ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ";
                case 6:
                    return "ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ";
                default:
                    return null;
            }
        }

        public static string ToHalfNumber(string fullNumber)
        {
            int i;
            string half = "";
            // Converts each full-width digit to its ASCII digit and copies every other character
            // as is, so "１２a" gives "12a"; used before integer parsing.
            for (i = 0; i < fullNumber.Length; i++)
            {
                int pos = "０１２３４５６７８９".IndexOf(fullNumber[i]);
                if (pos >= 0)
                {
                    half += ArchiBaseLineSettingCreateDialog.halfNumbers[pos];
                }
                else
                {
                    half += fullNumber[i];
                }
            }
            return half;
        }

        public static string ToFullNumber(string halfNumber)
        {
            int i;
            string full = "";
            // Inverse of ToHalfNumber: ASCII digits become full-width and other characters are
            // copied unchanged.
            for (i = 0; i < halfNumber.Length; i++)
            {
                int pos = ArchiBaseLineSettingCreateDialog.halfNumbers.IndexOf(halfNumber[i]);
                if (pos >= 0)
                {
                    full += ("０１２３４５６７８９")[pos];
                }
                else
                {
                    full += halfNumber[i];
                }
            }
            return full;
        }

        /// <summary>
        /// 行を削除する
        /// </summary>
        protected void Remove(DataGridView dataGridView)
        {
            // Acts on the row of the first selected cell; with nothing selected it returns without
            // changes.
            if (dataGridView.SelectedCells.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }
            int selectedIndex = dataGridView.SelectedCells[0].RowIndex;
            if (selectedIndex >= 0 && selectedIndex < dataGridView.Rows.Count)
            {
                // The last remaining row is blanked rather than deleted, so each grid keeps at
                // least one row for editing and for CellEndEdit to extend.
                if (dataGridView.Rows.Count == 1)
                {
                    dataGridView.Rows[0].Cells[0].Value = null;
                    dataGridView.Rows[0].Cells[1].Value = null;
                }
                else
                {
                    dataGridView.Rows.RemoveAt(selectedIndex);
                    // When the deleted row was the bottom one, the new bottom row loses its
                    // spacing, because a spacing is the gap to a following row. Example: X1 3000,
                    // X2 4500, X3 blank; deleting X3 clears X2's 4500.
                    if (selectedIndex >= dataGridView.Rows.Count)
                    {
                        int countIndex = dataGridView.Rows.Count - 1;
                        dataGridView.Rows[countIndex].Cells[1].Value = null;
                    }
                }
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// セル編集終了時に実行する
        /// </summary>
        protected void CellEndEdit(DataGridView dataGridView, int columnIndex, int rowIndex)
        {
            // Runs for edits of the bottom row, posted from DataGridView_CellEndEdit or called
            // from CalculateDialog_Selected. The call may arrive after rows have changed, so a row
            // index past the end only clears doingCellEndEdit.
            if (dataGridView.RowCount <= rowIndex)
            {
                this.doingCellEndEdit = false;
                return;
            }
            if (columnIndex == 0)
            {
                // After a name edit the selection moves to the bottom row's spacing cell, but only
                // while the grid has focus.
                if (dataGridView.Focused)
                {
                    int count = dataGridView.Rows.Count - 1;
                    dataGridView.Rows[count].Cells[1].Selected = true;
                }
            }
            else if (columnIndex == 1)
            {
                // A finished spacing on the bottom row appends the next line, named from this
                // row's name and the one above. Example: rows X1 and X2, with X2's spacing just
                // entered, append X3.
                string text_upper = null;
                if (dataGridView[0, rowIndex].Value != null)
                {
                    text_upper = dataGridView[0, rowIndex].Value.ToString();
                }
                string text_moreUpper = null;
                if (rowIndex - 1 >= 0 && dataGridView[0, rowIndex - 1].Value != null)
                {
                    text_moreUpper = dataGridView[0, (rowIndex - 1)].Value.ToString();
                }
                string newName = ArchiBaseLineSettingCreateDialog.GetNewName(text_upper, text_moreUpper);
                // Without a name on the edited row, the grid's own Name chooses the fallback "Y"
                // for the Y grid and "X" for any other.
                if (string.IsNullOrEmpty(newName))
                {
                    if (dataGridView.Name == "yDataGridView")
                    {
                        newName = ("Y");
                    }
                    else
                    {
                        newName = ("X");
                    }
                }
                // When the first row was left unnamed, it takes the same fallback name, so it and
                // the appended row then carry identical names.
                if (rowIndex == 0 && dataGridView.Rows[0].Cells[0].Value == null)
                {
                    dataGridView.Rows[0].Cells[0].Value = newName;
                }
                // The appended row gets no spacing, keeping the rule that the bottom row has none.
                dataGridView.Rows.Add(new object[] {
                    newName,
                    null,
                    "0"});
                // Selecting the new row's spacing cell lets the user type the next spacing
                // straight away.
                if (dataGridView.Focused)
                {
                    int count = dataGridView.Rows.Count - 1;
                    dataGridView.Rows[count].Cells[1].Selected = true;
                }
            }
            // Cleared on every path, ending the window in which DataGridView_KeyDown ignores
            // Enter.
            this.doingCellEndEdit = false;
            return;
        }

        /// <summary>
        /// セル編集終了時に実行する
        /// </summary>
        protected void CellEndEditCellEvent(DataGridView dataGridView, DataGridViewCellEventArgs e)
        {
            // Adapter with the InvokeCellEndEdit signature so DataGridView_CellEndEdit can post it
            // through BeginInvoke.
            CellEndEdit(dataGridView, e.ColumnIndex, e.RowIndex);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設定が空かどうかを調べます
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsEmptySetting()
        {
            // True only when no row in either grid has a non-empty name; spacings are not looked
            // at. Names are read with as string, so a non-string cell value counts as empty.
            bool horzEmpty = true;
            foreach (DataGridViewRow row in this.xDataGridView.Rows)
            {
                string value = row.Cells[0].Value as string;
                if (!string.IsNullOrEmpty(value))
                {
                    horzEmpty = false;
                    break;
                }
            }
            bool vertEmpty = true;
            foreach (DataGridViewRow row in this.yDataGridView.Rows)
            {
                string value = row.Cells[0].Value as string;
                if (!string.IsNullOrEmpty(value))
                {
                    vertEmpty = false;
                    break;
                }
            }

            GC.KeepAlive(this);
            return (horzEmpty && vertEmpty);
        }

        /// <summary>
        /// パラメータを取得します
        /// </summary>
        protected void AcquireParameters([MarshalAs(UnmanagedType.U1)] bool reflectDocSetting)
        {
            // Diameter, offset and text format come from the document settings in databaseSettings
            // under the first prefix; the other values come from Application.Parameters under the
            // second. UpdateParameters writes the same keys, so a key changed here must be changed
            // there too.
            string str = "CmdPanel.Architecture.ArchiBaseLineCreate.";
            string str2 = "CmdPanel.Architecture.ArchiBaseLineSettingCreateDialog.";
            // A document value wins; without one, the application-wide setting is used with
            // default 10, unless reflectDocSetting restricts the call to document values.
            if (this.databaseSettings.ContainsKey(str + "BalloonDiameter"))
            {
                SettingsProvider provider = this.databaseSettings;
                this.BalloonDiameter = provider.GetDouble(str + "BalloonDiameter", 10);
            }
            else if (!reflectDocSetting)
            {
                string str3 = "BalloonDiameter";
                this.BalloonDiameter = global::ValleLia.Application.Settings.GetDouble(str + str3, 10);
            }
            // Same lookup order for the balloon offset, with default 0.
            if (this.databaseSettings.ContainsKey(str + "BalloonOffset"))
            {
                SettingsProvider provider2 = this.databaseSettings;
                this.BalloonOffset = provider2.GetDouble(str + "BalloonOffset", 0);
            }
            else if (!reflectDocSetting)
            {
                string str4 = "BalloonOffset";
                this.BalloonOffset = global::ValleLia.Application.Settings.GetDouble(str + str4, 0);
            }
            string text = "ArchiBaseLineBalloon";
            ValleLia.Tools.TextFormatSetting textFormat = new ValleLia.Tools.TextFormatSetting();
            // The text format is always refreshed: the document's format if Load succeeds,
            // otherwise the default format selected by the index stored under the StringKey
            // setting, defaulting to "0".
            if (!textFormat.Load("Cmd.TextCreatePanelFormat." + text + ".", this.databaseSettings))
            {
                //(ドキュメントに書式が無い場合は既定の書式を取得する)
                textFormat.Load("Default.TextFormatSettings." + global::ValleLia.Application.Settings.GetString("Default.TextFormatSettings.StringKey." + text, "0") + ".", global::ValleLia.Application.Settings);
            }
            this.BalloonTextFormat = textFormat;
            // These values live only in Application.Parameters, so a call with reflectDocSetting
            // true leaves them untouched.
            if (!reflectDocSetting)
            {
                this.BalloonXTypeName = global::ValleLia.Application.Parameters.GetString(str2 + "ArchiBalloonXTypeName", "Plane");
                this.BalloonYTypeName = global::ValleLia.Application.Parameters.GetString(str2 + "ArchiBalloonYTypeName", "Plane");
                this.ShowTopBalloon = global::ValleLia.Application.Parameters.GetBoolean(str2 + "ShowTopBalloon", true);
                this.ShowBottomBalloon = global::ValleLia.Application.Parameters.GetBoolean(str2 + "ShowBottomBalloon", false);
                this.ShowLeftBalloon = global::ValleLia.Application.Parameters.GetBoolean(str2 + "ShowLeftBalloon", true);
                this.ShowRightBalloon = global::ValleLia.Application.Parameters.GetBoolean(str2 + "ShowRightBalloon", false);
                this.ShowFloating = global::ValleLia.Application.Parameters.GetBoolean(str2 + "ShowFloating", false);
                this.Offset = global::ValleLia.Application.Parameters.GetDouble(str2 + "Offset", 10);
            }
            GC.KeepAlive(this);
        }

        protected void UpdateParameters()
        {
            // Writes back exactly what AcquireParameters reads, to the same stores: diameter,
            // offset and text format into the document settings, everything else into
            // Application.Parameters. OnFormClosing calls it only for an OK result.
            string str = "CmdPanel.Architecture.ArchiBaseLineCreate.";
            string str2 = "CmdPanel.Architecture.ArchiBaseLineSettingCreateDialog.";
            this.databaseSettings.set_Double(str + "BalloonDiameter", this.BalloonDiameter);
            this.databaseSettings.set_Double(str + "BalloonOffset", this.BalloonOffset);
            this.BalloonTextFormat.Save("Cmd.TextCreatePanelFormat." + "ArchiBaseLineBalloon" + ".", this.databaseSettings);
            global::ValleLia.Application.Parameters.set_String(str2 + "ArchiBalloonXTypeName", this.BalloonXTypeName);
            global::ValleLia.Application.Parameters.set_String(str2 + "ArchiBalloonYTypeName", this.BalloonYTypeName);
            global::ValleLia.Application.Parameters.set_Boolean(str2 + "ShowTopBalloon", this.ShowTopBalloon);
            global::ValleLia.Application.Parameters.set_Boolean(str2 + "ShowBottomBalloon", this.ShowBottomBalloon);
            global::ValleLia.Application.Parameters.set_Boolean(str2 + "ShowLeftBalloon", this.ShowLeftBalloon);
            global::ValleLia.Application.Parameters.set_Boolean(str2 + "ShowRightBalloon", this.ShowRightBalloon);
            global::ValleLia.Application.Parameters.set_Boolean(str2 + "ShowFloating", this.ShowFloating);
            global::ValleLia.Application.Parameters.set_Double(str2 + "Offset", this.Offset);
            GC.KeepAlive(this);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.balloonDiameterComboBox.Focus();
            this.balloonOffsetComboBox.Focus();
            this.balloonTextFormatSettingButton.RatioComboBox.Focus();
            this.balloonTextFormatSettingButton.SizeComboBox.Focus();
            this.offsetComboBox.Focus();
            // Focus ends on the OK button unless the X grid still holds only its single blank row,
            // in which case the X grid takes focus so entry can start there.
            this.okButton.Focus();
            if (this.xDataGridView.Rows.Count == 1 && this.xDataGridView.Rows[0].Cells.Count > 0 && this.xDataGridView.Rows[0].Cells[0].Value == null)
            {
                (this.xDataGridView).Focus();
            }
            GC.KeepAlive(this);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Validation and saving run only for OK; Cancel and the Retry set by the dropper
            // button close without either.
            base.OnFormClosing(e);
            if (this.DialogResult == DialogResult.OK)
            {
                // An OK with no named line in either grid is refused with an error, and the dialog
                // stays open.
                if (this.IsEmptySetting())//(、何の設定も無い場合)
                {
                    global::ValleLia.Application.MessageBox.ShowError("A grid line is set in nothing.", this.Text);
                    e.Cancel = true;
                    GC.KeepAlive(this);
                }
                else
                {
                    int i;
                    DataGridView dataGridView_Box;
                    bool hasZero = false;
                    bool negative = false;
                    // Checks X first, then Y; a negative spacing ends both loops at once.
                    for (int type = 0; type < 2 && !negative; type++)
                    {
                        if (type == 0)
                        {
                            dataGridView_Box = this.xDataGridView;
                        }
                        else
                        {
                            dataGridView_Box = this.yDataGridView;
                        }
                        for (i = 0; i < dataGridView_Box.Rows.Count; i++)
                        {
                            if(dataGridView_Box.Rows[i].IsNewRow) { continue; }
                            // Rows with neither a name nor a spacing are skipped entirely.
                            if ((dataGridView_Box.Rows[i].Cells[1].Value != null && !string.IsNullOrEmpty(dataGridView_Box.Rows[i].Cells[1].Value.ToString().Trim()))
                             || (dataGridView_Box.Rows[i].Cells[0].Value != null && !string.IsNullOrEmpty(dataGridView_Box.Rows[i].Cells[0].Value.ToString().Trim())))
                            {
                                // The bottom row is exempt because its spacing would be a gap to
                                // no line.
                                if (i != (dataGridView_Box.Rows.Count - 1))
                                {
                                    string str = null;
                                    if (dataGridView_Box.Rows[i].Cells[1].Value != null)
                                    {
                                        str = dataGridView_Box.Rows[i].Cells[1].Value.ToString().Trim();
                                    }
                                    double value = StringConvert.ToDouble(str);
                                    // Example: X spacings 3000, 0, 4500 set hasZero; a -100
                                    // anywhere sets negative and stops the scan.
                                    if (value < 0.0)//(、0未満の場合)
                                    {
                                        negative = true;
                                        break;
                                    }
                                    else if (value == 0.0)
                                    {
                                        hasZero = true;
                                    }
                                }
                            }
                        }
                    }
                    // A negative spacing blocks closing outright, and the settings are not saved.
                    if (negative)
                    {
                        global::ValleLia.Application.MessageBox.ShowError("Cannot specify the value less than 0 at an interval.", this.Text);
                        e.Cancel = true;
                        return;
                    }
                    // Zero spacings only warn: Yes lets the dialog close, any other answer keeps
                    // it open.
                    if(hasZero)//(間隔に0がある場合)
                    {
                        string text = "0 values are set to distance.  Do draw a figure?";
                        if (DialogResult.Yes != global::ValleLia.Application.MessageBox.ShowWarningYesNo(text, this.Text))
                        {
                            e.Cancel = true;
                        }
                    }
                    // Runs after the zero warning whatever its answer, so settings are saved even
                    // when the warning kept the dialog open.
                    this.UpdateParameters();
                }
            }
        }

        /// <summary>
        /// ダイアログのユーザオプション等を読み書きするクラス
        /// </summary>
        private SettingsProvider databaseSettings = null;
        /// <summary>
        /// Spacing cell whose right-click opened the CalculateDialog; set by both CellMouseClick
        /// handlers and read back in CalculateDialog_Selected.
        /// </summary>
        private DataGridViewCell calculateCell = null;

        /// <summary>
        /// Signature used to post CellEndEditCellEvent through BeginInvoke.
        /// </summary>
        private delegate void InvokeCellEndEdit(DataGridView dataGridView, DataGridViewCellEventArgs e);

        public ArchiBaseLineSettingCreateDialog(SettingsProvider databaseSettings)
        {
            // The local disposed turns true only after every construction step has succeeded; if
            // any step throws, the finally block disposes the form before the exception leaves the
            // constructor.
            bool disposed = false;
            try
            {
                this.InitializeComponent();
                global::ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                // Must be stored before AcquireParameters(false) runs, since that method reads it.
                this.databaseSettings = databaseSettings;
                this.balloonDiameterComboBox.Items.Add("8");
                this.balloonDiameterComboBox.Items.Add("10");
                this.balloonDiameterComboBox.Items.Add("12");
                this.balloonOffsetComboBox.Items.Add("0");
                this.balloonOffsetComboBox.Items.Add("5");
                this.balloonOffsetComboBox.Items.Add("10");
                this.balloonOffsetComboBox.Items.Add("15");
                this.balloonOffsetComboBox.Items.Add("20");
                this.offsetComboBox.Items.Add("0");
                this.offsetComboBox.Items.Add("5");
                this.offsetComboBox.Items.Add("10");
                this.offsetComboBox.Items.Add("15");
                this.offsetComboBox.Items.Add("20");
                // Each grid starts with exactly one blank row, the state that Remove falls back to
                // and CellEndEdit extends.
                this.xDataGridView.Rows.Clear();
                this.yDataGridView.Rows.Clear();
                this.xDataGridView.Rows.Add(null, null, null);
                this.yDataGridView.Rows.Add(null, null, null);
                global::ValleLia.Application.ToolTip.Set(this.xReverseButton, "", "Replace in top and bottom on list", 0);
                global::ValleLia.Application.ToolTip.Set(this.xDownButton, "", "Move down", 0);
                global::ValleLia.Application.ToolTip.Set(this.xUpButton, "", "Move to top", 0);
                global::ValleLia.Application.ToolTip.Set(this.yReverseButton, "", "Replace in top and bottom on list", 0);
                global::ValleLia.Application.ToolTip.Set(this.yDownButton, "", "Move down", 0);
                global::ValleLia.Application.ToolTip.Set(this.yUpButton, "", "Move to top", 0);
                string str = "Acquire format, diameter, distance from other elements.";
                string caption = "Dropper";
                global::ValleLia.Application.ToolTip.Set(this.balloonTextFormatSettingButton.FontSpuitButton, caption, str, 2);
                string str3 = "Set text interval and direction of symbol";
                string str4 = "Detailed setting";
                global::ValleLia.Application.ToolTip.Set(this.balloonTextFormatSettingButton.FontDetailButton, str4, str3, 2);
                string captionKey = "TextCreatePanelFormat.dropDownButton";
                global::ValleLia.Application.ToolTip.Set(this.balloonTextFormatSettingButton.FontDropDownButton, captionKey, 2);
                global::ValleLia.Application.ToolTip.Set(this.settingButton, "Setting", "Open setting of rubber indication.", 2);
                // Loads every value, including the application-wide fallbacks, because
                // reflectDocSetting is false.
                this.AcquireParameters(false);
                disposed = true;
            }
            finally
            {
                if (!disposed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void CalculateDialog_Selected(object sender, SelectedValueEventArgs e)
        {
            // Writes the value picked in the calculator into the remembered cell; an empty value,
            // or a cell no longer in a grid (DataGridView null), is ignored.
            if (!string.IsNullOrEmpty(e.Value) && this.calculateCell.DataGridView != null)
            {
                this.calculateCell.Value = e.Value;
                DataGridViewCell focusCell = this.calculateCell;
                int lastRow = this.calculateCell.DataGridView.Rows.Count - 1;
                // A value set from code does not pass through the grid's own end-of-edit handler,
                // so for the bottom row the row-appending CellEndEdit is called here directly,
                // after focusing the grid so the new spacing cell gets selected.
                if (this.calculateCell.RowIndex == lastRow)
                {
                    this.calculateCell.DataGridView.Focus();
                    this.doingCellEndEdit = true;
                    this.CellEndEdit(this.calculateCell.DataGridView, this.calculateCell.ColumnIndex, focusCell.RowIndex);
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        private void AddButton_ButtonClick(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            DataGridView dataGridView;
            // Controls whose Name starts with "x" belong to the X grid and all others to the Y
            // grid; the shared handlers below rely on this naming.
            if (control.Name.StartsWith("x"))
            {
                dataGridView = this.xDataGridView;
            }
            else
            {
                dataGridView = this.yDataGridView;
            }
            if (dataGridView.SelectedCells.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }
            int selectedIndex = dataGridView.SelectedCells[0].RowIndex;
            // Inserts a blank row above the selected row and selects its name cell. Example: with
            // row 2 selected, the new row becomes row 2 and the old row 2 moves to 3; existing
            // spacings stay on their rows.
            if (selectedIndex >= 0 && selectedIndex < dataGridView.Rows.Count)
            {
                dataGridView.Rows.Insert(selectedIndex, new object[]
				{
					"",
					""
				});
                dataGridView.ClearSelection();
                dataGridView[0, selectedIndex].Selected = true;
                dataGridView.Focus();
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        private void DeleteButton_ButtonClick(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            DataGridView dataGridView;
            if (control.Name.StartsWith("x"))
            {
                dataGridView = this.xDataGridView;
            }
            else
            {
                dataGridView = this.yDataGridView;
            }
            // The delete buttons and the Delete key share Remove.
            this.Remove(dataGridView);
        }

        private void DataGridView_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            // Realigns the spacing column after a single row is dragged, so the bottom row again
            // has no spacing; moves of several rows are left as they are.
            if (e.RowIndexes.Length != 1)
            {
                GC.KeepAlive(this);
                return;
            }
            Control control = (Control)sender;
            DataGridView dataGridView;
            if (control.Name.StartsWith("x"))
            {
                dataGridView = this.xDataGridView;
            }
            else
            {
                dataGridView = this.yDataGridView;
            }
            // Drop past the end: walking up from the second-to-last row to the source index, each
            // row without a spacing takes the spacing of the row below, which is then cleared; the
            // walk stops at the first row that already has a spacing.
            if (e.TargetRowIndex == dataGridView.RowCount)
            {
                if (e.RowIndexes[0] < dataGridView.RowCount - 1)
                {
                    int baseIndex = e.RowIndexes[0];
                    int trgIndex = dataGridView.RowCount - 2;
                    if (trgIndex < baseIndex)
                    {
                        return;
                    }
                    int baseIndex2 = trgIndex + 1;
                    while (true)
                    {
                        if (dataGridView.Rows[trgIndex].Cells[1].Value != null && !string.IsNullOrEmpty(dataGridView.Rows[trgIndex].Cells[1].Value.ToString().Trim()))
                        {
                            return;
                        }
                        dataGridView.Rows[trgIndex].Cells[1].Value = dataGridView.Rows[baseIndex2].Cells[1].Value;
                        dataGridView.Rows[baseIndex2].Cells[1].Value = null;
                        trgIndex--;
                        baseIndex2--;
                        if (trgIndex < baseIndex)
                        {
                            break;
                        }
                    }
                }
            }
            else if (e.RowIndexes[0] == dataGridView.RowCount - 1)
            {
                // Bottom row dragged up to TargetRowIndex: from that row downward each row takes
                // the spacing of the row below and the row below is cleared, so the column shifts
                // up one place and the bottom row ends empty.
                if (e.TargetRowIndex < dataGridView.RowCount - 1)
                {
                    int trgIndex2 = e.TargetRowIndex;
                    while (trgIndex2 < dataGridView.RowCount - 1)
                    {
                        int baseIndex2 = trgIndex2 + 1;
                        dataGridView.Rows[trgIndex2].Cells[1].Value = dataGridView.Rows[baseIndex2].Cells[1].Value;
                        dataGridView.Rows[baseIndex2].Cells[1].Value = null;
                        trgIndex2 = baseIndex2;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            Control control = (Control)sender;
            DataGridView dataGridView;
            if (control.Name.StartsWith("x"))
            {
                dataGridView = this.xDataGridView;
            }
            else
            {
                dataGridView = this.yDataGridView;
            }
            // Only edits of the bottom row matter. doingCellEndEdit is raised now and the work is
            // posted with BeginInvoke, so rows are added after the grid has finished ending the
            // edit rather than from inside its event.
            int lastRow = dataGridView.Rows.Count - 1;
            if (e.RowIndex == lastRow)
            {
                this.doingCellEndEdit = true;
                object[] args = new object[]
				{
					dataGridView,
					e
				};
                this.BeginInvoke(new InvokeCellEndEdit(this.CellEndEditCellEvent), args);
            }
        }

        private void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            Control control = (Control)sender;
            DataGridView dataGridView;
            if (control.Name.StartsWith("x"))
            {
                dataGridView = this.xDataGridView;
            }
            else
            {
                dataGridView = this.yDataGridView;
            }
            // Delete removes the selected row, as the delete buttons do.
            if (e.KeyCode == Keys.Delete)
            {
                this.Remove(dataGridView);
            }
            else if (e.KeyCode == Keys.Return && !this.doingCellEndEdit && dataGridView.SelectedCells.Count == 0)
            {
                // Enter with nothing selected and no pending end-edit moves on: from the X grid to
                // the first cell of the Y grid, from the Y grid to the OK button.
                if (dataGridView.Name.StartsWith("x"))
                {
                    this.yDataGridView.Select();
                    if (this.yDataGridView.RowCount != 0)
                    {
                        this.yDataGridView.Rows[0].Cells[0].Selected = true;
                        this.yDataGridView.CurrentCell = this.yDataGridView.Rows[0].Cells[0];
                    }
                }
                else
                {
                    this.okButton.Select();
                }
            }
            GC.KeepAlive(this);
        }

        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only the display text changes; the cell keeps what was typed, which is what the
            // length and data methods parse. Spacings are shown rounded by Calc.Round to 0
            // decimals; a value that is not a string comes out of as string as null and is
            // displayed blank.
            if (e.ColumnIndex == 1)
            {
                string str = e.Value as string;
                if (string.IsNullOrEmpty(str))
                {
                    e.Value = str;
                }
                else
                {
                    double value = Calc.Round(StringConvert.ToDouble(str), 0);
                    e.Value = value.ToString();
                }
            }
            else if (e.ColumnIndex == 2)
            {
                string str2 = e.Value as string;
                if (string.IsNullOrEmpty(str2))
                {
                    e.Value = str2;
                }
                else
                {
                    double value = Calc.Round(StringConvert.ToDouble(str2), 2);
                    e.Value = value.ToString();
                }
            }
            GC.KeepAlive(this);
        }

        private void DataGridView_Enter(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            control.Name.StartsWith("x");
        }

        private void DataGridView_Leave(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            DataGridView dataGridView;
            if (control.Name.StartsWith("x"))
            {
                dataGridView = this.xDataGridView;
            }
            else
            {
                dataGridView = this.yDataGridView;
            }
            // Clearing the selection disables the add and delete buttons through
            // DataGridView_SelectionChanged and lets DataGridView_KeyDown treat the next Enter as
            // a move to the next control.
            dataGridView.ClearSelection();
            GC.KeepAlive(this);
        }

        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            DataGridView dataGridView;
            FlatButton addButton;
            FlatButton deleteButton;
            if (control.Name.StartsWith("x"))
            {
                dataGridView = this.xDataGridView;
                addButton = this.xAddButton;
                deleteButton = this.xDeleteButton;
            }
            else
            {
                dataGridView = this.yDataGridView;
                addButton = this.yAddButton;
                deleteButton = this.yDeleteButton;
            }
            // Add and delete are enabled together, whenever the grid has any selected cell.
            bool enabledAdd = dataGridView.SelectedCells.Count != 0;
            addButton.Enabled = enabledAdd;
            bool enabledDelete;
            if (dataGridView.SelectedCells.Count == 0)
            {
                enabledDelete = false;
            }
            else
            {
                enabledDelete = true;
            }
            deleteButton.Enabled = enabledDelete;
            GC.KeepAlive(this);
        }

        private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            Control control = (Control)sender;
            DataGridView dataGridView;
            FlatButton reverseButton;
            if (control.Name.StartsWith("x"))
            {
                dataGridView = this.xDataGridView;
                reverseButton = this.xReverseButton;
            }
            else
            {
                dataGridView = this.yDataGridView;
                reverseButton = this.yReverseButton;
            }
            // Reversal needs at least two rows; DataGridView_RowsRemoved applies the same rule
            // after deletions.
            reverseButton.Enabled = (dataGridView.RowCount > 1);
            GC.KeepAlive(this);
        }

        private void DataGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            Control control = (Control)sender;
            DataGridView dataGridView;
            FlatButton reverseButton;
            if (control.Name.StartsWith("x"))
            {
                dataGridView = this.xDataGridView;
                reverseButton = this.xReverseButton;
            }
            else
            {
                dataGridView = this.yDataGridView;
                reverseButton = this.yReverseButton;
            }
            reverseButton.Enabled = (dataGridView.RowCount > 1);
            GC.KeepAlive(this);
        }

        private void ArchiBaseLineSettingCreateDialog_Load(object sender, EventArgs e)
        {
            // Clears the Y grid's selection as if it had lost focus, so its add and delete buttons
            // begin disabled.
            this.DataGridView_Leave(this.yDataGridView, null);
        }

        private void ReverseButton_ButtonClick(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            DataGridView dataGridView;
            if (control.Name.StartsWith("x"))
            {
                dataGridView = this.xDataGridView;
            }
            else
            {
                dataGridView = this.yDataGridView;
            }
            // Selected cell positions are recorded as (column, row) before the order changes and
            // reapplied to the same positions afterwards, so the selection stays in place while
            // the rows move under it.
            List<Point> points = new List<Point>();
            List<DataGridViewRow> rows = new List<DataGridViewRow>();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (cell.Selected)
                    {
                        Point point = new Point(cell.ColumnIndex, cell.RowIndex);
                        points.Add(point);
                    }
                }
                // Inserting each row at the front builds the list in reverse order; the same row
                // objects are re-added, so names and spacings travel with their rows.
                rows.Insert(0, row);
            }
            dataGridView.Rows.Clear();
            dataGridView.Rows.AddRange(rows.ToArray());
            for (int i = 0; i < dataGridView.RowCount; i++)
            {
                for (int j = 0; j < dataGridView.Rows[i].Cells.Count; j++)
                {
                    bool selected = false;
                    foreach (Point point2 in points)
                    {
                        if (point2.Y == dataGridView.Rows[i].Cells[j].RowIndex && point2.X == dataGridView.Rows[i].Cells[j].ColumnIndex)
                        {
                            selected = true;
                            break;
                        }
                    }
                    dataGridView.Rows[i].Cells[j].Selected = selected;
                }
            }
            // Spacings then shift up one place, because each spacing is the gap to the following
            // row and that row has changed. Example: X1 3000, X2 4500, X3 blank becomes X3 4500,
            // X2 3000, X1 blank.
            for (int i = 1; i < dataGridView.RowCount; i++)
            {
                dataGridView.Rows[i - 1].Cells[1].Value = dataGridView.Rows[i].Cells[1].Value;
            }
            int index = dataGridView.RowCount - 1;
            dataGridView.Rows[index].Cells[1].Value = null;
            GC.KeepAlive(this);
        }

        private void SettingButton_ButtonClick(object sender, EventArgs e)
        {
            // Opens the application's option settings on the page named by these two strings;
            // nothing here reads a result back.
            global::ValleLia.Application.ShowOptionSettingsDialog("Building", "Grid line");
            GC.KeepAlive(this);
        }

        private void BalloonTextFormatSettingButton_TextFormatSpuitButtonClick(object sender, EventArgs e)
        {
            // Closes with Retry, which OnFormClosing neither validates nor saves.
            this.DialogResult = DialogResult.Retry;
            this.Close();
        }

        private void xDataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A right-click on a spacing cell (column 1, not the header row) opens a
            // CalculateDialog as a drop-down under the cell, prefilled with the cell's text; the
            // chosen value returns through CalculateDialog_Selected via calculateCell.
            if (e.ColumnIndex == 1 && e.RowIndex >= 0 && e.Button == MouseButtons.Right)
            {
                Rectangle rect = this.xDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                rect = this.xDataGridView.RectangleToScreen(rect);
                DataGridView dataGridView = this.xDataGridView;
                this.calculateCell = dataGridView[e.ColumnIndex, e.RowIndex];
                CalculateDialog dialog = new CalculateDialog();
                dialog.Value = calculateCell.Value as string;
                Size size = dialog.Size;
                Rectangle bounds = global::ValleLia.Forms.ControlPaint.GetDropDownBounds(rect, size);
                dialog.Bounds = bounds;
                dialog.Selected += new SelectedValueEventHandler(this.CalculateDialog_Selected);
                // Show with the grid as owner is modeless, so this handler returns before any
                // value is chosen.
                dialog.Show(this.xDataGridView);
            }
            GC.KeepAlive(this);
        }

        private void yDataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Same as xDataGridView_CellMouseClick for the Y grid; both handlers share
            // calculateCell.
            if (e.ColumnIndex == 1 && e.RowIndex >= 0 && e.Button == MouseButtons.Right)
            {
                Rectangle rect = this.yDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                rect = this.yDataGridView.RectangleToScreen(rect);
                DataGridView dataGridView = this.yDataGridView;
                this.calculateCell = dataGridView[e.ColumnIndex, e.RowIndex];
                CalculateDialog dialog = new CalculateDialog();
                dialog.Value = calculateCell.Value as string;
                Size size = dialog.Size;
                Rectangle bounds = global::ValleLia.Forms.ControlPaint.GetDropDownBounds(rect, size);
                dialog.Bounds = bounds;
                dialog.Selected += new SelectedValueEventHandler(this.CalculateDialog_Selected);
                dialog.Show(this.yDataGridView);
            }
            GC.KeepAlive(this);
        }

        private void BalloonDiameterComboBox_TextChanged(object sender, EventArgs e)
        {
            // Negative diameters are reset to 0 as soon as the text changes; if setting 0 raises
            // TextChanged again, that call finds nothing to change.
            if (this.BalloonDiameter < 0.0)
            {
                this.BalloonDiameter = 0.0;
            }
        }

        private void BalloonOffsetComboBox_TextChanged(object sender, EventArgs e)
        {
            // Same clamp for the balloon offset; offsetComboBox has no such handler, so Offset may
            // hold a negative value.
            if (this.BalloonOffset < 0.0)
            {
                this.BalloonOffset = 0.0;
            }
        }
    }
}
