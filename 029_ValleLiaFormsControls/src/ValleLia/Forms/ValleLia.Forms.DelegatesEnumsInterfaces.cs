using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
// ReSharper disable RedundantUsingDirective

#pragma warning disable 0169 // 使われていないメンバですの警告消し

namespace ValleLia.Forms
{
    /// <summary>
    /// ボタンの状態。
    /// </summary>
    public enum ButtonState : short
    {

        /// <summary>
        /// 通常状態の画像。
        /// </summary>
        Normal = 0,

        /// <summary>
        /// マウスのカーソルがコントロールの上にある場合の画像。
        /// </summary>
        Hot = Normal + 1,

        /// <summary>
        /// ボタンが押された状態の画像。
        /// </summary>
        Pressed = Hot + 1,

        /// <summary>
        /// ボタンが使用禁止状態の画像。
        /// </summary>
        Disabled = Pressed + 1,

        // the name that callers write for Pressed
        Pushed = Pressed,
        Flat = Normal, OverFlat = Hot, Inactive = Disabled,

    }

    /// <summary>
    /// 確認ダイアログの処理を行うイベントのデリゲート。
    /// </summary>
    public delegate void UserOperationEventHandler(object sender, UserOperationEventArgs e);
}

namespace ValleLia.Forms
{
    /// <summary>
    /// Values count up from 0 in declared order, so adding one in the middle shifts every later
    /// value.
    /// </summary>
    public enum DrawColorType : short
    {

        /// <summary>
        /// 通常。
        /// </summary>
        Normal = 0,

        /// <summary>
        /// 隠す。
        /// </summary>
        Hide = Normal + 1,

        /// <summary>
        /// 無し。
        /// </summary>
        None = Hide + 1,
        Fill = 3,
        Layer = 4,
    }

    /// <summary>
    /// エンターキーによるフォーカス移動の機能を提供します。。
    /// </summary>
    public interface IMoveFocusByEnterKey
    {

        /// <summary>
        /// エンターキーでフォーカスが移動できる順序を登録します。
        /// </summary>
        void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list);
    }

    /// <summary>
    /// Takes no arguments and returns nothing.
    /// </summary>
    public delegate void InvokeDelegate();

    /// <summary>
    /// テキストボックスの状態。
    /// </summary>
    public enum TextBoxState : short
    {

        /// <summary>
        /// 通常状態の画像。
        /// </summary>
        Normal = 0,

        /// <summary>
        /// マウスのカーソルがコントロールの上にある場合の画像。
        /// </summary>
        Hot = Normal + 1,

        /// <summary>
        /// テキストボックスが選択された状態の画像。
        /// </summary>
        Selected = Hot + 1,

        /// <summary>
        /// テキストボックスが使用禁止状態の画像。
        /// </summary>
        Disabled = Selected + 1,

        /// <summary>
        /// テキストボックスが読み取り専用状態の画像。
        /// </summary>
        Readonly = Disabled + 1,

    }

    /// <summary>
    /// 変数値の変化を処理するイベントのデリゲート。
    /// </summary>
    public delegate void ValueChangedEventHandler(string value);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// DropDownFormの列挙ボタンリスト
    /// </summary>
    public delegate void DropDownFormCmdButtonClickEventHandler(object sender, DropDownFormCmdButtonClickEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// カラーパレットの選択イベントハンドラ。
    /// </summary>
    public delegate void DropDownFormColorPaletteSelectedEventHandler(int colorNo);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 外部参照ドロップダウンリスト選択イベントハンドラ。
    /// </summary>
    public delegate void DropDownFormExternalReferenceSelectedEventHandler(object sender, uint id);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// レイヤコレクションの選択イベントハンドラ。
    /// </summary>
    public delegate void DropDownFormLayerSelectedEventHandler(string name);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// レイアウトツリーの選択イベントハンドラ。
    /// </summary>
    public delegate void DropDownFormLayoutTreeSelectedEventHandler(object sender, uint id);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 部品ツリーの選択イベントハンドラ。
    /// </summary>
    public delegate void DropDownFormPartsTreeSelectedEventHandler(object sender, string name);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// RGB カラーパレットの選択イベントハンドラ。
    /// </summary>
    public delegate void DropDownFormRGBColorPaletteSelectedEventHandler(uint color);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ツリービューの選択イベントハンドラ。
    /// </summary>
    public delegate void DropDownFormTreeViewSelectedEventHandler(object sender, string name);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// The values run 0, 1 and 2, with Auto as 0 so that the default value asks for detection.
    /// </summary>
    public enum ExcelReportFormat : int
    {

        /// <summary>
        /// 自動判定。
        /// </summary>
        Auto = 0,

        /// <summary>
        /// 2003以前。
        /// </summary>
        Xls = Auto + 1,

        /// <summary>
        /// 2007以降。
        /// </summary>
        Xlsx = Xls + 1,
        Excel = 3,
        OpenXml = 4,
        XLSX = Xlsx,
        XML = 5,
        e2003Xml = 6,
    }

    /// <summary>
    /// 帳票への変数の挿入モード。
    /// </summary>
    public enum ExcelReportVarInsertMode : int
    {
        /// <summary>
        /// None is 0, so a field left at its default means no variables are inserted.
        /// </summary>
        None = 0,
        All = None + 1,
        InvalidAnswer = All + 1,
        InvalidCellText = InvalidAnswer + 1,
        InvalidTextBox = InvalidCellText + 1,
        Csharp = 1,
        Decimal = 2,
        Deep = 3,
        LimitedInsert = 4,
        Normal = 5,
        PARENTHESIS = 6,
        Row = 7,
        SYMBOL = 8,
        Shallow = 9,
        Simultaneously = 10,
        Vba = 11,
        Xlsx = 12,
    }
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 指定したコマンドを持っていることを確認します。
    /// </summary>
    public interface IContainsCommand
    {
        /// <summary>
        /// Reports whether the implementer holds the given command string.
        /// </summary>
        bool ContainsCommand(string command);
    }
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// TaggedTreeViewに追加されるアイテム。
    /// </summary>
    public interface ITag
    {
        /// <summary>
        /// Text and Icon are the only members an item needs to show in the tree.
        /// </summary>
        string Text { get;}
        ITagIcon Icon { get;}
    }
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 独自アイコン表示インターフェース。
    /// </summary>
    public interface ITagIcon
    {
        /// <summary>
        /// Draws inside the given bounds with the caller's Graphics object.
        /// </summary>
        void Draw(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds);
    }
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ページ操作ボタンの分類です。
    /// </summary>
    public enum PaginationButtonType
    {
        /// <summary>
        ///　無  
        /// </summary>
        None,
        /// <summary>
        /// 小さいほうのページボタン
        /// </summary>
        Low,
        /// <summary>
        /// 大きいほうのページボタン
        /// </summary>
        High,
        /// <summary>
        /// 数値を表示しているボタン
        /// </summary>
        Number
    }

}
