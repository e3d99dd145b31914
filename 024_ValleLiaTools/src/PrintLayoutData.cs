/*
 * Holds one print layout: paper, orientation, print rectangle, and a scale mode with two
 * mode-dependent strings. Part of it is persisted through a SettingsProvider under keys shaped
 * "Cmd.PrintLayoutData.<layoutId>.<field>". Save writes an ".Init" marker that Load checks first,
 * so Load returns false and leaves the object untouched for a layout never saved. Clone and Copy
 * give independent copies, and the == and != operators compare all eight fields by value.
 */
using System;

using System.Drawing.Printing;
using System.Drawing;

namespace ValleLia.Tools
{
    /// <summary>
    /// プリントレイアウトの設定値
    /// </summary>
    public class PrintLayoutData
    {
        /// <summary>
        /// 印刷範囲の位置
        /// </summary>
        public int Position;

        /// <summary>
        /// 用紙名
        /// </summary>
        public string PaperName;
        /// <summary>
        /// 用紙サイズ
        /// </summary>
        public PaperKind PaperSize;
        /// <summary>
        /// 用紙の向き（True：横、False：縦）
        /// </summary>
        public bool  IsLandscape;
        /// <summary>
        /// 印刷範囲
        /// </summary>
        public RectangleF PrintSize;
        /// <summary>
        /// 印刷倍率の方式
        /// </summary>
        public string ScaleType;
        /// <summary>
        /// 印刷倍率の方式に依存する値１
        /// </summary>
        public string ScaleValue1;
        /// <summary>
        /// 印刷倍率の方式に依存する値２
        /// </summary>
        public string ScaleValue2;

        /// <summary>
        /// 複製を作成する
        /// </summary>
        /// <returns></returns>
        public PrintLayoutData Clone()
        {
            // Relies on Copy for the field values, so a clone carries exactly what Copy assigns.
            PrintLayoutData item = new PrintLayoutData();
            item.Copy(this);
            return item;
        }

        /// <summary>
        /// 値のコピー
        /// </summary>
        /// <param name="range"></param>
        public void Copy(PrintLayoutData range)
        {
            // range must be non-null. Every field is a value type or a string, so plain assignment
            // leaves nothing mutable shared with range; PrintSize is a RectangleF struct and is
            // copied whole.
            Position = range.Position;
            PaperName = range.PaperName;
            PaperSize = range.PaperSize;
            IsLandscape = range.IsLandscape;
            PrintSize = range.PrintSize;
            ScaleType = range.ScaleType;
            ScaleValue1 = range.ScaleValue1;
            ScaleValue2 = range.ScaleValue2;
        }

        /// <summary>
        /// 設定値の読み込み
        /// </summary>
        /// <param name="layoutId"></param>
        /// <param name="settingsProvider"></param>
        /// <returns></returns>
        public bool Load(uint layoutId, SettingsProvider settingsProvider)
        {
            string key;

            string extension = ".Init";
            key = "Cmd.PrintLayoutData." + layoutId + extension;
            // The ".Init" marker written by Save decides whether anything is read. Without it the
            // method returns false before changing any field.
            if (!settingsProvider.ContainsKey(key))
                return false;

            // Layout 0 keeps its position under "Cmd.PrintLayoutData.0.Position", while every
            // other id reads the single key "Cmd.PrintLayoutData.Position". For example, ids 1 and
            // 2 get the same Position value.
            if (layoutId == 0)
            {
                int _position = 0;
                extension = ".Position";
                key = "Cmd.PrintLayoutData." + 0 + extension;
                settingsProvider.GetValue(key, ref _position);
                this.Position = _position;
            }
            else
            {
                int _position = 0;
                key = "Cmd.PrintLayoutData.Position";
                settingsProvider.GetValue(key, ref _position);
                this.Position = _position;
            }

            // Rectangle values travel as double and are narrowed to float here. Each local starts
            // at 0 before the by-ref read.
            double _PrintSizeX = 0;
            extension = ".PrintSize.X";
            key = "Cmd.PrintLayoutData." + layoutId + extension;
            settingsProvider.GetValue(key, ref _PrintSizeX);
            // Assigning to PrintSize.X mutates the struct in place. This compiles only because
            // PrintSize is a field; through a property it would target a temporary copy and be
            // rejected.
            PrintSize.X = (float)_PrintSizeX;

            double _PrintSizeY = 0;
            extension = ".PrintSize.Y";
            key = "Cmd.PrintLayoutData." + layoutId + extension;
            settingsProvider.GetValue(key, ref _PrintSizeY);
            PrintSize.Y = (float)_PrintSizeY;

            double _PrintSizeWidth = 0;
            extension = ".PrintSize.Width";
            key = "Cmd.PrintLayoutData." + layoutId + extension;
            settingsProvider.GetValue(key, ref _PrintSizeWidth);
            PrintSize.Width = (float)_PrintSizeWidth;

            double _PrintSizeHeight = 0;
            extension = ".PrintSize.Height";
            key = "Cmd.PrintLayoutData." + layoutId + extension;
            settingsProvider.GetValue(key, ref _PrintSizeHeight);
            PrintSize.Height = (float)_PrintSizeHeight;

            // Only Position and PrintSize are read. PaperName, PaperSize, IsLandscape and the
            // scale fields keep whatever they held before the call.
            return true;
        }

