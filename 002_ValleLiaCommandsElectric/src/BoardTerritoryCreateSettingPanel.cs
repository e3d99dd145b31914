/*
 * Edits the board name and territory color for the board-territory command, in one of two roles.
 * As the ribbon panel, with no linked control, it raises SpuitClicked, BoardTerritoryColorChanged
 * and BoardTerritoryListClicked for the command. As a context-form copy linked by
 * InitContextPanel, it pushes name and color edits to the ribbon panel and closes its form after a
 * button action. A name-to-color table built by SetColorsFromZoneSetting decides the color for a
 * chosen name, falling back to a cycling default list. suppressEvent keeps programmatic value
 * changes from re-entering the change handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ToolTip = ValleLia.Application.ToolTip;
using ZoneSetting = ValleLia.Tools.ZoneSetting;

namespace ValleLia.Commands.Electric
{
    public partial class BoardTerritoryCreateSettingPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        /// <summary>
        /// メインパネルから抑制
        /// </summary>
        bool suppressEvent;

        /// <summary>
        /// デフォルトカラーのリスト
        /// </summary>
        ValueList defaultColors;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BoardTerritoryCreateSettingPanel()
        {
            // On failure the partly built control is disposed and the exception rethrown.
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                Text = "Board";

                // チュートリアル情報
                ToolTip.Set(flatButtonSpuit, "BoardTerritoryCreateSettingPanel.ButtonSquit");
                ToolTip.Set(flatButtonBoardTerritoryList, "BoardTerritoryCreatePanel.ButtonBoardTerritoryList");
                // SetDefaultColor parses entries from this list as hexadecimal.
                defaultColors = Application.ValueLists["ZoneColors"];
                suppressEvent = false;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }
        #region イベント

        /// <summary>
        /// 盤の色を吸い出しましたたイベント
        /// </summary>
        public event EventHandler SpuitClicked;
        protected void raise_SpuitClicked(object value0, System.EventArgs value1) { if (SpuitClicked != null) SpuitClicked(value0, value1); }

        /// <summary>
        /// 盤領域色変更
        /// </summary>
        public event EventHandler BoardTerritoryColorChanged;
        protected void raise_BoardTerritoryColorChanged(object value0, System.EventArgs value1) { if (BoardTerritoryColorChanged != null) BoardTerritoryColorChanged(value0, value1); }

        /// <summary>
        /// 盤領域一覧ボタンクリック
        /// </summary>
        public event EventHandler BoardTerritoryListClicked;
        protected void raise_BoardTerritoryListClicked(object value0, System.EventArgs value1) { if (BoardTerritoryListClicked != null) BoardTerritoryListClicked(value0, value1); }
        #endregion

        #region プロパティ

        /// <summary>
        /// 盤の名称
        /// </summary>
        public string BoardName
        {
            get { return boardNameComboBox.Value; }
            set { boardNameComboBox.Value = value; }
        }

        /// <summary>
        /// 管理範囲の色
        /// </summary>
        public int BoardTerritoryColor
        {
            // The color button holds a uint and the cast keeps the bits. A value of 0 counts as
            // "no color" in AcquireParameters.
            get { return (int)rgbColorButtonBoardTerritoryColor.SelectedColor; }
            set { rgbColorButtonBoardTerritoryColor.SelectedColor = (uint)value; }
        }

        /// <summary>
        /// 盤の名称一覧
        /// </summary>
        public List<string> BoardNameList
        {
            get
            {
                List<string> result = new List<string>();
                // A new list is built on each get, so editing it leaves the combo box unchanged.
                for (int index = 0; index < boardNameComboBox.Items.Count; index++) result.Add(boardNameComboBox.Items[index].ToString());
                return result;
            }
            // Replaces every existing item.
            set { boardNameComboBox.Items.Clear(); boardNameComboBox.Items.AddRange(value); }
        }
        #endregion

        #region パラメータの設定と更新

        /// <summary>
        /// パラメータから設定に設定します
        /// </summary>
        public virtual void AcquireParameters()
        {
            string key;

            key = "Cmd.Electric.BoardTerritoryCreateSettingPanel.BoardName";
            BoardName = Parameters.GetString(key, "");
            // An empty saved name falls back to the first listed board.
            if (string.IsNullOrEmpty(BoardName) && boardNameComboBox.Items.Count > 0) BoardName = boardNameComboBox.Items[0].ToString();

            key = "Cmd.Electric.BoardTerritoryCreateSettingPanel.BoardTerritoryColor";
            BoardTerritoryColor = (int)Parameters.GetUInt32(key, 0u);
            // A stored 0 means no color was saved, so a default is chosen instead.
            if (BoardTerritoryColor == 0) SetDefaultColor();
        }

        /// <summary>
        /// パラメータを更新します
        /// </summary>
        public virtual void UpdateParameters()
        {
            string key;
            // An empty name is not saved, so the previously saved one stays.
            if (!string.IsNullOrEmpty(BoardName))
            {
                key = "Cmd.Electric.BoardTerritoryCreateSettingPanel.BoardName";
                Parameters.set_String(key, BoardName);
            }
            key = "Cmd.Electric.BoardTerritoryCreateSettingPanel.BoardTerritoryColor";
            Parameters.set_UInt32(key, (uint)BoardTerritoryColor);
        }
        Dictionary<string, int> colorTable;

        /// <summary>
        /// 色の一覧を設定から設定する
        /// </summary>
        /// <param name="setting"></param>
        public void SetColorsFromZoneSetting(ZoneSetting setting)
        {
            // The table is rebuilt on every call. Without a board-territory category it stays
            // empty and the current color is kept.
            colorTable = new Dictionary<string, int>();

            var category = setting.GetBoardTerritoryCategory();
            if (category == null) return;
            foreach (ZoneData data in category)
            {
                // Names must be unique within the category, since Dictionary.Add throws on a
                // repeated key.
                colorTable.Add(data.Name, data.Color.ToArgb());
            }
            string realControl = BoardName;
            int temp;
            // Only a non-empty name already present in the table changes the color.
            if (!string.IsNullOrEmpty(realControl) && colorTable.TryGetValue(realControl, out temp))
            {
                BoardTerritoryColor = temp;
            }
        }
        #endregion

        #region パネルの状態管理

        /// <summary>
        /// 連動するリボン側のパネル
        /// </summary>
        BoardTerritoryCreateSettingPanel ribbonControl;

        /// <summary>
        /// パネルの初期化
        /// </summary>
        /// <param name="control"></param>
        public void InitContextPanel(BoardTerritoryCreateSettingPanel control)
        {
            // Handlers are muted while copying, and ribbonControl is linked only afterwards, so
            // copying the values pushes nothing back to the ribbon panel.
            suppressEvent = true;
            BoardName = control.BoardName;
            BoardTerritoryColor = control.BoardTerritoryColor;
            BoardNameList = control.BoardNameList;
            suppressEvent = false;
            ribbonControl = control;
        }

        /// <summary>
        /// 選択している盤名が未登録ならコンボボックスの先頭に追加する。
        /// </summary>
        public void AddBoardNameComboBox()
        {
            // A new name goes to the top of the list, and a name already listed is not added
            // again.
            if (!boardNameComboBox.Items.Contains(BoardName)) boardNameComboBox.Items.Insert(0, BoardName);
        }

        /// <summary>
        /// 盤の名称から、登録済みの名称ならその色、未登録の名称ならデフォルトの色を設定する。
        /// </summary>
        public void SetBoardTerritoryParameter()
        {
            string boardName = BoardName;

            suppressEvent = true;

            // Known names take their stored color and others get the next default. The surrounding
            // suppressEvent keeps this programmatic change from raising
            // BoardTerritoryColorChanged.
            if (colorTable != null && colorTable.ContainsKey(boardName))
            {
                BoardTerritoryColor = colorTable[boardName];
            }
            else
            {
                SetDefaultColor();
            }
            suppressEvent = false;
        }
        #endregion
        #region 値操作

        /// <summary>
        /// デフォルトの色
        /// </summary>
        void SetDefaultColor()
        {
            int index = 0;
            if (colorTable != null)
            {
                int count = defaultColors.Count;
                // Defaults cycle by how many names already have colors. For example, 10 stored
                // names and 8 default colors select index 2.
                index = colorTable.Count % count;
            }
            BoardTerritoryColor = int.Parse(defaultColors.get_ValueOfIndex(index), NumberStyles.AllowHexSpecifier);
        }
        #endregion

        // パネルの各コントロールが変化したとき
        #region イベントハンドラ(ValueChanged, ButtonClick, SelectedColorChanged)

        /// <summary>
        /// 盤の名称が変わったとき
        /// </summary>
        void BoardNameComboBox_ValueChanged(object sender, EventArgs e)
        {
            // suppressEventが立っている場合は、画面から設定できるクラスでの動作なので設定しない。
            // 立っていない場合はコンテキストパネルの場合
            if (!suppressEvent)
            {
                // A linked copy first hands the name to the ribbon panel, then looks up its own
                // color.
                if (ribbonControl != null) ribbonControl.BoardName = BoardName;
                SetBoardTerritoryParameter();
            }
        }

        /// <summary>
        /// 吸いだしボタンクリック
        /// </summary>
        void FlatButtonSpuit_ButtonClick(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                raise_SpuitClicked(this, e);
                // The command subscribes to the copy's SpuitClicked directly, so the event reaches
                // it before the copy's context form closes.
                if (ribbonControl != null) ParentForm.Close();
            }
        }
        /// <summary>
        /// 盤領域色が変わったとき
        /// </summary>
        void RgbColorButtonBoardTerritoryColor_SelectedColorChanged(object sender, EventArgs e)
        {
            // suppressEventが立っている場合は、画面から設定できるクラスでの動作なので設定しない。
            // 立っていない場合はコンテキストパネルの場合
            if (!suppressEvent)
            {
                // A linked copy sets the ribbon panel's color instead of raising the event, so the
                // command's color handler is wired only on the ribbon panel.
                if (ribbonControl != null) ribbonControl.BoardTerritoryColor = BoardTerritoryColor;
                else raise_BoardTerritoryColorChanged(this, e);
            }
        }
        /// <summary>
        /// 盤領域一覧ボタンクリック
        /// </summary>
        void FlatButtonBoardTerritoryList_ButtonClick(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                // As with the eyedropper, the command handles the copy's event directly, after
                // which the copy's form closes.
                raise_BoardTerritoryListClicked(this, e);
                if (ribbonControl != null) ParentForm.Close();
            }

        }
        #endregion
    }
}
