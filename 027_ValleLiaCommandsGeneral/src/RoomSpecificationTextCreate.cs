/*
 * Writes room specification values as text into the drawing, laid out as a grid from a picked
 * point, with an optional rectangle around each value. OnInitialize builds the content, target,
 * drawing and format panels and wires their events. While the cursor moves, OnMovePoint cancels
 * the previous preview and rebuilds the grid at the cursor. A click makes OnSelectChangedPoint
 * rebuild the grid once more and flush it. CreateEntities walks the selected rooms, then each
 * room's rows, then the checked content items, and hands each cell to CreateTextEntity and
 * CreateRectangleEntity. The format panel can also copy its text settings from an existing text
 * through the spuit key "TextSetting", and OnBack calls Undo while FlushCount is above zero.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 部屋諸元の記入を行うクラス
    /// </summary>
    public class RoomSpecificationTextCreate : Command
    {
        /// <summary>
        /// 対象部屋選択アイテム
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// 内容パネル
        /// </summary>
        private RoomSpecificationTextCreateContentPanel contentPanel;

        /// <summary>
        /// 対象パネル
        /// </summary>
        private RoomSpecificationTextCreateTargetPanel targetPanel;

        /// <summary>
        /// 図面パネル
        /// </summary>
        private RoomSpecificationTextCreateDrawingPanel drawingPanel;

        /// <summary>
        /// 文字サイズ等の書式を決定するパネル
        /// </summary>
        private TextCreatePanelFormat1 formatPanel;

        /// <summary>
        /// レイヤー名の基本文字列
        /// </summary>
        private const string LayerInitialKey = @"図形\部屋諸元の記入\";

        /// <summary>
        /// 部屋諸元の記入を行うクラスのコンストラクタ
        /// </summary>
        public RoomSpecificationTextCreate()
        {
        }

        /// <summary>
        /// コマンドセットが起動されたときに最初に呼ばれます。
        /// </summary>
        /// <param name="cmd">コマンド文字列情報（0:SystemKey 1:mode 2~:Option）</param>
        /// <param name="args">追加情報（0:メニュー名）</param>
        /// <param name="selectEntity">先行選択アイテム</param>
        /// <returns>正常起動したらtrueを、それ以外はfalseを返します。</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 選択を解除する。
            selectEntity.Clear();

            // 部屋諸元番号を設定する。
            if (args.Length < 2)
            {
                // args[1] carries the classification index, so with fewer than two entries the
                // command refuses to start.
                return false;
            }

            // 分類番号を取得する。
            int classificationIndex = StringConvert.ToInt32(args[1]);
            // Only a negative index is rejected here. An index past the end of the document's
            // settings is not checked here, but CreateNonFilteredFloorAndRoomKeyPairList and
            // CreateEntities both test the upper bound and then produce nothing.
            if (classificationIndex < 0)
            {
                return false;
            }

            // 座標取得コントロールを生成する。
            selectPoint = new SelectPoint
            {
                CheckLayerAndBaseFloor = true,
            };

            // 内容パネルを作る。
            contentPanel = new RoomSpecificationTextCreateContentPanel(this.Database.RoomSpecificationSettings, this.Settings)
            {
                ClassificationIndex = classificationIndex,
            };
            // Changing the classification rebuilds the target panel's room list through
            // ContentPanel_ClassificationChanged.
            contentPanel.ClassificationChanged += this.ContentPanel_ClassificationChanged;

            // 対象パネルを生成する。
            // FloorAndRoomKeyPair配列を取得する。
            var keyList = this.CreateNonFilteredFloorAndRoomKeyPairList();
            // The room list is built only after contentPanel is assigned, because
            // CreateNonFilteredFloorAndRoomKeyPairList reads its ClassificationIndex, and calling
            // it any earlier would dereference a null field. The rooms already selected in the
            // document's room specification panel become the target panel's initial selection.
            targetPanel = new RoomSpecificationTextCreateTargetPanel(keyList.ToArray(), this.Document.RoomSpecificationPanel.GetSelectedRooms());

            // 図面パネルを作る。
            drawingPanel = new RoomSpecificationTextCreateDrawingPanel();

            // 文字の書式パネルを作る。
            formatPanel = new TextCreatePanelFormat1(TextCreatePanelFormat1.TextFormatTypes.RoomSpecification, this);
            // Clicking the format panel's spuit button toggles picking an existing text whose
            // format is then copied into the panel.
            formatPanel.TextSettingSpuitClicked += this.FormatPanel_TextSettingSpuitClicked;

            // パネルを追加する。
            this.AddPanel(this.contentPanel, 20);
            this.AddPanel(this.targetPanel, 20);
            this.AddPanel(this.drawingPanel, 20);
            this.AddPanel(this.formatPanel, 20);
            // The height, layer and design panels come from the base Command. The layer panel
            // starts from LayerInitialKey, and the design panel supplies the pen color, width,
            // pattern and model mode that every new text and rectangle takes.
            this.AddHeightPanel("Figure2D");
            this.AddLayerPanel(LayerPanelValueType.Layer, LayerInitialKey); // 図形.部屋諸元の記入
            this.AddDesignPanel(DesignPanelValueType.Layout, true, true, true, false, true);

            return true;
        }

        /// <summary>
        /// コマンドが開始されるときに最初に呼ばれます。
        /// </summary>
        public override void OnStart()
        {
            // 座標取得コントロールをセットする。
            this.SelectItem = this.selectPoint;

            // 操作メッセージを設定する。
            this.OperationMessage = "記入する部屋諸元を選択し、位置を指定します";

            // レイヤーの初期値キーを再設定する。
            this.SetLayerInitial(LayerInitialKey);
        }

        /// <summary>
        /// コマンドが終了するときに最後に呼ばれます。
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// モードが変更された直後に呼ばれます。モード変更とは画面構成部品であるノーマルビューとレイアウトが切り替わることです。
        /// </summary>
        public override void OnModeChanged()
        {
            // 更新処理を取り消す。
            this.CancelUpdateEntities();
        }

        /// <summary>
        /// コマンドの完了ボタンが押されたときに呼ばれます。
        /// </summary>
        public override void OnEnter()
        {
            // Completing only ends the command, because each placement was already flushed in
            // OnSelectChangedPoint.
            this.CommandEnd();
        }

        /// <summary>
        /// OnEnter()メソッド前にデフォルトの完了ボタンの使用可否を調整するために呼ばれます。
        /// </summary>
        /// <param name="status">コマンドの状態</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // The complete button is always available, even before anything has been placed.
            status.Enabled = true;
        }

        /// <summary>
        /// コマンドの中止ボタンが押されたときに呼ばれます。
        /// </summary>
        public override void OnBack()
        {
            // While FlushCount reports flushed placements, back calls Undo instead of leaving the
            // command. The command ends only when the count is zero.
            if (this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// OnBack()メソッド前にデフォルトの完了ボタンの使用可否を調整するために呼ばれます。
        /// </summary>
        /// <param name="status">コマンドの状態</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // The back button stays enabled, so the command can be left even when nothing has been
            // placed.
            status.Enabled = true;
        }

        /// <summary>
        /// コマンドの補助的なアクションフォームが表示されたときに呼ばれます。
        /// </summary>
        /// <param name="contextForm">アクションフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // コンテキストパネルに通常入っている項目を設定し、コンテキストフォームに入れる。
            var panel = new ContextPanel();
            // The context form gets only the height panel, not the content, target, drawing or
            // format panels.
            this.AddHeightPanelToContextPanel(panel);
            contextForm.Panel = panel;
        }

        /// <summary>
        /// 座標決定コントロールで選択中の座標情報を取得したときに呼ばれます。
        /// </summary>
        /// <param name="tempItem">選択中の座標情報</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // 以前の結果を取り消す。
            this.CancelUpdateEntities();

            // エンティティを完成させる。
            this.CreateEntities(tempItem, false);
        }

        /// <summary>
        /// OnMovePoint()メソッド呼出し時、対象となるレイアウトエンティティに触れなくなったら呼ばれます。
        /// </summary>
        public override void OnLeavePoint()
        {
            // 以前の結果を取り消す。
            this.CancelUpdateEntities();
        }

        /// <summary>
        /// 座標決定コントロールで座標決定操作が行われたときに呼ばれます。
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // 以前の結果を取り消す。
            this.CancelUpdateEntities();

            // 座標選択時のエンティティを加える。
            if (this.selectPoint.Count > 0)
            {
                // The preview from OnMovePoint was just cancelled, so the grid is rebuilt at the
                // picked point with isSelectChangedPoint set to true and then flushed as a lasting
                // result. The selection is cleared afterwards, so the next click starts from an
                // empty selection and Count is checked again.
                this.CreateEntities(this.selectPoint[0], true);
                this.FlushUpdateEntities();
            }

            // 座標選択結果をクリアする。
            this.selectPoint.Clear();
        }

        /// <summary>
        /// エンティティのスポイトが使われたときに呼ばれます。
        /// </summary>
        /// <param name="key">スポイトのキー</param>
        /// <param name="entity">スポイトしたエンティティ</param>
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            // Only general texts and route information texts can be picked, whatever the key.
            // These are exactly the two types that SpuitTextSetting knows how to read.
            return
                entity is Entities.General.Text ||
                entity is Entities.Facility.RouteInfomationText;
        }

        /// <summary>
        /// エンティティがスポイトされたときに呼ばれます。
        /// </summary>
        /// <param name="key">スポイトのキー</param>
        /// <param name="entity">スポイトしたエンティティ</param>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            // Only the "TextSetting" key has an action. Any other key falls straight through to
            // the button reset.
            switch (key)
            {
                case "TextSetting":
                    this.SpuitTextSetting(entity);
                    break;
            }

            // The buttons are unchecked after every pick, so the panel no longer shows a spuit in
            // progress.
            this.ResetSpuitButtons();
        }

        /// <summary>
        /// OnSpuitingEntity()メソッドでtrueを返してスポイト状態になった後に、選択者によってスポイトが終了したときに呼ばれます。
        /// </summary>
        /// <param name="key">スポイトのキー</param>
        public override void OnCancelSpuitEntity(string key)
        {
            // Cancelling the pick also clears the checked state that was set when the spuit
            // started.
            this.ResetSpuitButtons();
        }

        /// <summary>
        /// 属性設定が変更されたときに呼ばれます。レイヤーグループ単位で名称を付けたいときにレイヤー名文字列に対してレイヤーグループ名を含めることで、ユーザーにわかりやすい機能が提供できます。
        /// </summary>
        public override void OnOptionSettingsChanged()
        {
            // 書式選択パネルの属性を更新する。
            this.formatPanel.OnOptionSettingsChanged();
        }

        #region イベント処理

        /// <summary>
        /// テキスト書式選択ボタンクリック
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void FormatPanel_TextSettingSpuitClicked(object sender, EventArgs e)
        {
            // The same key starts the spuit, recognises a running one here, and selects the case
            // in OnSpuitedEntity's switch.
            const string key = "TextSetting";

            // スポイトボタンをリセットする。
            this.ResetSpuitButtons();

            // A second click while this spuit is running cancels it; otherwise a new spuit starts
            // and the button is shown as checked. The buttons are reset first, so at most this one
            // stays checked.
            if (this.IsSpuiting() && this.GetSpuitKey() == key)
            {
                this.CancelSpuit();
            }
            else
            {
                this.StartSpuit(key, "書式を参照する文字を選択します", "Dropper");
                this.formatPanel.TextSettingSpuitChecked = true;
            }
        }

        /// <summary>
        /// 分類変更時
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ContentPanel_ClassificationChanged(object sender, EventArgs e)
        {
            // FloorAndRoomKeyPair配列を取得する。
            var keyList = this.CreateNonFilteredFloorAndRoomKeyPairList();
            // The new classification gets a fresh room list. An empty array is passed as the
            // selection, so rooms chosen under the previous classification are not carried over.
            this.targetPanel.SetFloorAndRoom(
                keyList.ToArray(),
                new FloorAndRoomKeyPair[] { });
        }

        #endregion

        #region 非公開メソッド

        /// <summary>
        /// フィルタリングを行わないフロアと部屋のキーペアリストを生成する。
        /// </summary>
        /// <returns>フィルタリングを行わないフロアと部屋のキーペアリスト。</returns>
        private List<FloorAndRoomKeyPair> CreateNonFilteredFloorAndRoomKeyPairList()
        {
            // 部屋諸元値IDリストを作る。
            var keyList = new List<FloorAndRoomKeyPair>();
            // Out-of-range indexes, including negatives, give an empty list rather than an
            // exception. For example, with three settings an index of 3 yields no rooms.
            if (this.contentPanel.ClassificationIndex >= 0 && this.contentPanel.ClassificationIndex < this.Document.RoomSpecificationSettings.Count)
            {
                // 内容パネルを取得する。
                var format = this.contentPanel;

                // 部屋諸元種類オブジェクトを作る。
                var setting = this.Document.RoomSpecificationSettings[format.ClassificationIndex];
                // Each missing piece, whether the setting, the grid view setting held in python or
                // the value list, ends the method early with the list as it is, which is still
                // empty at that point.
                if (setting == null)
                {
                    return keyList;
                }

                // 部屋諸元データグリッドビューセッティングを取る。
                var python = this.Document.GetRoomSpecificationDataGridViewSettingWithExternal(0, setting.Classification);
                if (python == null)
                {
                    return keyList;
                }

                // 部屋諸元値リストを作る。
                FloorAndRoomValueList values = this.Document.CreateRoomSpecificationValueList(0, format.ClassificationIndex);
                if (values == null)
                {
                    return keyList;
                }

                // 部屋諸元値リストをソートする。
                values.Sort(setting, python, this.Document.FloorHeightSetting, this.Document.GetZoneSetting(true, 0).GetRoomCategory());

                // フロアと部屋のキーペアリストを作る。
                foreach (FloorAndRoomValue value in values)
                {
                    // The values are sorted before their key pairs are copied out, so the target
                    // panel lists rooms in sorted order. The sort uses the setting, the grid view
                    // setting, the floor height setting and the room categories of the zone
                    // setting.
                    keyList.Add(value.KeyPair);
                }
            }

            // Every failed check above returns an empty list, never null.
            return keyList;
        }


        /// <summary>
        /// スポイトボタンをリセットする。
        /// </summary>
        private void ResetSpuitButtons()
        {
            // Both spuit buttons of the format panel are unchecked, not only the text setting one.
            this.formatPanel.SelectSpuitChecked = false;
            this.formatPanel.TextSettingSpuitChecked = false;
        }

        /// <summary>
        /// 文字書式設定のスポイト
        /// </summary>
        /// <param name="entity">スポイトしたエンティティ</param>
        private void SpuitTextSetting(DbEntity entity)
        {
            // A general text supplies the font, paragraph and style values, including
            // BaseAlignment. Each group is read from the panel, edited, and assigned back as a
            // whole so that the panel receives the change.
            if (entity is Entities.General.Text baseText)
            {
                var format = this.formatPanel.Format;
                format.FamilyName = baseText.FontName;
                format.TextSize = baseText.Size;
                format.Magnification = baseText.FontRatio;
                format.Bold = baseText.Bold;
                format.Italic = baseText.Italic;
                format.Space = baseText.CharVacancy;
                format.LineSpace = baseText.LineVacancy;
                format.LeftRightMargin = baseText.HorizontalMargin;
                format.TopBottomMargin = baseText.VerticalMargin;
                this.formatPanel.Format = format;

                var style = this.formatPanel.Style;
                style.Background = baseText.Background;
                style.Billboard = baseText.TextType == Primitives.Text.DrawingType.Parallel;
                style.Vertical = baseText.Lateral;
                style.Placement = baseText.Placement;
                style.BaseAlignment = baseText.BaseAlignment;
                this.formatPanel.Style = style;

                // StandardScale is set on the panel directly, not through the style group.
                this.formatPanel.StandardScale = baseText.StandardScale;
            }
            else if (entity is RouteInfomationText riText)
            {
                // A route information text fills the same fields except BaseAlignment, which keeps
                // the panel's current value.
                var format = this.formatPanel.Format;
                format.FamilyName = riText.FontName;
                format.TextSize = riText.Size;
                format.Magnification = riText.FontRatio;
                format.Bold = riText.Bold;
                format.Italic = riText.Italic;
                format.Space = riText.CharVacancy;
                format.LineSpace = riText.LineVacancy;
                format.LeftRightMargin = riText.HorizontalMargin;
                format.TopBottomMargin = riText.VerticalMargin;
                this.formatPanel.Format = format;

                var style = this.formatPanel.Style;
                style.Background = riText.Background;
                style.Billboard = riText.TextType == Primitives.Text.DrawingType.Parallel;
                style.Vertical = riText.Lateral;
                style.Placement = riText.Placement;
                this.formatPanel.Style = style;

                this.formatPanel.StandardScale = riText.StandardScale;
            }
        }

        #endregion

        #region 参照パラメータ

        /// <summary>
        /// 参照パラメータリストを作る。
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>参照パラメータリスト</returns>
        private List<ReferenceParameter> CreateReferenceParameter(DbEntity entity)
        {
            // リスト初期化
            if (entity == null) { return null; }
            var list = new List<ReferenceParameter>();

            // エンティティキャスト
            var text2 = entity as Entities.General.Text;

            // 共通(DwgText, DwgLine, DwgArc, DwgCircle, DwgPolyline, DwgSolid, DwgDimension)
            AddReferenceParameter(list, entity, "Common", "LayerID");
            AddReferenceParameter(list, entity, "Design", "PenColor");
            AddReferenceParameter(list, entity, "Design", "PenWidth");
            AddReferenceParameter(list, entity, "Design", "PenPattern");

            // 文字(DwgText)
            AddReferenceParameter(list, entity, "Text", "FontName");
            AddReferenceParameter(list, entity, "Text", "Size");
            AddReferenceParameter(list, entity, "Text", "FontRatio");
            AddReferenceParameter(list, entity, "Text", "ScaleModePaper", "Text.Size");
            if (text2 != null && !text2.ScaleModePaper)
            { AddReferenceParameter(list, entity, "Text", "StandardScale", "Text.Size"); }
            AddReferenceParameter(list, entity, "Text", "Bold");
            AddReferenceParameter(list, entity, "Text", "Italic");
            AddReferenceParameter(list, entity, "Text", "Placement");

            // 段落(DwgText)
            AddReferenceParameter(list, entity, "Paragraph", "TextType");
            AddReferenceParameter(list, entity, "Paragraph", "LineVacancy");
            AddReferenceParameter(list, entity, "Paragraph", "CharVacancy");
            AddReferenceParameter(list, entity, "Paragraph", "VerticalMargin");
            AddReferenceParameter(list, entity, "Paragraph", "HorizontalMargin");
            AddReferenceParameter(list, entity, "Paragraph", "BaseAlignment");
            AddReferenceParameter(list, entity, "Paragraph", "Background");
            return list;
        }

        /// <summary>
        /// 参照パラメータを登録する。
        /// </summary>
        /// <param name="list">参照パラメータリスト</param>
        /// <param name="entity">エンティティ</param>
        /// <param name="param1">パラメータ1</param>
        /// <param name="param2">パラメータ2</param>
        /// <param name="paramParent">パラメータ親</param>
        private void AddReferenceParameter(List<ReferenceParameter> list, DbEntity entity, string param1, string param2, string paramParent)
        {
            ReferenceParameter parameter = this.CreateReferenceParameter(entity, param1, param2);
            if (parameter != null)
            {
                parameter.ParentKey = paramParent;
                list.Add(parameter);
            }
        }

        /// <summary>
        /// 参照パラメータを登録する。
        /// </summary>
        /// <param name="list">参照パラメータリスト</param>
        /// <param name="entity">エンティティ</param>
        /// <param name="param1">パラメータ1</param>
        /// <param name="param2">パラメータ2</param>
        private void AddReferenceParameter(List<ReferenceParameter> list, DbEntity entity, string param1, string param2)
        {
            ReferenceParameter parameter = this.CreateReferenceParameter(entity, param1, param2);
            if (parameter != null)
            {
                list.Add(parameter);
            }
        }

        /// <summary>
        /// 参照パラメータからパネルへ設定する。
        /// </summary>
        /// <param name="list">参照パラメータリスト</param>
        private void SetPanelFromParameter(List<ReferenceParameter> list)
        {
            // フォーマットスタイル・フォーマットを取得する。
            var style = this.formatPanel.Style;
            var format = this.formatPanel.Format;

            // 初期化する。
            bool hasScaleModePaper = false;
            bool scaleModePaper = false;
            double standardScale = -1;

            // パラメータを反映する。
            foreach (ReferenceParameter parameter in list)
            {
                if (parameter.Check)
                {
                    if (parameter.Key1 == "LayerID")
                    {
                        uint tagValue = StringConvert.ToUInt32(parameter.ParamValue);
                        this.SetLayer(tagValue);
                    }
                    else if (parameter.Key1 == "PenColor")
                    {
                        string key1Value = parameter.ParamValue;
                        this.DesignPanel.SetSpuitColor(StringConvert.ToInt16(key1Value));
                    }
                    else if (parameter.Key1 == "PenWidth")
                    {
                        string key1Value = parameter.ParamValue;
                        this.DesignPanel.SetSpuitWidth(StringConvert.ToInt16(key1Value));
                    }
                    else if (parameter.Key1 == "PenPattern")
                    {
                        string key1Value = parameter.ParamValue;
                        this.DesignPanel.SetSpuitPattern(StringConvert.ToInt16(key1Value));
                    }
                    else if (parameter.Key1 == "FontName")
                    {
                        format.FamilyName = parameter.ParamValue;
                    }
                    else if (parameter.Key1 == "Size")
                    {
                        format.TextSize = StringConvert.ToDouble(parameter.ParamValue);
                    }
                    else if (parameter.Key1 == "FontRatio")
                    {
                        format.Magnification = StringConvert.ToDouble(parameter.ParamValue) * 0.01;
                    }
                    else if (parameter.Key1 == "ScaleModePaper")
                    {
                        // ペーパー文字フラグを取る。
                        scaleModePaper = StringConvert.ToBoolean(parameter.ParamValue);
                        hasScaleModePaper = true;
                    }
                    else if (parameter.Key1 == "StandardScale")
                    {
                        // 基準尺を取る。
                        standardScale = StringConvert.ToDouble(parameter.ParamValue);
                    }
                    else if (parameter.Key1 == "Bold")
                    {
                        format.Bold = StringConvert.ToBoolean(parameter.ParamValue);
                    }
                    else if (parameter.Key1 == "Italic")
                    {
                        format.Italic = StringConvert.ToBoolean(parameter.ParamValue);
                    }
                    else if (parameter.Key1 == "Placement")
                    {
                        style.Placement = StringConvert.ToEnum<Drawing.Text.Alignment>(parameter.ParamValue);
                    }
                    else if (parameter.Key1 == "TextType")
                    {
                        style.Billboard = StringConvert.ToEnum<Primitives.Text.DrawingType>(parameter.ParamValue) == Primitives.Text.DrawingType.Parallel;
                    }
                    else if (parameter.Key1 == "LineVacancy")
                    {
                        format.LineSpace = StringConvert.ToDouble(parameter.ParamValue);
                    }
                    else if (parameter.Key1 == "CharVacancy")
                    {
                        format.Space = StringConvert.ToDouble(parameter.ParamValue);
                    }
                    else if (parameter.Key1 == "VerticalMargin")
                    {
                        format.TopBottomMargin = StringConvert.ToDouble(parameter.ParamValue);
                    }
                    else if (parameter.Key1 == "HorizontalMargin")
                    {
                        format.LeftRightMargin = StringConvert.ToDouble(parameter.ParamValue);
                    }
                    else if (parameter.Key1 == "BaseAlignment")
                    {
                        style.BaseAlignment = StringConvert.ToEnum<Drawing.Text.Alignment>(parameter.ParamValue);
                    }
                    else if (parameter.Key1 == "Background")
                    {
                        style.Background = StringConvert.ToBoolean(parameter.ParamValue);
                    }
                }
            }

            // ペーパー文字フラグ/基準尺を設定する。
            if (hasScaleModePaper && standardScale == -1)
            {
                style.StandardScale = scaleModePaper
                    ? 0
                    : -1;
            }
            else
            {
                style.StandardScale = standardScale;
            }

            // フォーマットスタイル・フォーマットを設定する。
            this.formatPanel.Style = style;
            this.formatPanel.Format = format;
        }

        #endregion

        #region エンティティ

        /// <summary>
        /// エンティティを作る。
        /// </summary>
        /// <param name="selectedPoint">選択座標情報</param>
        /// <param name="isSelectChangedPoint">座標選択時の作成か?</param>
        /// <returns>エンティティ</returns>
        private DbEntities CreateEntities(SelectedPoint selectedPoint, bool isSelectChangedPoint)
        {
            // エンティティリストを作る。
            DbEntities entities = new DbEntities();

            // フロアと部屋のキーペアを取得する。
            RoomSpecificationTextCreateContentPanel.Content[] contents;
            // These are the rooms chosen in the target panel, in that panel's order. With no rooms
            // chosen the loops never run and the method returns an empty collection.
            var keyPairArray = this.targetPanel.GetSelectFloorAndRoom();

            // 内容を設定する。
            contents = this.contentPanel.GetContents();

            // 範囲チェックする。
            if (contentPanel.ClassificationIndex >= 0 && contentPanel.ClassificationIndex < this.Document.RoomSpecificationSettings.Count)
            {
                // 部屋諸元設定を取得する。
                var setting = this.Document.RoomSpecificationSettings[contentPanel.ClassificationIndex];

                // 文字の位置を作る。(Width)
                Point rectOffset = new Point();
                // rectOffset places the text's base point relative to the picked point according
                // to the base alignment. Right alignments use the full rectangle width, the middle
                // column uses half of it, and left alignments use zero. With a width of 20 and
                // Right alignment, X becomes 20; the Y part below works the same way with the
                // height.
                if (this.formatPanel.BaseAlignment == Drawing.Text.Alignment.RightBottom ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.Right ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.RightTop)
                    rectOffset.X = this.drawingPanel.RectangleWidth;
                else if (
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.Bottom ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.Center ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.Top)
                    rectOffset.X = this.drawingPanel.RectangleWidth / 2.0;

                // 矩形の位置を作る。(X)
                Point leftTopRectOffset = new Point();
                // leftTopRectOffset moves from the text's base point to the rectangle's base
                // point. For each of the nine alignments tested, its sum with rectOffset is half
                // the width and minus half the height, so the rectangle stays put while the text
                // moves inside it. With width 20 and height 10, RightTop gives (20, -10) plus
                // (-10, 5), which is (10, -5). Center gives (10, -5) plus (0, 0), the same point.
                // Any other alignment value leaves both offsets at zero.
                if (
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.RightTop ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.Right ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.RightBottom)
                    leftTopRectOffset.X = -this.drawingPanel.RectangleWidth / 2.0;
                else if (
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.LeftTop ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.Left ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.LeftBottom)
                    leftTopRectOffset.X = this.drawingPanel.RectangleWidth / 2.0;

                // 文字の位置を作る。(Height)
                if (
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.Left ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.Center ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.Right)
                    rectOffset.Y = -this.drawingPanel.RectangleHeight / 2.0;
                else if (
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.LeftTop ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.Top ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.RightTop)
                    rectOffset.Y = -this.drawingPanel.RectangleHeight;

                // 矩形の位置を作る。(Y)
                if (
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.LeftBottom ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.Bottom ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.RightBottom)
                    leftTopRectOffset.Y = -this.drawingPanel.RectangleHeight / 2.0;
                else if (
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.LeftTop ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.RightTop ||
                    this.formatPanel.BaseAlignment == Drawing.Text.Alignment.Top)
                    leftTopRectOffset.Y = this.drawingPanel.RectangleHeight / 2.0;

                // フロアと部屋のキーペアごとにエンティティを作る。
                var baseKey = new RoomSpecificationValueKey();
                // baseKey is one object overwritten for every cell. This works because
                // CreateTextEntity copies its fields into the text's string before the next cell
                // changes them. rectOffset is never reset per room, so each room's rows continue
                // the grid where the previous room stopped.
                for (int j = 0; j < keyPairArray.Length; j++)
                {
                    // フロアと部屋を取得する。
                    var keyPair = keyPairArray[j];
                    // Each room gets one row per equipment entry counted for this classification,
                    // floor and room. It always gets at least one row, so a room with no equipment
                    // still gets a line for its room-level values.
                    var roomName = keyPair.Room;
                    var floorName = keyPair.Floor;

                    // 行数を取得する。
                    int rowOfCount = System.Math.Max(this.Document.GetRoomSpecificationEquipmentCount(0, this.contentPanel.Classification, floorName, roomName), 1);

                    // 行ごとにエンティティを作る。
                    for (int i = 0; i < rowOfCount; i++)
                    {
                        // 室名キーを作る。
                        baseKey.Floor = keyPair.Floor;
                        // RowIndex ties every value read in this pass to row i.
                        baseKey.Room = keyPair.Room;
                        baseKey.RowIndex = i;

                        // 開始座標のオフセットを作る。
                        Point offset = new Point();

                        // 内容ごとにエンティティを作る。
                        for (int k = 0; k < contents.Length; k++)
                        {
                            // offset starts at zero for each row, so it measures how far a content
                            // item sits from the start of its row.
                            var content = contents[k];

                            // チェックされている内容のとき
                            if (content.Check)
                            {
                                // 行番号が0か、部屋単位の項目ではないとき
                                var title = content.Title;
                                // Items whose setting is a RoomSpecificationRoomItem are written
                                // only in row 0, so on later rows their cell is left blank. The
                                // offset below still advances for them, which keeps the columns
                                // aligned. A title whose GetItem result is not a room item, null
                                // included, is written in every row.
                                if (typeof(RoomSpecificationRoomItem).IsInstanceOfType(setting.GetItem(title)) == false || i <= 0)
                                {
                                    // 室名キーを作る。
                                    baseKey.Classification = this.contentPanel.Classification;
                                    baseKey.Title = content.Title;
                                    // A null content unit selects the automatic unit; otherwise
                                    // the content's unit is passed as the manual unit.
                                    baseKey.AutoUnit = content.Unit == null;
                                    baseKey.ManualUnit = content.Unit;
                                    var text = this.Document.GetRoomSpecificationValue(baseKey);

                                    // 文字列が空ではないか、空の場合に作成しないが無効な場合
                                    if (!this.drawingPanel.NotCreateEntityWhenTextIsEmpty || !string.IsNullOrEmpty(text))
                                    {
                                        // 文字座標位置を作る。
                                        var textOffset = rectOffset + offset;

                                        // 文字のエンティティを作る。
                                        var textEntity = this.CreateTextEntity(baseKey, text, selectedPoint, textOffset, isSelectChangedPoint);
                                        // When the drawing panel is set to skip empty values, an
                                        // empty cell gets neither text nor rectangle, but its
                                        // position is still used up, so the following cells don't
                                        // shift.
                                        entities.Add(textEntity);

                                        // 矩形が有効の場合
                                        if (content.Rectangle && this.drawingPanel.CreateRectangle)
                                        {
                                            // オフセット座標位置を作る。
                                            var recetangleOffset = rectOffset + offset + leftTopRectOffset;

                                            // 矩形のエンティティを作る。
                                            var entity = this.CreateRectangleEntity(selectedPoint, recetangleOffset);
                                            // A rectangle needs both the content's own Rectangle
                                            // flag and the drawing panel's CreateRectangle. Its
                                            // position adds leftTopRectOffset to the text's
                                            // position.
                                            entities.Add(entity);
                                        }
                                    }
                                }

                                // 左右に書く場合
                                if (this.drawingPanel.Vertical)
                                {
                                    // With Vertical set, the content items of a row run sideways
                                    // by XPitch; otherwise they run downward by YPitch. Only
                                    // checked items advance the offset, so unchecked items leave
                                    // no gap.
                                    offset.X = this.drawingPanel.XPitch + offset.X;
                                }
                                else
                                {
                                    offset.Y = offset.Y - this.drawingPanel.YPitch;
                                }
                            }
                        }

                        // 上下に書く場合
                        if (this.drawingPanel.Vertical)
                        {
                            // After each row the base moves in the other direction: down by YPitch
                            // when items run sideways, and sideways by XPitch otherwise. For
                            // example, with Vertical set, XPitch 30 and YPitch 10, a row's second
                            // item sits 30 to the right of its first, and the next row starts 10
                            // below.
                            rectOffset.Y = rectOffset.Y - this.drawingPanel.YPitch;
                        }
                        else
                        {
                            rectOffset.X = this.drawingPanel.XPitch + rectOffset.X;
                        }
                    }
                }
            }

            // Holds every text and rectangle built. It is empty when the classification index is
            // out of range or when no room and checked content yield a cell.
            return entities;
        }

        /// <summary>
        /// 文字のエンティティを作る。
        /// A text in the format panel's font and style whose string links to one room
        /// specification value (RoomSpecificationText.Value_ and the key's fields joined by
        /// U+001F, the form RoomSpecificationTextEdit reads back), showing text. The offset is
        /// taken along the text's axes from the point, in paper sizes inside a viewport.
        /// </summary>
        /// <param name="key">部屋諸元の値キー</param>
        /// <param name="text">記入する値</param>
        /// <param name="selectedPoint">選択座標情報</param>
        /// <param name="offset">図面上オフセット</param>
        /// <param name="isSelectChangedPoint">座標選択時の作成か?</param>
        /// <returns>文字のエンティティ</returns>
        private DbEntity CreateTextEntity(RoomSpecificationValueKey key, string text, SelectedPoint selectedPoint, Point offset, bool isSelectChangedPoint)
        {
            // Layer and pen values come from the command's layer and design panels, just as they
            // do for the rectangles.
            var entity = (Entities.General.Text)this.CreateEntity(typeof(Entities.General.Text));
            entity.SetCommonMode(selectedPoint.Layout, selectedPoint.Viewport, this.DesignPanel.ModelMode, selectedPoint.BaseFloor);
            entity.LayerID = this.GetLayerID();
            entity.PenColor = this.DesignPanel.Color;
            entity.PenWidth = this.DesignPanel.Width;
            entity.PenPattern = this.DesignPanel.Pattern;

            var format = this.formatPanel.Format;
            var style = this.formatPanel.Style;
            // The format panel is read again on every call, so a change to the panel shows the
            // next time the preview is rebuilt.
            entity.FontName = format.FamilyName;
            entity.Size = format.TextSize;
            entity.FontRatio = format.Magnification;
            entity.Bold = format.Bold;
            entity.Italic = format.Italic;
            entity.CharVacancy = format.Space;
            entity.LineVacancy = format.LineSpace;
            entity.HorizontalMargin = format.LeftRightMargin;
            entity.VerticalMargin = format.TopBottomMargin;
            entity.Placement = style.Placement;
            entity.BaseAlignment = style.BaseAlignment;
            entity.Background = style.Background;
            entity.Lateral = style.Vertical;
            entity.TextType = style.Billboard ? Primitives.Text.DrawingType.Billboard : Primitives.Text.DrawingType.Plane;
            // A negative panel scale is automatic: the inverse of the viewport's scale.
            if (!entity.IsModel)
            {
                // Paper (non-model) text always gets 0, whatever the panel holds.
                entity.StandardScale = 0;
            }
            else if (style.StandardScale >= 0)
            {
                entity.StandardScale = style.StandardScale;
            }
            else if (selectedPoint.Viewport != null && selectedPoint.Viewport.TransformScale != 0)
            {
                // For example, a viewport TransformScale of 0.01 gives 100. Without a viewport, or
                // with a zero TransformScale, the scale falls back to 1 instead of dividing by
                // zero.
                entity.StandardScale = 1 / selectedPoint.Viewport.TransformScale;
            }
            else
            {
                entity.StandardScale = 1;
            }

            // The fields always go in this order. The manual unit is appended as a seventh field
            // only when the automatic unit is off and a unit is given, so a key with AutoUnit true
            // has six fields.
            var fields = new List<string> { key.Classification, key.Floor, key.Room, key.Title, key.RowIndex.ToString(), key.AutoUnit.ToString() };
            if (!key.AutoUnit && !string.IsNullOrEmpty(key.ManualUnit))
            {
                fields.Add(key.ManualUnit);
            }
            // When GetRoomSpecificationEntity returns null, null is passed in place of its ID.
            var roomSpecification = this.GetRoomSpecificationEntity();
            entity.StringFormat = StringConvert.JoinStringFormat(null,
                roomSpecification != null ? roomSpecification.ID.ToString() : null,
                "RoomSpecificationText.Value_" + string.Join("\u001F", fields), null, text ?? string.Empty);

            entity.Normal = selectedPoint.Normal;
            entity.Vector = selectedPoint.Vector;
            entity.Angle = style.Angle;
            if (selectedPoint.Viewport != null)
            {
                // For example, with a viewport Scale of 0.01, an X offset of 5 becomes 500 along
                // Vector.
                offset /= selectedPoint.Viewport.Scale;
            }
            // The second axis is the cross product of Normal and Vector, so offset.X runs along
            // Vector and offset.Y runs along the axis perpendicular to it in the text's plane.
            Point yVector = Point.Cross(selectedPoint.Normal, selectedPoint.Vector);
            entity.BasePoint = selectedPoint.Point + selectedPoint.Vector * offset.X + yVector * offset.Y;
            return entity;
        }

        /// <summary>
        /// 矩形のエンティティを作る。
        /// </summary>
        /// <param name="selectedPoint">選択座標情報</param>
        /// <param name="offset">図面上オフセット</param>
        /// <returns>矩形のエンティティ</returns>
        private DbEntity CreateRectangleEntity(SelectedPoint selectedPoint, Point offset)
        {
            // 矩形を作る。
            var rectangle = (Entities.General.Rectangle)this.CreateEntity(typeof(Entities.General.Rectangle));
            // The rectangle shares the layer, pen and mode settings of the text in the same cell.
            rectangle.SetCommonMode(selectedPoint.Layout, selectedPoint.Viewport, this.DesignPanel.ModelMode, selectedPoint.BaseFloor);
            rectangle.LayerID = this.GetLayerID();
            rectangle.PenColor = this.DesignPanel.Color;
            rectangle.PenWidth = this.DesignPanel.Width;
            rectangle.PenPattern = this.DesignPanel.Pattern;

            // 矩形の座標を作る。
            rectangle.Normal = selectedPoint.Normal;
            rectangle.Vector = selectedPoint.Vector;
            if (selectedPoint.Viewport != null)
            {
                // Inside a viewport, the panel's width, height and offset are all divided by the
                // viewport scale. This is the same conversion the text's offset gets, so each
                // rectangle stays aligned with its text.
                rectangle.Width = this.drawingPanel.RectangleWidth / selectedPoint.Viewport.Scale;
                rectangle.Height = this.drawingPanel.RectangleHeight / selectedPoint.Viewport.Scale;
                offset /= selectedPoint.Viewport.Scale;
            }
            else
            {
                rectangle.Width = this.drawingPanel.RectangleWidth;
                rectangle.Height = this.drawingPanel.RectangleHeight;
            }

            // 点のオフセットを計算する。
            Point yoffset = rectangle.YVector * offset.Y;
            // The offset is applied from the picked point along the rectangle's Vector and
            // YVector. Because of the alignment sums in CreateEntities, this base point lies half
            // a width and half a height from the start of the cell.
            Point xoffset = rectangle.Vector * offset.X;

            // 点を作る。
            Point point = selectedPoint.Point + xoffset + yoffset;
            rectangle.BasePoint = point;
            return rectangle;
        }

        #endregion
    }
}
