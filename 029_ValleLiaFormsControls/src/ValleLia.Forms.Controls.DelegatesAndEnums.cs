/*
 * Declares the event-handler delegate types and the mode and style enums for the controls library.
 * Most delegates take a sender and an event-args object, but
 * DropDownFormAlignmentSelectedEventHandler takes only an int index. In the enums, a few core
 * members carry the real values and many extra names are aliases holding those same values.
 * Comparisons, switch labels and Enum.ToString therefore cannot tell one alias from another, and
 * two aliases of one value cannot both appear as case labels in a switch.
 */
namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// アドインの設定ボタンのインストールボタンを押した場合に発生するイベントハンドラ。
    /// </summary>
    public delegate void AddinSettingButtonInstallButtonClickEventHandler(object sender, AddinSettingButtonInstallButtonClickEventArgs e);
}

namespace ValleLia.Forms.Controls
{

    /// <summary>
    /// 行が選択されるのとは別に、ユーザーの操作によって内容やPKが変更されることを許可したtrueの場合に発生する、イベントを処理するメソッドを表します。
    /// </summary>
    /// <param name="sender">イベントが発生したDataGridView。</param>
    /// <param name="e">行の選択前のイベント情報が格納されたDataGridViewBeforeSelectCancelEventArgs。</param>
    public delegate void DataGridViewBeforeSelectEventHandler(object sender, DataGridViewBeforeSelectCancelEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// DataGridViewドラッグオートフィルの方向
    /// </summary>
    public enum DataGridViewDragAutoFillDirection : int
    {
        /// <summary>
        /// Up through Right hold 0 to 3 in order, so a cast from int maps 0 to Up and 3 to Right.
        /// </summary>
        Up = 0,
        Down = Up + 1,
        Left = Down + 1,
        Right = Left + 1
    }
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// DataGridViewが、横または縦の対応するドラッグオートフィルハンドルのドラッグ操作を認識したときに発生する、イベントを処理するメソッドを表します。
    /// </summary>
    /// <param name="sender">イベントが発生したDataGridView。</param>
    /// <param name="e">ドラッグオートフィル縦、横情報が格納されたDataGridViewDragAutoFillEventArgs。</param>
    public delegate void DataGridViewDragAutoFillEventHandler(object sender, DataGridViewDragAutoFillEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ドラッグオートフィル機能のモード。
    /// </summary>
    public enum DataGridViewDragAutoFillMode : int
    {
        /// <summary>
        /// The core modes are Off 0, Row 1, Column 2 and Both 3; the aliases that follow reuse
        /// these values, so Disabled == Off and Vertical == Row.
        /// </summary>
        Off = 0,
        Row = Off + 1,
        Column = Row + 1,
        Both = Column + 1,
        // the names that callers write for Off
        None = Off, Disabled = Off, Disable = Off,
        // the name that callers write for Row (filling down the rows)
        Vertical = Row,
        /// <summary>
        /// From here on each name gets its own number from 4 to 11 rather than aliasing a core
        /// mode, so for example ByDirection (4) never equals Both (3).
        /// </summary>
        ByDirection = 4,
        Cell = 5,
        ColumnAndCell = 6,
        ColumnOnly = 7,
        ColumnToRow = 8,
        DisableSpecifiedColumns = 9,
        False = 10,
        /// <summary>
        /// Horizontal is its own value 11 and is not tied to Column the way Vertical is tied to
        /// Row, so Horizontal and Column compare unequal.
        /// </summary>
        Horizontal = 11,
        /// <summary>
        /// NONE aliases None, which aliases Off, so NONE, None, Disabled, Disable and Off all hold
        /// 0, and a case-insensitive Enum.Parse of "none" gives 0 whichever spelling it matches.
        /// </summary>
        NONE = None,
    }
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ドラッグのイベントハンドラ用のデリゲート。
    /// </summary>
    /// <param name="sender">このイベントを発生させたオブジェクト。</param>
    /// <param name="e">イベントのデータ。</param>
    public delegate void DataGridViewRowsMoveEventHandler(object sender, DataGridViewRowsMoveEventArgs e);

    /// <summary>
    /// DataGridView のアイテム挿入完了ハンドラ。
    /// </summary>
    /// <param name="sender">イベント発生元のコントロール。</param>
    /// <param name="e">イベントのデータ。</param>
    public delegate void DataGridViewRowsMoveInsertEventHandler(object sender, DataGridViewRowsMoveInsertEventArgs e);

    /// <summary>
    /// DataGridView のアイテム並び替え開始ハンドラ。
    /// </summary>
    /// <param name="sender">イベント発生元のコントロール。</param>
    /// <param name="e">イベントのデータ。</param>
    public delegate void DataGridViewRowsMoveStartEventHandler(object sender, DataGridViewRowsMoveStartEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// DropDownFormの列挙ボタンリスト
    /// </summary>
    public delegate void DropDownFormAlignmentSelectedEventHandler(int index);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// レイヤー表示リストビューアイテムのプロパティ変更ハンドラ。
    /// </summary>
    /// <param name="sender">イベント発生元のコントロール。</param>
    /// <param name="e">イベントのデータ。</param>
    public delegate void LayerThumbnailListViewItemEventHandler(object sender, LayerThumbnailListViewItemEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ドラッグのイベントハンドラ用のデリゲート。
    /// </summary>
    /// <param name="sender">このイベントを発生させたオブジェクト。</param>
    /// <param name="e">イベントのデータ。</param>
    public delegate void ListBoxRowsMoveEventHandler(object sender, ListBoxRowsMoveEventArgs e);

    /// <summary>
    /// ListBox のアイテム挿入完了ハンドラ。
    /// </summary>
    /// <param name="sender">イベント発生元のコントロール。</param>
    /// <param name="e">イベントのデータ。</param>
    public delegate void ListBoxRowsMoveInsertEventHandler(object sender, ListBoxRowsMoveInsertEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ドラッグのイベントハンドラ用のデリゲート。
    /// </summary>
    /// <param name="sender">このイベントを発生させたオブジェクト。</param>
    /// <param name="e">イベントのデータ。</param>
    public delegate void ListViewRowsMoveEventHandler(object sender, ListViewRowsMoveEventArgs e);

    /// <summary>
    /// ListView のアイテム挿入完了ハンドラ。
    /// </summary>
    /// <param name="sender">イベント発生元のコントロール。</param>
    /// <param name="e">イベントのデータ。</param>
    public delegate void ListViewRowsMoveInsertEventHandler(object sender, ListViewRowsMoveInsertEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ListViewのスクロールバーが変化した際に発生する、イベントを処理するメソッドを表示します。
    /// </summary>
    /// <param name="sender">イベントが発生したListView。</param>
    /// <param name="e">スクロールが発生した方向の情報が格納されたListViewScrollableEventArgs。</param>
    public delegate void ListViewScrollableEventHandler(object sender, ListViewScrollableEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ページ操作ボタン選択時に通知するイベントを処理するメソッドを表します。
    /// </summary>
    /// <param name="sender">選択されたボタン</param>
    /// <param name="e">ページ操作ボタンの選択通知に関する情報</param>
    public delegate void SelectNumberButtonEventHandler(object sender, SelectNumberButtonEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 選択インデックスの変更時に発生する、イベントを処理するメソッドを表します。
    /// </summary>
    /// <param name="sender">イベントが発生したコントロール。</param>
    /// <param name="e">選択した値が格納されたSelectedIndexEventArgs。</param>
    public delegate void SelectedIndexEventHandler(object sender, SelectedIndexEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 選択値の変更時に発生する、イベントを処理するメソッドを表します。
    /// </summary>
    /// <param name="sender">イベントが発生したコントロール。</param>
    /// <param name="e">選択した値が格納されたSelectedItemEventArgs。</param>
    public delegate void SelectedItemEventHandler(object sender, SelectedItemEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 選択値の変更時に発生する、イベントを処理するメソッドを表します。
    /// </summary>
    /// <param name="sender">イベントが発生したコントロール。</param>
    /// <param name="e">選択した値が格納されたSelectedValueEventArgs。</param>
    public delegate void SelectedValueEventHandler(object sender, SelectedValueEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 選択インデックスの変更時に発生する、イベントを処理するメソッドを表します。
    /// </summary>
    /// <param name="sender">イベントが発生したコントロール。</param>
    /// <param name="e">選択した値が格納されたSelectingIndexEventArgs。</param>
    public delegate void SelectingIndexEventHandler(object sender, SelectingIndexEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ドラッグのイベントハンドラ用のデリゲート。
    /// </summary>
    /// <param name="sender">このイベントを発生させたオブジェクト。</param>
    /// <param name="e">イベントのデータ。</param>
    public delegate void TreeViewRowsMoveEventHandler(object sender, TreeViewRowsMoveEventArgs e);

    /// <summary>
    /// TreeView のアイテム挿入完了ハンドラ。
    /// </summary>
    /// <param name="sender">イベント発生元のコントロール。</param>
    /// <param name="e">イベントのデータ。</param>
    public delegate void TreeViewRowsMoveInsertEventHandler(object sender, TreeViewRowsMoveInsertEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ドラッグのイベントハンドラ用のデリゲート。
    /// </summary>
    /// <param name="sender">このイベントを発生させたオブジェクト。</param>
    /// <param name="e">イベントのデータ。</param>
    public delegate void TreeViewRowsMoveStartEventHandler(object sender, TreeViewRowsMoveStartEventArgs e);

    /// <summary>
    /// ドラッグのイベントハンドラ用のデリゲート。
    /// dropTargetNodeになり得るノードが移動するときに発生します。
    /// </summary>
    /// <param name="sender">このイベントを発生させたオブジェクト。</param>
    /// <param name="e">イベントのデータ。</param>
    public delegate void TreeViewRowsMovingEventHandler(object sender, TreeViewRowsMovingEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// Windows のツリー ビュー スクロール バーが変化した際に発生する、イベントを処理するメソッドを表示します。
    /// </summary>
    /// <param name="sender">イベントが発生したTreeView。</param>
    /// <param name="e">スクロールが発生した方向の情報が格納されたTreeViewScrollableEventArgs。</param>
    public delegate void TreeViewScrollableEventHandler(object sender, TreeViewScrollableEventArgs e);
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 値入力コントロールの形式。
    /// </summary>
    public enum ValueBoxStyle : short
    {

        /// <summary>
        /// テキストボックス。
        /// </summary>
        TextBox = 0,

        /// <summary>
        /// コンボボックス。
        /// </summary>
        ComboBox = TextBox + 1,

        /// <summary>
        /// リスト形式で列挙するコンボボックス。
        /// </summary>
        ListComboBox = ComboBox + 1,

        /// <summary>
        /// アップダウンコントロールのついたテキストボックス。
        /// </summary>
        UpDownBox = ListComboBox + 1,

        // the names that callers write for ComboBox and ListComboBox
        DropDown = ComboBox, DropDownList = ListComboBox,
        /// <summary>
        /// The style names on these lines hold only the four core values: TextBox 0, ComboBox 1,
        /// ListComboBox 2, UpDownBox 3. For example ReadOnly and Label are 2, and Editable and
        /// History are 1.
        /// </summary>
        Editable = ComboBox, UserEditable = ComboBox, DropdownList = ListComboBox, Select = ListComboBox, ReadOnly = ListComboBox, Label = ListComboBox, Normal = TextBox, TextChangable = TextBox,
        /// <summary>
        /// Dropdown with a lower-case d is 1 like DropDown, while DropdownList and DropDownList are
        /// both 2, so names that differ only in case share a value.
        /// </summary>
        UpDownNumeric = UpDownBox, Combo = ComboBox, Dropdown = ComboBox, ComboBoxList = ListComboBox, LabelList = ListComboBox, NumericTextEdit = TextBox, Search = TextBox, Number = TextBox, FitOneChar = TextBox,
        /// <summary>
        /// Numeric-sounding names such as Angle and Integer are TextBox (0) here, while UpDown
        /// alone maps to UpDownBox (3).
        /// </summary>
        Angle = TextBox, Integer = TextBox, None = TextBox, Standard = TextBox, UpDown = UpDownBox, History = ComboBox, ReadWrite = ComboBox, ComboBoxNotEditable = ListComboBox, List = ListComboBox,
        /// <summary>
        /// From here on the style names are new values, not aliases, so, for example,
        /// ComboBoxDropDown (9) differs from DropDown (1), and NumericUpDown (47) differs from
        /// UpDownNumeric (3).
        /// </summary>
        Assignable = 4,
        AutoComplete = 5,
        BorderLess = 6,
        Box = 7,
        /// <summary>
        /// COMBO goes through Combo to ComboBox, so it holds 1, not a new number.
        /// </summary>
        COMBO = Combo,
        CheckedListDropDown = 8,
        ComboBoxDropDown = 9,
        ComboBoxDropDownList = 10,
        ComboBoxOnly = 11,
        ComboBoxStyle = 12,
        ComboList = 13,
        Comboable = 14,
        /// <summary>
        /// ComboboxList and ComboboxText are aliases (2 and 1), so the numbering jumps from
        /// Comboable 14 to Default 16 and no member holds 15.
        /// </summary>
        ComboboxList = ComboBoxList,
        ComboboxText = ComboBox,
        /// <summary>
        /// Default is a separate value 16, not TextBox, so default(ValueBoxStyle) is still TextBox
        /// (0), not Default.
        /// </summary>
        Default = 16,
        Double = 17,
        DownUp = 18,
        Drawing = 19,
        DropDownComboBox = 20,
        DropDownListWithEditing = 21,
        DropDownNotUserModifies = 22,
        DropDownReadOnly = 23,
        Edit = 24,
        EditDropDown = 25,
        EditTextList = 26,
        EditableDropDownList = 27,
        EditableForDirectionAngle = 28,
        FixedList = 29,
        Float = 30,
        Force = 31,
        Format90 = 32,
        InputValidate = 33,
        IntegerStyleUpDown = 34,
        ItemList = 35,
        Length = 36,
        ListDown = 37,
        ListStyle = 38,
        ListTextCommand = 39,
        Material = 40,
        MinValueAllowedDropDown = 41,
        NoValidation = 42,
        NoneButton = 43,
        NumberBox = 44,
        Numeric = 45,
        NumericList = 46,
        NumericUpDown = 47,
        OwnerDrawVariableTwoLine = 48,
        Percent = 49,
        Picker = 50,
        Popup = 51,
        Regexp = 52,
        SelectComboBox = 53,
        Selection = 54,
        Simple = 55,
        SingleLine = 56,
        Spin = 57,
        StaticList = 58,
        Text = 59,
        Type1 = 60,
        Type2 = 61,
        UnitAndValue = 62,
        UpDownList = 63,
        UpDownNumber = 64,
        UpDownTextBox = 65,
        ValueComboBox = 66,
        ValueList = 67,
        ValueOnly = 68,
        /// <summary>
        /// Writable at 69 is the highest value; the short base type holds any of these values.
        /// </summary>
        Writable = 69,
    }
}

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 値入力コントロールの表示するデータの形式。
    /// </summary>
    public enum ValueType : short
    {

        /// <summary>
        /// 文字列型。
        /// </summary>
        Text = 0,

        /// <summary>
        /// 実数型。
        /// </summary>
        Double = Text + 1,

        /// <summary>
        /// 整数型。
        /// </summary>
        Integer = Double + 1,

        // the names that callers write for Double and Integer
        Length = Double, Distance = Double, PositiveDouble = Double, Number = Double, Angle = Double, DoubleValue = Double, Float = Double, Int = Integer,
        /// <summary>
        /// ValueType has only three distinct values, Text 0, Double 1 and Integer 2, and every
        /// other name in it is an alias of one of them. Single and Decimal therefore both mean
        /// Double, and String, None and UserDefined mean Text.
        /// </summary>
        Single = Double, WorldXY = Double, Pressure = Double, String = Text, None = Text, UserDefined = Text,
        /// <summary>
        /// Names such as Positive, PLUSDOUBLE and NoUnitCheckPositiveNumbers all equal Double, so
        /// code that reads the value cannot tell a positive-only request from a plain real number.
        /// </summary>
        DOUBLE = Double, Decimal = Double, DoubleLength = Double, DoubleNumber = Double, DoubleTwo = Double, PLUSDOUBLE = Double, Positive = Double, REAL = Double, Size = Double, UFloat = Double, VALUED = Double, NoUnitCheckPositiveNumbers = Double,
        /// <summary>
        /// INTEGER and NaturalNumber are Integer (2), while Base, FormatString and List fall back
        /// to Text (0).
        /// </summary>
        INTEGER = Integer, NaturalNumber = Integer, Base = Text, FormatString = Text, List = Text,
        /// <summary>
        /// Each name on the following lines is again an alias of Text, Double or Integer, so any
        /// switch over ValueType needs at most three case labels to cover every name.
        /// </summary>
        Absolute = Text,
        All = Text,
        Both = Text,
        BoundedDouble = Double,
        Byte = Integer,
        Calculate = Text,
        /// <summary>
        /// DECIMAL goes through Decimal to Double, so it holds 1; the same chaining holds for INT,
        /// LENGTH and Real below.
        /// </summary>
        DECIMAL = Decimal,
        Direct = Text,
        Dist = Double,
        Divergence = Double,
        DoubleFloatWithoutMinus = Double,
        DoubleOrNull = Double,
        DoubleSpot = Double,
        DoubleType = Double,
        FloatPositive = Double,
        General = Text,
        /// <summary>
        /// INT goes through Int to Integer and holds 2, the same as Int16, Int32 and Byte.
        /// </summary>
        INT = Int,
        Int16 = Integer,
        Int32 = Integer,
        IntegerWithoutMinus = Integer,
        /// <summary>
        /// LENGTH and Length both hold 1, so a case-insensitive parse of "length" gives Double
        /// either way.
        /// </summary>
        LENGTH = Length,
        LengthDistance = Double,
        LengthR = Double,
        LengthValue = Double,
        LengthVertical = Double,
        MilliMeter = Double,
        MultiByte = Text,
        Name = Text,
        NaturalInteger = Integer,
        NonNegative = Double,
        NonnegativeDouble = Double,
        NormalLen = Double,
        NumberD = Double,
        NumberMZ = Double,
        NumberNonnegative = Double,
        Numeric = Double,
        NumericPositive = Double,
        Numerical = Double,
        Percent = Double,
        PlusOnly = Double,
        PositiveNumber = Double,
        Ratio = Double,
        /// <summary>
        /// Real goes through REAL to Double, so Real, REAL and RealNumber all hold 1.
        /// </summary>
        Real = REAL,
        RealNumber = Double,
        SelectedItemOrValueIfNotSelected = Text,
        SignedRealNumber = Double,
        SignedValue = Double,
        Socket = Double,
        SystemUnit = Double,
        TextBoxAndUpDown = Text,
        UnSigned = Double,
        UnsignedDouble = Double,
        UnsignedFloat = Double,
        /// <summary>
        /// UnsignedShort is Integer (2), while UnSigned, UnsignedDouble and UnsignedFloat are
        /// Double (1).
        /// </summary>
        UnsignedShort = Integer,
        VT_2DDISTANCE = Double,
        ValueList = Text,
        ValueString = Text,
        XLength = Double,
        /// <summary>
        /// A member name may use non-ASCII letters; this one is Double (1) like the other length
        /// names.
        /// </summary>
        直管長 = Double,
    };

}
