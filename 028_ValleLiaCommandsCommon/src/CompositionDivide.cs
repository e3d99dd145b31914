/*
 * Breaks composite lines, composite points and composite faces (Lines, Points, Faces) into single
 * line, point and face entities. If entities were already selected when the command launched,
 * OnStart passes that selection to OnSelectChangedEntity, which divides it at once and ends the
 * command. Otherwise a panel is shown and the user either picks entities or chooses the whole
 * drawing, then presses the start button or Enter. Every path funnels into
 * EntityCompositionDivide, which creates the pieces, copies attributes from the source, deletes
 * the source and reports counts. OnInitialize must run before the other handlers because it
 * creates the panel and stores the selection they all share.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Primitives;
using ValleLia.Tools;
using static ValleLia.Application;
using System;
using System.Linq;
using Face = ValleLia.Entities.General.Face;
using Faces = ValleLia.Entities.General.Faces;
using Line = ValleLia.Entities.General.Line;
using Lines = ValleLia.Entities.General.Lines;
using Point = ValleLia.Entities.General.Point;
using Points = ValleLia.Entities.General.Points;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// 複合線・複合点・複合面の分解を行うコマンド
    /// </summary>
    public class CompositionDivide : Command
    {
        /// <summary>
        /// Created in OnInitialize even when it is never shown, so later calls to IsAll and
        /// SetButtonEnable always have an instance.
        /// </summary>
        private CompositionDividePanel panel;
        /// <summary>
        /// The selection handed to OnInitialize; every handler reads and clears this same object.
        /// </summary>
        private SelectEntity? cmdSelectEntity;

        /// <summary>
        /// 複合線・複合点・複合面の分解を行うコマンド のコンストラクタ
        /// </summary>
        public CompositionDivide()
        {

        }

        /// <summary>
        /// コマンド状態の設定をする
        /// </summary>
        /// <param name="selectEntity">選択エンティティ</param>
        /// <param name="status">状態(モード)</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // 未選択の場合は有効にする
            status.Enabled = (selectEntity.Count == 0) ? true : false;

            // 複合線または複合点または面の場合は有効にする
            foreach (DbEntity e in selectEntity.GetEntities().Values)
            {
                // Exact type comparison: a selection holding only single Line, Point or Face
                // entities leaves the command disabled, while an empty selection keeps it enabled.
                if (e.GetType() == typeof(Lines))
                {
                    status.Enabled = true;
                    break;
                }
                else if (e.GetType() == typeof(Points))
                {
                    status.Enabled = true;
                    break;
                }
                else if (e.GetType() == typeof(Faces))
                {
                    status.Enabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 初期化イベント
        /// </summary>
        /// <param name="cmd">選択メニューのコマンド</param>
        /// <param name="args">選択メニューのコマンドの引数</param>
        public override Boolean OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
        {
            // True means the command launched with a pre-selection, which switches it to the
            // immediate-run mode handled in OnSelectChangedEntity.
            ObjectStart = selectEntity.Count > 0;

            cmdSelectEntity = selectEntity;

            this.panel = new CompositionDividePanel();

            // In immediate-run mode the panel is never added, because the command ends before any
            // user input.
            if (!ObjectStart)
            {
                // 複数選択枠
                AddPanel(panel, 20);
            }

            return true;
        }

        /// <summary>
        /// 開始イベント
        /// </summary>
        public override void OnStart()
        {
            // 入力毎のイベントを設定
            this.panel.ButtonStartClick += new System.EventHandler(this.OnButtonStartClick!);

            // Calling the handler directly means that with a pre-selection the division and
            // CommandEnd happen inside OnStart itself.
            SelectItem = cmdSelectEntity;
            OnSelectChangedEntity();

            panel.RadioButtonCheckedChanged += new System.EventHandler(OnRadioButtonCheckedChanged!);
            // Runs the handler once with null arguments, which it ignores, so the operation
            // message matches the radio button's initial state.
            OnRadioButtonCheckedChanged(null!, null!);
        }

        /// <summary>
        /// 終了イベント
        /// </summary>
        public override void OnEnd()
        {
            // Drops the selection and discards any updates that were not flushed.
            cmdSelectEntity!.Clear();

            CancelUpdateEntities();
        }

        /// <summary>
        /// モード状態(2D、3D等)が変更のイベント
        /// </summary>
        public override void OnModeChanged()
        {
            // 選択を解除して更新を取り消す
            cmdSelectEntity!.Clear();
            // A mode change abandons the current work rather than carrying it into the new mode.
            CancelUpdateEntities();
        }

        /// <summary>
        /// 選択エンティティ情報が変更のイベント
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // Discards pending updates first so each selection change starts from an empty update
            // set.
            CancelUpdateEntities();

            // コマンドボタンの有効/無効を設定
            panel.SetButtonEnable(0 < cmdSelectEntity!.Count);

            // 複合線・複合点・複合面が選択された場合
            if (ObjectStart && 0 < cmdSelectEntity!.Count)
            {
                // 複合線・複合点・複合面を分解する
                DbEntities dbEntities = cmdSelectEntity!.GetEntities();
                // Only the pre-selection mode divides here; in panel mode a selection change just
                // toggles the start button.
                EntityCompositionDivide(dbEntities);
                cmdSelectEntity!.Clear();

                // Flushing commits the division as one step; OnBack later relies on FlushCount to
                // decide whether Undo has something to revert.
                FlushUpdateEntities();
                SetRedrawRubber();

                CommandEnd();
            }
        }

        /// <summary>
        /// コンテキストメニューを表示するイベント
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {

        }

        /// <summary>
        /// コンテキストメニュー選択イベント
        /// </summary>
        public void ClickContextMenuItem(System.Object sender, System.EventArgs e)
        {
            // Reuses the start-button logic; OnButtonStartClick ignores both arguments, so null is
            // harmless.
            OnButtonStartClick(this, null!);
        }

        /// <summary>
        /// Enterキーを押したイベント
        /// </summary>
        public override void OnEnter()
        {
            // In whole-drawing mode the radio handler has cleared the selection, so Enter ends the
            // command unless the user selects something afterwards.
            if (cmdSelectEntity!.Count == 0)
            {
                CommandEnd();
            }
            else
            {
                OnButtonStartClick(this, null!);
            }
        }

        /// <summary>
        /// Enterキーイベントコマンド状態の設定をする
        /// </summary>
        /// <param name="status">状態(モード)</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// BSキーイベント
        /// </summary>
        public override void OnBack()
        {
            // このコマンドで作成した図形がある場合は図形を消し取り
            if (FlushCount > 0)
            {
                // Reverts the most recent flushed division; once nothing has been flushed,
                // Backspace ends the command instead.
                Undo();
            }
            // 図形がない場合はコマンド終了
            else
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// BSキーイベントコマンド状態の設定をする
        /// </summary>
        /// <param name="status">状態(モード)</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// エンティティ選択イベント
        /// </summary>
        /// <param name="entity">選択対象の図形エンティティ</param>
        public override Boolean OnSelectingEntity(DbEntity entity)
        {

            // Only the three composite types can be picked; single Line, Point and Face entities
            // are rejected by exact type.
            if (entity.GetType() == typeof(Lines))
            {
                return true;
            }
            else if (entity.GetType() == typeof(Points))
            {
                return true;
            }
            else if (entity.GetType() == typeof(Faces))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 開始ボタンがクリックされたイベント
        /// </summary>
        public void OnButtonStartClick(System.Object sender, System.EventArgs e)
        {
            DbEntities dbEntities;
            // 全ての複合線・複合点・複合面
            if (panel.IsAll)
            {
                // FindEntities is called without a filter, but the division loop skips anything
                // that is not a composite, so those entities are left untouched.
                dbEntities = FindEntities();
            }
            else
            {
                dbEntities = cmdSelectEntity!.GetEntities();
            }
            EntityCompositionDivide(dbEntities);
            cmdSelectEntity!.Clear();

            FlushUpdateEntities();
            SetRedrawRubber();

            // 図面全体の場合は終了する
            if (ObjectStart || panel.IsAll)
            {
                // In selection mode the command stays open so the user can pick and divide again.
                CommandEnd();
            }
        }

        /// <summary>
        /// ラジオボタンのチェック状態変更のイベント
        /// </summary>
        public void OnRadioButtonCheckedChanged(System.Object sender, System.EventArgs e)
        {
            if (panel.IsAll)
            {
                // Clears any picked entities so the start button works on the whole drawing only.
                cmdSelectEntity!.Clear();

                OperationMessage = "[開始する]ボタンを押して､図面全体の複合線・複合点・複合面を分解します";
            }
            else
            {
                OperationMessage = "複合線・複合点・複合面を選択し､[開始する]ボタンを押します。選択した複合線・複合点・複合面を分解します";
            }
        }

        /// <summary>
        /// 複合線・複合点・複合面の分解する
        /// </summary>
        public void EntityCompositionDivide(DbEntities dbEntities)
        {
            String message = "複合図形の分解";
            // Progress runs from 0 to the entity count in steps of 1; when PerformStep returns
            // true the loop stops, and entities divided before that point stay divided.
            ProgressBar.Start(true, message, 0, dbEntities.Count, 1, 100);

            // These count source composites; the three counters below count the single entities
            // created from them.
            int compositionLineCount = 0;
            int compositionPointCount = 0;
            int compositionFaceCount = 0;

            int LineCount = 0;
            int PointCount = 0;
            int FaceCount = 0;

            foreach (DbEntity e in dbEntities.Values)
            {
                if (ProgressBar.PerformStep())
                {
                    break;
                }

                PrimitiveList? primitiveList = null;
                // The null-forgiving dereference below relies on each of Lines, Points and Faces
                // also being a CommonEntity.
                CommonEntity? entityCommon = e as CommonEntity;
                Lines? entityLines = e as Lines;
                Points? entityPoints = e as Points;
                Faces? entityFaces = e as Faces;
                if (entityLines != null)
                {
                    primitiveList = entityLines.CreatePrimitiveList();
                    compositionLineCount++;
                }
                else if (entityPoints != null)
                {
                    primitiveList = entityPoints.CreatePrimitiveList();
                    compositionPointCount++;
                }
                else if (entityFaces != null)
                {
                    primitiveList = entityFaces.CreatePrimitiveList();
                    compositionFaceCount++;
                }

                if (primitiveList != null)
                {
                    UInt32 uID = entityCommon!.GroupID;
                    // A GroupID of 0 means no group, so a new ID is fetched; for example, four
                    // pieces from an ungrouped composite all share one new ID, while pieces from a
                    // composite with GroupID 7 all get 7.
                    if (uID == 0)
                    {
                        uID = GetNewGroupID();
                    }

                    foreach (Primitive primitive in primitiveList)
                    {
                        // One primitive may yield several entities; only CommonEntity results are
                        // counted and given the source's attributes.
                        foreach (DbEntity dbEntity in CreateEntitiesPrimitiveBase(primitive).Values)
                        {
                            CommonEntity? entity = dbEntity as CommonEntity;

                            if (entity != null)
                            {
                                if (entity.GetType() == typeof(Line))
                                {
                                    LineCount++;
                                }
                                else if (entity.GetType() == typeof(Point))
                                {
                                    PointCount++;
                                }
                                else if (entity.GetType() == typeof(Face))
                                {
                                    FaceCount++;
                                }

                                // Copies grouping, layer, layout, pen, hatch, paint, colour and
                                // base floor so the pieces look and sort like the composite they
                                // came from.
                                entity.GroupID = uID;
                                entity.ViewportName = entityCommon.ViewportName;
                                entity.LayerID = entityCommon.LayerID;
                                entity.LayoutID = entityCommon.LayoutID;
                                entity.PenColor = entityCommon.PenColor;
                                entity.PenWidth = entityCommon.PenWidth;
                                entity.PenPattern = entityCommon.PenPattern;
                                entity.HatchStyle = entityCommon.HatchStyle;
                                entity.HatchPitch = entityCommon.HatchPitch;
                                entity.HatchWidth = entityCommon.HatchWidth;
                                entity.Paint = entityCommon.Paint;
                                entity.CGColor = entityCommon.CGColor;
                                entity.BaseFloor = entityCommon.BaseFloor;

                                // The point type is carried over only when the source was a
                                // composite point.
                                if (entity.GetType() == typeof(Point))
                                {
                                    Point? point = entity as Point;
                                    if (point != null)
                                    {
                                        if (entityPoints != null)
                                        {
                                            point.Type = entityPoints!.Type;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The source is deleted only after all of its pieces exist; entities that are
                    // not composites never reach this line.
                    e.Delete();
                }
            }

            var str = "";
            Boolean isWarning = false;
            // When no composite was found the report becomes a warning.
            if (compositionLineCount == 0 && compositionPointCount == 0 && compositionFaceCount == 0)
            {
                isWarning = true;
                str += "複合図形の分解ができませんでした\n";
                str += "複合線・複合点・複合面がみつかりませんでした。";
            }
            else
            {
                str += "複合図形の分解をしました\n";
                // The "#,0" format groups thousands, so 1234 composites print as "1,234" under a
                // culture that uses comma separators.
                str += $"・複合線( {compositionLineCount:#,0}個 ) -> 線( {LineCount:#,0}個 )\n";
                str += $"・複合点( {compositionPointCount:#,0}個 ) -> 点( {PointCount:#,0}個 )\n";
                str += $"・複合面( {compositionFaceCount:#,0}個 ) -> 面( {FaceCount:#,0}個 )\n";
            }

            // Blank lines before and after keep the report separate in the message log.
            Message.Information("\n ");
            Message.Information($"{str}");
            Message.Information("\n ");
            // A message box appears only in whole-drawing mode; selection and pre-selection runs
            // report only to the message log.
            if (panel.IsAll)
            {
                if (isWarning)
                {
                    MessageBox.ShowWarning(str, "複合図形の分解");
                }
                else
                {
                    MessageBox.ShowInformation(str, "複合図形の分解");
                }
            }
            // Also reached after a cancelled loop, so the progress bar is always closed.
            ProgressBar.End();
        }
    }
}