        /// <summary>
        /// 設定値の保存
        /// </summary>
        /// <param name="layoutId"></param>
        /// <param name="settingsProvider"></param>
        public void Save(uint layoutId, SettingsProvider settingsProvider)
        {
            string key;

            string extension = ".Init";
            key = "Cmd.PrintLayoutData." + layoutId + extension;
            // Marks this layout id as saved so that a later Load for it gets past the marker
            // check.
            settingsProvider.SetValue(key, true);

            // Mirrors Load's split: id 0 writes its own position key and other ids write the
            // shared one. Saving layout 2 therefore changes the position Load returns for layout
            // 1.
            if (layoutId == 0)
            {
                int _position = this.Position;
                extension = ".Position";
                key = "Cmd.PrintLayoutData." + 0 + extension;
                settingsProvider.SetValue(key, _position);
            }
            else
            {
                int _position = this.Position;
                key = "Cmd.PrintLayoutData.Position";
                settingsProvider.SetValue(key, _position);
            }

            // Float to double widening loses nothing, and Load narrows back with a cast.
            double _PrintSizeX = PrintSize.X;
            extension = ".PrintSize.X";
            key = "Cmd.PrintLayoutData." + layoutId + extension;
            settingsProvider.SetValue(key, _PrintSizeX);

            double _PrintSizeY = PrintSize.Y;
            extension = ".PrintSize.Y";
            key = "Cmd.PrintLayoutData." + layoutId + extension;
            settingsProvider.SetValue(key, _PrintSizeY);

            double _PrintSizeWidth = PrintSize.Width;
            extension = ".PrintSize.Width";
            key = "Cmd.PrintLayoutData." + layoutId + extension;
            settingsProvider.SetValue(key, _PrintSizeWidth);

            double _PrintSizeHeight = PrintSize.Height;
            extension = ".PrintSize.Height";
            key = "Cmd.PrintLayoutData." + layoutId + extension;
            settingsProvider.SetValue(key, _PrintSizeHeight);
        }

        /// <summary>
        /// 比較演算子（＝＝）
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static bool operator ==(PrintLayoutData val1, PrintLayoutData val2)
        {
            // object.Equals is used for the null tests because val1 == null here would call this
            // operator again and recurse without end. Two nulls are equal.
            if (object.Equals(val1, null) && object.Equals(val2, null))
                return true;
            // Strings compare by content. PrintSize uses exact float equality on X, Y, Width and
            // Height, so rectangles that differ in any one of these are unequal.
            if (!object.Equals(val1, null) && !object.Equals(val2, null))
                return (val1.Position == val2.Position &&
                    val1.PaperName == val2.PaperName &&
                    val1.PaperSize == val2.PaperSize &&
                    val1.IsLandscape == val2.IsLandscape &&
                    val1.PrintSize == val2.PrintSize &&
                    val1.ScaleType == val2.ScaleType &&
                    val1.ScaleValue1 == val2.ScaleValue1 &&
                    val1.ScaleValue2 == val2.ScaleValue2);
            // Reached only when exactly one operand is null.
            return false;
        }

        /// <summary>
        /// 比較演算子（！＝）
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static bool operator !=(PrintLayoutData val1, PrintLayoutData val2)
        {
            // Defined as the negation of ==, so the two operators always disagree, null operands
            // included.
            return !(val1 == val2);
        }

    }
}
