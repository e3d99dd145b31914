/*
 * Places stem parts in the drawing. The user picks a part in the stem panel, its drawing files and
 * data are loaded into a parts item, and each pick of one or two points previews and then commits
 * Stem entities at a single point, along a line or over a rectangular grid. StemPartsChanged
 * builds the item through CreateParts, CreatePartsPicture and CreatePartsData, and it stores the
 * part name that CreateEntity needs before it places anything. OnMovePoint rebuilds the preview as
 * the cursor moves, and OnSelectChangedPoint commits through FlushUpdateEntities once enough
 * points are fixed. When a parts code is requested, a commit switches SelectItem from selectPoint
 * to selectPartsCodePoint so that a linked machine number is placed next; control then returns to
 * part placement. Orientation, scale and height come from the side panels and context controls,
 * through fields that CreateEntity reads.
 */
using ValleLia.Commands.Parts;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using CustomPatterns = ValleLia.Entities.Drawing.CustomPatterns;
using Rectangle = ValleLia.Primitives.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 部材を配置します。
    /// </summary>
    public partial class StemCreate : DWGdirect.Import
    {
        /// <summary>
        /// Copied from the alignment panel on each change. OnSelectChangedPoint commits after one
        /// point only when this is Single, and OnEnter forces Single before it commits.
        /// </summary>
        private SpotPartsAlignmentPanel.SpotTypes spotType;
        private StemCreatePanel panel;
        private SpotPartsHeightPanel heightPanel;
        private SpotPartsAlignmentPanel alignmentPanel;
        private SpotPartsPartsCodePanel partsCodePanel;
        private SpotPartsRotateControl contextControlRotate;
        private SpotPartsHeightControl contextControlHeight;
        private SpotPartsPartsCodeControl contextControlPartsCode;
        private SelectPoint selectPoint;
        private Point lastPoint;
        private SelectedPoint tempItemBak;
        /// <summary>
        /// Preview primitives gathered during a move: cross marks at placed points and the grid
        /// outline. It is cleared after each commit, on leaving the point and when the dialog is
        /// cancelled.
        /// </summary>
        private RubberOfPrimitive rubberItem;
        private StemTable table;
        private StemConnectPurpose connectTable;
        /// <summary>
        /// Set to "" when the command starts and to the result of CreateParts on each part change.
        /// While it is null or empty, CreateEntity places nothing.
        /// </summary>
        private string partsName;
        /// <summary>
        /// The item built by CreateParts. CreateEntity clones its PartsID into each new Stem.
        /// </summary>
        private PartsItem partsItem;
        private bool commandStarted;
        private int treatingMethodBak;
        /// <summary>
        /// Orientation applied to every placed Stem, together with isXReverse and isScale.
        /// ResetMatrix returns it to identity with no mirror and no scale, and the rotation context
        /// control sets it.
        /// </summary>
        private Matrix planeMatrix;
        private bool isXReverse;
        private bool isScale;
        /// <summary>
        /// Loaded from a stored parameter with 2.0 as the default and saved back on each rotation
        /// click. It is only applied while isScale is true.
        /// </summary>
        private double valueScale;
        /// <summary>
        /// The last Stem created in the current preview or commit. Each further point in the same
        /// pass creates a copy of it. It is dropped on leaving the point and on Back.
        /// </summary>
        private Stem stemEntity;
        /// <summary>
        /// The FlushCount recorded after the dialog or a part change. OnBack compares it with
        /// FlushCount to tell whether anything has been committed since.
        /// </summary>
        private int lastFlushCount;
        private MachineNumberLinked machineNumberEntity;
        /// <summary>
        /// IDs of the Stems created in one pass while parts codes are on. SetLinkMachineNumber
        /// receives the whole list, so the machine number links to every Stem of the layout.
        /// </summary>
        private List<uint> machineNumberLinkedList;
        private SelectPoint selectPartsCodePoint;
        private SelectedPoint machineNumberSelectedPoint;
        private SelectedPoint selectedPartsCodePoint;
        /// <summary>
        /// True only while OnEventPartsCodeCreateChanged re-runs OnSelectChangedPoint, so that the
        /// zero-point case keeps the rubber and the base point.
        /// </summary>
        private bool isChangingCheckPlaceMachineNumberLinked;

        /// <summary>
        /// 生成を初期化します。
        /// </summary>
        public StemCreate()
        {
        }

        /// <summary>
        /// 直線上に配置するサンプルです。
        /// </summary>
        /// <param name="over"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="selPoint"></param>
        private void CreateEntityBaseLine(bool over, Point p1, Point p2, SelectedPoint selPoint)
        {
            double pitch;
            int count;
            int index;
            double half;
            double dist;

            dist = p1.Distance(p2);

            pitch = 0.0;
            half = 0.0;
            // Points are laid from p1 toward p2. In Count mode with count 4 and dist 300, the
            // plain case gives pitch 100 and points at 0, 100, 200 and 300. Equalizing gives pitch
            // 75 and half 37.5, so the points fall at 37.5, 112.5, 187.5 and 262.5, leaving half a
            // pitch free at each end.
            if (alignmentPanel.StartType == SpotPartsAlignmentPanel.StartTypes.Count)
            {
                count = alignmentPanel.CountL;
                // With over, the pitch is the whole distance. CountL 2 places points at p1 and p2,
                // and any further points continue past p2 at the same spacing.
                if (over)
                {
                    pitch = dist;
                }
                else if (alignmentPanel.Equalizing)
                {
                    pitch = dist / count;
                    half = pitch * 0.5;
                }
                else
                {
                    // A count of one without equalizing leaves pitch at 0. The near-zero check
                    // below turns that into a single point at p1.
                    if (count > 1)
                    {
                        pitch = dist / (count - 1);
                    }
                }
            }
            else
            {
                // Pitch mode derives the count from the distance. Pitch 100 over 250 gives
                // (int)2.5 = 2, then 3 points at 0, 100 and 200. With Equalizing, half is 50 and
                // (int)(200/100) = 2, then 3 points at 50, 150 and 250.
                pitch = alignmentPanel.PitchL;
                if (alignmentPanel.Equalizing)
                {
                    half = pitch * 0.5;
                    count = (int)((dist - half) / pitch);
                }
                else
                {
                    count = (int)(dist / pitch);
                }
                // The increment counts the starting point as well as the whole pitches that fit.
                count++;
            }

            // A near-zero pitch, as from p1 equal to p2 or a one-point count, collapses the layout
            // to one point at p1 with no offset.
            if (Calc.IsNearZero(pitch))
            {
                count = 1;
                pitch = 0.0;
                half = 0.0;
            }

            Point angle;
            Matrix planeMtx;
            Point offsetX;

            Point lineVec = p2 - p1;
            angle = lineVec.UnitVector();
            index = 0;
            if (0 < count)
            {
                // At most 30 points are created however large count is. The loop breaks earlier
                // once index reaches count.
                while (index < 30)
                {
                    offsetX = angle * (index * pitch + half);

                    Point p = p1 + offsetX;
                    // Each point is rounded by BasePointRound and placed with a plane matrix built
                    // from the picked point's normal and vector, the same for every point.
                    planeMtx = Matrix.FromPlane(selPoint.Normal, selPoint.Vector);
                    Point basePoint = Point.BasePointRound(p);
                    CreateEntity(basePoint, selPoint.Viewport, planeMtx);

                    index++;
                    if (index >= count)
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配置レイアウトを長方形枠のサンプルです。
        /// </summary>
        /// <param name="over"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="selPoint"></param>
        private void CreateEntityBaseRectangle(bool over, Point p1, Point p2, SelectedPoint selPoint)
        {
            double pitchW;
            double pitchH;
            int countW;
            int countH;
            int index1;
            int index2;
            double xHalfW;
            double xHalfH;
            Rectangle rectangle;

            // Both corners are taken into the picked plane's coordinates, so width and height are
            // measured along the plane's axes. Both corners get p2's plane Z, so only the in-plane
            // X and Y differences count.
            Matrix planeMtx = Matrix.ToPlane(selPoint.Normal, selPoint.Vector);

            Point pw1 = p1 * planeMtx;
            Point pw2 = p2 * planeMtx;
            pw1.Z = (p2 * planeMtx).Z;
            pw2.Z = (p2 * planeMtx).Z;

            double x1, x2, width, y1, y2, height;
            x1 = pw1.X;
            x2 = pw2.X;
            width = System.Math.Abs(x1 - x2);
            y1 = pw1.Y;
            y2 = pw2.Y;
            height = System.Math.Abs(y1 - y2);

            pitchW = 0.0;
            pitchH = 0.0;
            xHalfH = 0.0;
            xHalfW = 0.0;
            // Count mode works as in CreateEntityBaseLine, but separately for CountW over the
            // width and CountH over the height. With over, both pitches become the full width and
            // height, so each count steps from p1 at that spacing.
            if (alignmentPanel.StartType == SpotPartsAlignmentPanel.StartTypes.Count)
            {
                countW = alignmentPanel.CountW;
                if (over)
                {
                    pitchW = width;
                    pitchH = height;
                }
                else if (alignmentPanel.Equalizing)
                {
                    pitchW = width / countW;
                    xHalfW = pitchW * 0.5;
                }
                else
                {
                    if (countW > 1)
                    {
                        pitchW = width / (countW - 1);
                    }
                }
                countH = alignmentPanel.CountH;
                if (over)
                {
                    pitchW = width;
                    pitchH = height;
                }
                else if (alignmentPanel.Equalizing)
                {
                    pitchH = height / countH;
                    xHalfH = pitchH * 0.5;
                }
                else
                {
                    if (countH > 1)
                    {
                        pitchH = height / (countH - 1);
                    }
                }
            }
            else
            {
                // In pitch mode, PitchW 100 over a width of 250 gives 3 columns at 0, 100 and 200,
                // or with Equalizing 3 columns at 50, 150 and 250. Rows are derived the same way
                // from PitchH and the height.
                pitchW = alignmentPanel.PitchW;
                if (alignmentPanel.Equalizing)
                {
                    xHalfW = pitchW * 0.5;
                    countW = (int)((width - xHalfW) / pitchW);
                }
                else
                {
                    countW = (int)(width / pitchW);
                }

                countW++;
                pitchH = alignmentPanel.PitchH;
                if (alignmentPanel.Equalizing)
                {
                    xHalfH = pitchH * 0.5;
                    countH = (int)((height - xHalfH) / pitchH);
                }
                else
                {
                    countH = (int)(height / pitchH);
                }

                countH++;
            }

            // Each direction collapses independently. A rectangle of zero height still yields a
            // single row of points across the width.
            if (Calc.IsNearZero(pitchW))
            {
                countW = 1;
                pitchW = 0.0;
                xHalfW = 0.0;
            }

            if (Calc.IsNearZero(pitchH))
            {
                countH = 1;
                pitchH = 0.0;
                xHalfH = 0.0;
            }

            Point angleW;
            Point angleH;
            Point offsetW;
            Point offsetH;
            // Width steps follow the picked vector, and height steps follow Cross(Vector, Normal).
            // angleW is negated when p1 lies on the +X side of p2, and angleH when y1 < y2, so the
            // grid's direction depends on which corner was picked first.
            angleW = selPoint.Vector;
            angleH = Point.Cross(selPoint.Vector, selPoint.Normal);
            if (x1 > x2)
            {
                angleW *= -1;
            }

            if (y1 < y2)
            {
                angleH *= -1;
            }

            index1 = 0;
            if (0 < countW)
            {
                // Columns are the outer loop and rows the inner one, each capped at 30, so the
                // grid holds at most 900 points. A 3 by 2 grid creates 6 Stems.
                while (index1 < 30)
                {
                    index2 = 0;
                    if (0 < countH)
                    {
                        while (index2 < 30)
                        {
                            offsetH = angleH * (index2 * pitchH + xHalfH);
                            offsetW = angleW * (index1 * pitchW + xHalfW);

                            Point p = p1 + offsetW + offsetH;
                            planeMtx = Matrix.FromPlane(selPoint.Normal, selPoint.Vector);
                            Point basePoint = Point.BasePointRound(p);
                            CreateEntity(basePoint, selPoint.Viewport, planeMtx);

                            index2++;
                            if (index2 >= countH)
                            {
                                break;
                            }
                        }
                    }

                    index1++;
                    if (index1 >= countW)
                    {
                        break;
                    }
                }
            }

            // After the grid points, a rectangle primitive is added to the rubber to show the
            // picked extent. It has the measured width and height, is centred on the midpoint of
            // p1 and p2, and is oriented by the picked normal and vector.
            rectangle = new Rectangle();
            rectangle.PenColor = 7;
            rectangle.PenPattern = 2;
            rectangle.PenWidth = 1;
            rectangle.Shape.Normal = selPoint.Normal;
            rectangle.Shape.Vector = selPoint.Vector;
            rectangle.Shape.Width = width;
            rectangle.Shape.Height = height;
            Point center = (p1 + p2) * 0.5;
            rectangle.Shape.Center = center;
            rubberItem.Add(rectangle);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds a cross mark at the given point to the rubber. CreateEntity calls this once for
        /// each placed point.
        /// </summary>
        private void AddRubberPoint(Point p1)
        {
            Primitives.Point pt = new Primitives.Point();
            pt.PenColor = 7;
            pt.PenPattern = 1;
            pt.PenWidth = 1;
            pt.Type = ValleLia.Drawing.PointMark.Type.Cross;
            pt.Location = p1;
            rubberItem.Add(pt);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds a line primitive from p1 to p2 to the rubber preview.
        /// </summary>
        private void AddRubberLine(Point p1, Point p2)
        {
            Primitives.Line ln = new Primitives.Line();
            ln.PenColor = 7;
            ln.PenPattern = 2;
            ln.PenWidth = 1;
            ln.Shape.S = p1;
            ln.Shape.E = p2;
            rubberItem.Add(ln);
            GC.KeepAlive(this);
        }

        private void OnPanelChanged(object @object, EventArgs args)
        {
            // Redraws the preview after a panel change by replaying OnMovePoint with the stored
            // point of whichever selector is active. Nothing happens before selectPoint exists.
            if (selectPoint != null)
            {
                if (SelectItem == selectPoint)
                {
                    OnMovePoint(tempItemBak);
                }
                else if (SelectItem == selectPartsCodePoint)
                {
                    OnMovePoint(selectedPartsCodePoint);
                }
            }
        }

        private void OnAlignmentPanelChanged(object @object, EventArgs args)
        {
            // Re-running OnSelectChangedPoint means that a switch to Single with one point already
            // fixed commits at once.
            spotType = alignmentPanel.SpotType;
            if (selectPoint != null)
            {
                OnSelectChangedPoint();
            }
        }

        private void ContextRotateClick(object sender, EventArgs e)
        {
            double v;
            string k;
            // Copies the control's matrix, mirror flag and scale into the fields CreateEntity
            // reads. It saves the scale under the same key that OnInitialize reads, then refreshes
            // the preview.
            planeMatrix = contextControlRotate.PlaneMatrix;
            isXReverse = contextControlRotate.IsXReverse;
            isScale = contextControlRotate.IsScale;
            v = contextControlRotate.Scale;
            valueScale = v;
            k = "Cmd.Parts.SpotPartsCreate.PartsScale";
            Application.Parameters.set_Double(k, v);
            OnPanelChanged(this, null);
        }

        private void ContextHeightChanged(object sender, EventArgs e)
        {
            // Mirrors the context height control into heightPanel. Unlike the rotation and
            // parts-code handlers, it does not call OnPanelChanged to refresh the preview.
            heightPanel.FloorHeight = contextControlHeight.FloorHeight;
            heightPanel.FloorName = contextControlHeight.FloorName;
            heightPanel.IsAutoHeight = contextControlHeight.IsAutoHeight;
            heightPanel.AlignmentHeight = contextControlHeight.AlignmentHeight;
            GC.KeepAlive(this);
        }

        private void ContextPartsCodeChanged(object sender, EventArgs e)
        {
            // Copies the context code settings into partsCodePanel, then refreshes the preview so
            // the new code reaches the previewed Stems.
            partsCodePanel.IsCreatePartsCode = contextControlPartsCode.IsCreatePartsCode;
            partsCodePanel.PartsCode = contextControlPartsCode.PartsCode;
            partsCodePanel.PartsSubCode = contextControlPartsCode.PartsSubCode;
            OnPanelChanged(this, null);
        }

        private void ShowDialog()
        {
            // When the part dialog returns false, the command ends and the points, the rubber and
            // the message stock are cleared. In either case the orientation is reset and
            // FlushCount is recorded, so a later Back with nothing committed reopens the dialog.
            if (!panel.OpenSelectDialog())
            {
                CommandEnd();
                selectPoint.Clear();
                rubberItem.Clear();
                Application.Message.Stock.Flush();
            }

            ResetMatrix();
            lastFlushCount = FlushCount;
        }

        private void ResetMatrix()
        {
            // Identity orientation with no mirror and no scale. valueScale is kept, so turning
            // scale back on reuses the last value.
            Matrix mtx = Matrix.Identity;
            planeMatrix = mtx;
            isXReverse = false;
            isScale = false;
        }

        private void ChangePlacementMachineNumberLinkedMode()
        {
            // Runs after a commit when parts codes are on. The cursor moves to the number
            // position, and the number selector's base point becomes the committed Stem's median
            // point in the viewport of the last picked point.
            MoveCursorPositionToMachineNumberLinked(machineNumberSelectedPoint, machineNumberEntity);
            if (stemEntity != null && selectPoint != null && selectPoint.Count > 0)
            {
                int index = selectPoint.Count - 1;
                Viewport vp = selectPoint[index].Viewport;
                Point vector = vp.Vector;
                Point normal = vp.Normal;
                Point medianPoint = stemEntity.GetMedianPoint(vp, normal, vector);
                selectPartsCodePoint.SetBasePoint(medianPoint);
            }
            OperationMessage = "機器番号を配置する位置を指定します。";
            SelectItem = selectPartsCodePoint;
        }

        private void CreateMachineNumberLinked(SelectedPoint tempItem)
        {
            // Builds a machine-number entity at the point for the base Stem. The boolean passed is
            // true only while the number selector is active. A null result sends any collected
            // errors to the message stock and leaves machineNumberEntity unchanged. On success,
            // the number is linked to every ID in machineNumberLinkedList with the panel's code
            // and sub-code.
            if (tempItem != null)
            {
                StringCollection error = new StringCollection();
                Entities.Facility.FacilityEntity entity = GetBaseEntityForMachineNumberLinkedCreate();
                MachineNumberLinked linked = CreateMachineNumberLinked(tempItem, true, partsCodePanel.PartsCode, entity, SelectItem == selectPartsCodePoint, error);
                if (linked == null)
                {
                    if (error.Count > 0)
                    {
                        Application.Message.Stock.Error(error);
                    }

                    GC.KeepAlive(this);
                    return;
                }

                machineNumberEntity = linked;
                SetLinkMachineNumber(machineNumberEntity, machineNumberLinkedList, partsCodePanel.PartsCode, partsCodePanel.PartsSubCode);
                GC.KeepAlive(this);
            }
        }

        private Stem GetBaseEntityForMachineNumberLinkedCreate()
        {
            // Prefers the Stem from the current pass. Otherwise it resolves one from the linked ID
            // list, and a result that is not a Stem yields null.
            return stemEntity ?? GetBaseEntityForMachineNumberLinkedCreate(machineNumberLinkedList) as Stem;
        }

        private void OnMoveSelectMachineNumberLinkedPoint(SelectedPoint tempItem)
        {
            if (tempItem == null)
            {
                return;
            }

            // A copy of the point is kept because OnPanelChanged replays it later. The machine
            // number is then previewed at the point.
            selectedPartsCodePoint = new SelectedPoint();
            selectedPartsCodePoint.Copy(tempItem);
            CreateMachineNumberLinked(tempItem);
        }

        private void OnSelectChangedMachineNumberLinkedPoint()
        {
            // Commits the machine number at the first picked number point, if there is one. It
            // then clears the number entity, the ID list and the number points, and returns to
            // part placement with the placement message.
            CancelUpdateEntities();
            DisabledCheckLayer = true;
            rubberItem.Clear();
            if (selectPartsCodePoint.Count > 0)
            {
                CreateMachineNumberLinked(selectPartsCodePoint[0]);
                FlushUpdateEntities();
            }

            machineNumberEntity = null;
            machineNumberLinkedList = null;
            selectPartsCodePoint.Clear();
            DisabledCheckLayer = false;
            OperationMessage = "配置する位置を指定します。";
            SelectItem = selectPoint;
            Invalidate();
        }

        private void OnEventPartsCodeCreateChanged(object sender, EventArgs e)
        {
            // Re-evaluates placement when the create-parts-code option toggles. The flag keeps the
            // zero-point case from clearing the rubber and the base point.
            isChangingCheckPlaceMachineNumberLinked = true;
            OnSelectChangedPoint();
            isChangingCheckPlaceMachineNumberLinked = false;
        }

        #region Overrides

        /// <summary>
        /// そのコマンドを初期化します。
        /// </summary>
        /// <param name="cmd">コマンドの内容　すべてnull</param>
        /// <param name="args">コマンドの引数　すべてnull</param>
        /// <param name="selectEntity">あらかじめ選択された図形</param>
        /// <returns>初期化に成功したかどうか</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The command always starts with an empty selection, whatever was preselected.
            selectEntity.Clear();
            commandStarted = false;
            partsName = null;
            partsItem = null;
            panel = new StemCreatePanel();
            heightPanel = new SpotPartsHeightPanel(2, FloorHeightSetting, Settings);
            heightPanel.RoomHeightVisible = false;
            alignmentPanel = new SpotPartsAlignmentPanel();
            alignmentPanel.RemoveEmergencyLightingMenu();
            alignmentPanel.SetSymbolSubscriptVisible(false);
            partsCodePanel = new SpotPartsPartsCodePanel(null);
            // Height changes only refresh the preview. Alignment and spot type changes go through
            // OnAlignmentPanelChanged, which can commit.
            heightPanel.PanelChanged += OnPanelChanged;
            alignmentPanel.PanelChanged += OnAlignmentPanelChanged;
            alignmentPanel.SpotTypeChanged += OnAlignmentPanelChanged;
            table = Application.StemTable;

            connectTable = new StemConnectPurpose();
            string connectionFile = "StemConnectPurpose.xml";
            // The connection table is read again from the application's files directory on every
            // initialisation.
            connectTable.Load(Application.Directories.Files + connectionFile);
            panel.Table = table;
            AddLayerPanel(LayerPanelValueType.Parts, "部材");
            AddDesignPanel(DesignPanelValueType.Facility, color: true, width: false, pattern: true, paint: false, modelMode: false);
            AddPanel(panel, 10);
            AddPanel(alignmentPanel, 20);
            AddPanel(heightPanel, 20);
            AddPanel(partsCodePanel, 20);
            panel.StemPartsChanged += StemPartsChanged;
            partsCodePanel.PartsCodeCreateChanged += OnEventPartsCodeCreateChanged;
            // Both selectors take points continuously. selectPoint gathers up to two points for a
            // layout, and selectPartsCodePoint gathers the machine-number position.
            selectPoint = new SelectPoint();
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.Continuous;
            selectPartsCodePoint = new SelectPoint();
            selectPartsCodePoint.SelectMode = SelectPoint.SelectModeFlags.Continuous;
            string defaultKey = "45";
            string partsCode = "Cmd.Parts.SpotPartsCreate.PartsCode";
            selectPartsCodePoint.Panel.SetParameterKey(partsCode, true, true, 10.0, 10.0, defaultKey);
            rubberItem = new RubberOfPrimitive();
            System.Drawing.Color color = Application.SystemColors.Rubber;
            rubberItem.SetFixColor(color);
            string k = "Cmd.Parts.SpotPartsCreate.PartsScale";
            // Uses the last saved scale, or 2.0 when none is stored. The orientation starts from
            // identity.
            valueScale = Application.Parameters.GetDouble(k, 2.0);
            ResetMatrix();
            return true;
        }

        /// <summary>
        /// 指定されたパラメータで開始します。
        /// </summary>
        public override void OnStart()
        {
            if (Application.get_Debug("ラバー色表示"))
            {
                RubberColorInRubberEntities = true;
            }

            // Part placement starts with an empty part name, so CreateEntity places nothing until
            // StemPartsChanged supplies one. The rubber is registered with the command before the
            // dialog opens.
            commandStarted = true;
            OperationMessage = "配置する位置を指定します。";
            SelectItem = selectPoint;
            partsName = "";
            AddRubberItem(rubberItem);
            rubberItem.Clear();
            rubberItem.Visible = true;
            ShowDialog();
        }

        /// <summary>
        /// そのコマンドを終了します。
        /// </summary>
        public override void OnEnd()
        {
            selectPoint.Clear();
            rubberItem.Clear();
            Application.Message.Stock.Flush();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配置指示する方法が変わったときに呼ばれるイベントハンドラーです。
        /// </summary>
        public override void OnModeChanged()
        {
            // Any fixed points are discarded when the placement method changes.
            selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配置点に移動したときに呼ばれるイベントハンドラーです。
        /// </summary>
        /// <param name="tempItem">選択された図形</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Each move starts with CancelUpdateEntities and then rebuilds the layout.
            // DisabledCheckLayer stays raised until the rebuild ends.
            CancelUpdateEntities();
            DisabledCheckLayer = true;
            if (SelectItem == selectPoint)
            {
                if (partsCodePanel.IsCreatePartsCode)
                {
                    // A fresh ID list for each move means only the Stems of the current preview
                    // get linked.
                    machineNumberLinkedList = new List<uint>();
                }

                // With a first point fixed, the layout spans from that point to the cursor.
                // Otherwise the cursor is both ends.
                if (0 < selectPoint.Count)
                {
                    CreateEntityBase(selectPoint[0], tempItem);
                }
                else
                {
                    CreateEntityBase(tempItem, tempItem);
                }

                if (partsCodePanel.IsCreatePartsCode)
                {
                    OnMoveSelectMachineNumberLinkedPoint(tempItem);
                }
            }
            else if (SelectItem == selectPartsCodePoint)
            {
                // In number mode, the base Stem is resolved once and kept for later moves.
                if (stemEntity == null)
                {
                    stemEntity = GetBaseEntityForMachineNumberLinkedCreate();
                }

                OnMoveSelectMachineNumberLinkedPoint(tempItem);
            }

            DisabledCheckLayer = false;
            Invalidate();
        }

        /// <summary>
        /// 配置点から離れたときに呼ばれるイベントハンドラーです。
        /// </summary>
        public override void OnLeavePoint()
        {
            selectPoint.ToolTipText = "";
            // Preview entities are cancelled and their references dropped only when one exists.
            // The rubber is cleared in every case.
            if (stemEntity != null || machineNumberEntity != null)
            {
                CancelUpdateEntities();
                stemEntity = null;
                machineNumberEntity = null;
            }

            rubberItem.Clear();
            Invalidate();
        }

        /// <summary>
        /// 任意の配置点選択中のイベントハンドラーです。
        /// </summary>
        /// <param name="tempItem">選択中の配置点　ラバーで使用する配置点を参照渡しで指定する　変数ごと変えない</param>
        /// <returns></returns>
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            // A nonzero result from CheckLayerIDAndFloor for the panel's floor rejects the point
            // and cancels the preview.
            if (CheckLayerIDAndFloor(heightPanel.FloorName) != 0)
            {
                CancelUpdateEntities();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 配置指示が完了したときに呼ばれるイベントハンドラーです。
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            CancelUpdateEntities();
            // While the number selector is active, this commits the machine number instead and
            // returns.
            if (SelectItem != selectPoint)
            {
                if (SelectItem == selectPartsCodePoint)
                {
                    OnSelectChangedMachineNumberLinkedPoint();
                }

                return;
            }

            if (partsCodePanel.IsCreatePartsCode)
            {
                machineNumberLinkedList = new List<uint>();
            }

            bool finished = false;
            switch (selectPoint.Count)
            {
                // With no points, the rubber is cleared and the base point reset, unless the call
                // comes from the parts-code toggle.
                case 0:
                    if (!isChangingCheckPlaceMachineNumberLinked)
                    {
                        rubberItem.Clear();
                        selectPoint.SetBasePoint();
                    }

                    return;
                // One point builds the layout at that point. It commits only for the Single spot
                // type. Otherwise the base point is set to this point and the command waits for a
                // second one.
                case 1:
                    CreateEntityBase(selectPoint[0], selectPoint[0]);
                    // The |= never has anything to combine with, since finished is always false before
                    // this line.
                    finished |= spotType == SpotPartsAlignmentPanel.SpotTypes.Single;
                    if (alignmentPanel != null)
                    {
                        ref readonly Point point = ref selectPoint[0].Point;
                        selectPoint.SetBasePoint(point);
                    }

                    if (partsCodePanel.IsCreatePartsCode)
                    {
                        // The first point is kept as the anchor for the later machine-number
                        // placement.
                        machineNumberSelectedPoint = selectPoint[0];
                    }

                    if (!finished)
                    {
                        return;
                    }

                    break;
                case 2:
                    // Two points span the layout from the first to the second and then commit.
                    CreateEntityBase(selectPoint[0], selectPoint[1]);
                    selectPoint.SetBasePoint();
                    break;
                default:
                    // More than two points leaves everything as it is.
                    return;
            }

            // The commit flushes the entities and records the height in the history. It enters
            // machine-number mode when parts codes are on, then clears the rubber and the points
            // for the next placement.
            FlushUpdateEntities();
            heightPanel?.AddHeightHistory();
            if (partsCodePanel.IsCreatePartsCode)
            {
                ChangePlacementMachineNumberLinkedMode();
            }

            rubberItem.Clear();
            selectPoint.Clear();
            Invalidate();
        }

        /// <summary>
        /// コンテキストフォームが表示された時に呼ばれるイベントハンドラーです。
        /// </summary>
        /// <param name="contextForm">コンテキストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // Nothing is shown until a stored point exists.
            if (tempItemBak == null)
            {
                return;
            }

            ContextPanel panel = new ContextPanel();
            bool heatherKeyInput = false;
            // Controls appear only while a previewed Stem exists. The height and rotation controls
            // appear only in part placement, and the parts-code control appears in either mode.
            if (stemEntity != null)
            {
                if (SelectItem != null && SelectItem == selectPoint && tempItemBak != null)
                {
                    heatherKeyInput = true;
                    contextControlHeight = new SpotPartsHeightControl2(FloorHeightSetting, Settings);
                    contextControlHeight.SetFloorHeightSetting();
                    contextControlHeight.FloorHeight = heightPanel.FloorHeight;
                    contextControlHeight.FloorName = heightPanel.FloorName;
                    contextControlHeight.IsAutoHeight = heightPanel.IsAutoHeight;
                    contextControlHeight.AlignmentHeight = heightPanel.AlignmentHeight;
                    contextControlHeight.SetHeightHistory(heightPanel.GetHeightHistory());
                    contextControlHeight.RoomHeightVisible = heightPanel.RoomHeightVisible;
                    if (!contextControlHeight.RoomHeightVisible)
                    {
                        // With room height hidden, the height control shrinks to a third of its
                        // height; 300 becomes 100.
                        int height3 = contextControlHeight.Height / 3;
                        contextControlHeight.Height = height3;
                    }

                    contextControlHeight.PanelChanged += ContextHeightChanged;
                    panel.AddControl(contextControlHeight);
                }

                contextControlPartsCode = new SpotPartsPartsCodeControl();
                contextControlPartsCode.IsCreatePartsCodeChecked = partsCodePanel.IsCreatePartsCodeChecked;
                contextControlPartsCode.IsCreatePartsCodeEnabled = partsCodePanel.IsCreatePartsCodeEnabled;
                contextControlPartsCode.PartsCode = partsCodePanel.PartsCode;
                contextControlPartsCode.PartsSubCode = partsCodePanel.PartsSubCode;
                contextControlPartsCode.PanelChanged += ContextPartsCodeChanged;
                panel.AddControl(contextControlPartsCode);
                if (heatherKeyInput)
                {
                    contextControlRotate = new SpotPartsRotateControlAxis(true, false, true);
                    Point vector = tempItemBak.Viewport.Vector;
                    Point normal = tempItemBak.Viewport.Normal;
                    // The rotation control is seeded from the stored point's viewport and the
                    // current orientation fields, so it opens showing the current state.
                    contextControlRotate.SetMatrix(vector, normal, planeMatrix, isXReverse, isScale, valueScale);
                    contextControlRotate.ButtonClickEvent += ContextRotateClick;
                    contextControlRotate.ButtonRotateByLineClickEvent += ContextRotateByLineClick;
                    panel.AddControl(contextControlRotate);
                }
            }

            // The form's panel is replaced only when at least one control was added.
            if (panel.Controls.Count > 0)
            {
                contextForm.Panel = panel;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテキストメニューの「指示」が選択されたときの処理をします。
        /// </summary>
        public override void OnEnter()
        {
            // Forcing Single makes one fixed point commit at once, after which the command ends.
            spotType = SpotPartsAlignmentPanel.SpotTypes.Single;
            OnSelectChangedPoint();
            CommandEnd();
        }

        /// <summary>
        /// コンテキストメニューの「指示」の使用可能を設定します。
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is offered only while at most one point is fixed.
            status.Enabled = selectPoint.Count <= 1;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテキストメニューの「戻る」が選択されたときの処理をします。
        /// </summary>
        public override void OnBack()
        {
            // In number mode, Back abandons the number and returns to placement. Otherwise it
            // reopens the dialog if nothing has been flushed since the dialog or the last part
            // change. It undoes the last commit and drops the preview if a later flush exists.
            // With a nonpositive flush count, it ends the command.
            if (SelectItem == selectPartsCodePoint)
            {
                selectPartsCodePoint.Clear();
                OperationMessage = "配置する位置を指定します。";
                SelectItem = selectPoint;
            }
            else if (lastFlushCount == FlushCount)
            {
                ShowDialog();
            }
            else if (FlushCount > 0)
            {
                Undo();
                stemEntity = null;
                machineNumberEntity = null;
                rubberItem.Clear();
                selectPoint.SetBasePoint();
            }
            else
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// コンテキストメニューの「戻る」を使用可能にします。
        /// </summary>
        /// <param name="status"></param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 線分を選択した際に生成されます。
        /// </summary>
        /// <param name="key">
        /// 選択された要素の定義を特定するキー
        /// </param>
        /// <param name="item">
        /// 線分情報
        /// </param>
        public override void OnSpuitedLine(string key, SelectedLine item)
        {
            Line li = item.Line;
            // Measures the angle between the current Stem and the picked line in its viewport.
            // Exactly 0 leaves the orientation unchanged.
            double angle = GetRotateAngleWithEntityToLine(stemEntity, li, item.Viewport);
            if (angle == 0.0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The Z rotation is multiplied into the rotation control created in
            // OnShownContextForm, whose button starts this pick. ContextRotateClick then applies
            // it, saves the scale and refreshes the preview.
            Matrix mtx = Matrix.RotationZ(angle);
            contextControlRotate.MultipleMatrix(mtx);
            ContextRotateClick(this, null);
        }

        /// <summary>
        /// 線分の選択をキャンセルした場合に生成されます。
        /// </summary>
        /// <param name="key">
        /// 選択された要素の定義を特定するキー
        /// </param>
        public override void OnCancelSpuitLine(string key)
        {
        }

        /// <summary>
        /// 生成する部材のDXFファイル名から部材を生成する。
        /// </summary>
        public string CreateParts()
        {
            // Returns null when the panel has no part selected.
            StemParts stemParts = panel.GetStemParts();
            if (stemParts == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            string partsName = stemParts.PartsName;
            PartsItem item = CachePartsSheets.CreateStemParts(partsName);
            partsItem = item;
            // An item that already has parts keeps its drawings. Its connection data is refreshed
            // each time, but its property data is filled only while no category code is recorded.
            // CreatePartsData sets that code when a CGRYCODE entry is present, so the data is
            // filled once.
            if (item.Parts.Count > 0)
            {
                CreatePartsConnect(stemParts, partsItem);
                if (partsItem.StemCategoryCode == null)
                {
                    CreatePartsData(stemParts, partsItem);
                }

                return partsName;
            }

            // A new item takes its ID as its name. If no drawing file loads, null is returned, so
            // partsName becomes null and placement stays disabled. Otherwise the data and
            // connections are added and the item is registered as temporary by its full ID.
            partsItem.ItemName = partsItem.ItemID;
            if (!CreatePartsPicture(stemParts, partsItem))
            {
                return null;
            }

            CreatePartsData(stemParts, partsItem);
            CreatePartsConnect(stemParts, partsItem);
            AddPartsItemToTemporary(partsItem.FullID);
            GC.KeepAlive(this);
            return partsName;
        }

        /// <summary>
        /// The view each of the part's drawing files is shown in (StemParts.GetDxfFiles order: top,
        /// front, back, left, right, bottom, 3D), whether or not the file is given.
        /// </summary>
        private Databases.Part.ViewMaskFlags[] GetViewMaskFlags(string[] dxfFiles)
        {
            Databases.Part.ViewMaskFlags[] masks =
            {
                Databases.Part.ViewMaskFlags.Top, Databases.Part.ViewMaskFlags.Front, Databases.Part.ViewMaskFlags.Back,
                Databases.Part.ViewMaskFlags.Left, Databases.Part.ViewMaskFlags.Right, Databases.Part.ViewMaskFlags.Bottom,
                Databases.Part.ViewMaskFlags.Other,
            };
            Databases.Part.ViewMaskFlags[] result = new Databases.Part.ViewMaskFlags[dxfFiles.Length];
            // With five entries the result is Top, Front, Back, Left and Right. With nine, the
            // last three are Other.
            for (int i = 0; i < dxfFiles.Length; i++)
            {
                result[i] = i < masks.Length ? masks[i] : Databases.Part.ViewMaskFlags.Other;
            }
            return result;
        }

        /// <summary>
        /// CreatePartsが呼び出しています。
        /// </summary>
        /// <param name="stemParts"></param>
        /// <param name="partsItem"></param>
        public bool CreatePartsPicture(StemParts stemParts, PartsItem partsItem)
        {
            CancelUpdateEntities();
            string[] dxfFiles = stemParts.GetDxfFiles();
            Databases.Part.ViewMaskFlags[] viewMasks = GetViewMaskFlags(dxfFiles);

            // Each side view is first stood up by a 90-degree X rotation and then turned about Z:
            // Back by 180, Left by -90 and Right by 90. Front only gets the X rotation. Top,
            // Bottom and the 3D entry keep their coordinates.
            Matrix[] rotLayout = new Matrix[7];
            Matrix[] rotArg = new Matrix[7];
            int viewIndex;
            rotLayout[0] = Matrix.Identity;
            rotLayout[1] = (rotLayout[2] = (rotLayout[3] = (rotLayout[4] = Matrix.RotationX(90.0))));
            rotLayout[5] = Matrix.Identity;
            rotLayout[6] = Matrix.Identity;
            rotArg[0] = Matrix.Identity;
            rotArg[1] = Matrix.Identity;
            rotArg[2] = Matrix.RotationZ(180.0);
            rotArg[3] = Matrix.RotationZ(-90.0);
            rotArg[4] = Matrix.RotationZ(90.0);
            rotArg[5] = Matrix.Identity;
            rotArg[6] = Matrix.Identity;

            bool ret;
            ret = false;
            viewIndex = 0;
            do
            {
                // Entries that are empty, or whose file is missing under BasePath, are skipped.
                // ret becomes true as soon as any file loads.
                if (!string.IsNullOrEmpty(dxfFiles[viewIndex]))
                {
                    string file = dxfFiles[viewIndex];
                    if (File.Exists(stemParts.BasePath + file))
                    {
                        ServicesInit();
                        // The merge flag passed to LoadStemDxf is true only for the 3D entry at
                        // index 6. ServicesInit and ServicesUninit bracket each load.
                        bool indexZeroMargeBitmap = viewIndex == 6;
                        Databases.DbEntities entities = LoadStemDxf(stemParts.BasePath + dxfFiles[viewIndex], indexZeroMargeBitmap, false);
                        ServicesUninit();
                        if (entities != null)
                        {
                            ret = true;
                            // Rotations apply only to enabled entities that implement IRotate,
                            // layout matrix first and then the per-view turn. The 3D entry is left
                            // as loaded.
                            if (viewIndex != 6)
                            {
                                RotateArg rotArg2 = new RotateArg();
                                RotateArg rotArg1 = new RotateArg();
                                rotArg2.RotateMatrix = rotLayout[viewIndex];
                                rotArg1.RotateMatrix = rotArg[viewIndex];
                                foreach (Databases.DbEntity dbEntity in entities.Values)
                                {
                                    if (!dbEntity.IsStatusEnable)
                                    {
                                        continue;
                                    }

                                    Entities.IRotate rotate = dbEntity as Entities.IRotate;
                                    if (rotate != null)
                                    {
                                        rotate.Rotate(rotArg2);
                                        rotate.Rotate(rotArg1);
                                    }
                                }
                            }

                            int entityIndex = 0;
                            foreach (Databases.DbEntity entity in entities.Values)
                            {
                                if (!entity.IsStatusEnable)
                                {
                                    continue;
                                }

                                // The six views keep entities on any recognised layer, meaning a
                                // GetLayerType result of 0 or more. The 3D entry keeps only layer
                                // type 2, which is DETAIL, or layer "0" when debug is on.
                                int layerType = GetLayerType(entity);
                                if (viewIndex != 6)
                                {
                                    if (layerType < 0)
                                    {
                                        continue;
                                    }
                                }
                                else if (layerType != 2)
                                {
                                    continue;
                                }

                                if (entity is Entities.ICreatePrimitiveList createPrimitiveList)
                                {
                                    PrimitiveList primitiveList = createPrimitiveList.CreatePrimitiveList();
                                    if (primitiveList == null)
                                    {
                                        continue;
                                    }

                                    int primitiveIndex = 0;
                                    if (0 < primitiveList.Count)
                                    {
                                        do
                                        {
                                            Databases.Part part = new Databases.Part();
                                            primitiveList[primitiveIndex].SetPenColor(0);
                                            part.Primitive = primitiveList[primitiveIndex];
                                            part.ViewMask = viewMasks[viewIndex];
                                            if (viewIndex == 6)
                                            {
                                                // Arrange-file primitives go in under the fixed key
                                                // prefix "_.6." rather than a layer type, and skip
                                                // the not-hidden flag set on every other view's
                                                // primitives. The continue inside do-while still
                                                // reaches the ++primitiveIndex condition, so the loop
                                                // advances.
                                                partsItem.Parts.Add("_." + 6 + "." + entityIndex + "." + primitiveIndex, part);
                                                continue;
                                            }

                                            primitiveList[primitiveIndex].HL_NotHiddenInEntity = true;
                                            partsItem.Parts.Add(layerType + "." + viewIndex + "." + entityIndex + "." + primitiveIndex, part);
                                        }
                                        while (++primitiveIndex < primitiveList.Count);
                                    }
                                }

                                // entityIndex advances for each entity that passes the layer
                                // filter, except those whose primitive list came back null. Keys
                                // within a file therefore never repeat an entity index.
                                entityIndex++;
                            }
                        }

                        // Runs after each loaded file, so the CustomPatterns entity carries over
                        // while the rest is cancelled.
                        CancelUpdateEntitiesKeepPattern();
                    }
                }

                viewIndex++;
            }
            while (viewIndex < 7);
            // False when none of the seven entries loaded.
            return ret;
        }

        /// <summary>
        /// CreatePartsが呼び出しています。
        /// </summary>
        /// <param name="stemParts"></param>
        /// <param name="partsItem"></param>
        public bool CreatePartsData(StemParts stemParts, PartsItem partsItem)
        {
            string text = null;
            string categoryName = null;
            string subCategoryName = null;
            for (int i = 0; i < stemParts.Count; i++)
            {
                // Empty entries are skipped, and the rest are sorted by their title.
                if (string.IsNullOrEmpty(stemParts[i]))
                {
                    continue;
                }

                if (stemParts.get_Title(i) == "MAKERCODE")
                {
                    // The maker code is stored with its title, and the maker name is looked up
                    // from the same code in the stem table.
                    string rowString = "";
                    string itemID = "メーカーコード";
                    partsItem.PropertyDatasReferrer.SetData(itemID, stemParts[i], rowString, PartsDataTypes.Text, stemParts.get_Title(i));
                    string rowString2 = "";
                    StemTable table = this.table;
                    string itemID2 = "メーカー名";
                    partsItem.PropertyDatasReferrer.SetData(itemID2, table.GetMakerName(stemParts[i]), rowString2, PartsDataTypes.Text);
                }
                else if (stemParts.get_Title(i) == "CGRYCODE")
                {
                    // The category code is set on the item even when the lookup fails. The three
                    // category names and the coded last category are stored only when
                    // GetCategoryName returns true.
                    partsItem.StemCategoryCode = stemParts[i];
                    text = null;
                    categoryName = null;
                    subCategoryName = null;
                    if (table.GetCategoryName(stemParts[i], ref text, ref categoryName, ref subCategoryName))
                    {
                        string rowString3 = "";
                        string itemID3 = "中分類";
                        partsItem.PropertyDatasReferrer.SetData(itemID3, text, rowString3, PartsDataTypes.Text);
                        string rowString4 = "";
                        string itemID4 = "小分類";
                        partsItem.PropertyDatasReferrer.SetData(itemID4, categoryName, rowString4, PartsDataTypes.Text);
                        string rowString5 = "";
                        string itemID5 = "細分類";
                        partsItem.PropertyDatasReferrer.SetData(itemID5, subCategoryName, rowString5, PartsDataTypes.Text);
                        string rowString6 = "";
                        StemTable table2 = this.table;
                        string itemID6 = "PartsStemCode";
                        partsItem.PropertyDatasReferrer.SetData(itemID6, table2.GetLastCategoryNameWithCode(stemParts[i]), rowString6, PartsDataTypes.CategoryCode);
                    }
                }
                else if (!string.IsNullOrEmpty(table.GetInfoName(stemParts.get_Title(i))))
                {
                    // Any other title is stored under the stem table's info name for it. Titles
                    // with no info name are dropped.
                    string rowString7 = "";
                    StemTable table3 = this.table;
                    PartsDatas propertyDatasReferrer = partsItem.PropertyDatasReferrer;
                    string infoName = table3.GetInfoName(stemParts.get_Title(i));
                    string data = stemParts[i];
                    propertyDatasReferrer.SetData(infoName, data, rowString7, PartsDataTypes.Text, stemParts.get_Title(i));
                }
            }

            // Each electric attribute is added under its own key with the Electric data type.
            Dictionary<string, string> electricAttributes = stemParts.GetElectricAttributes();
            foreach (string key in electricAttributes.Keys)
            {
                string rowString8 = "";
                partsItem.PropertyDatasReferrer.SetData(key, electricAttributes[key], rowString8, PartsDataTypes.Electric);
            }

            GC.KeepAlive(this);
            // Returns true in every case.
            return true;
        }

        /// <summary>
        /// 指定された位置から図形を生成します。
        /// </summary>
        /// <param name="point">生成する位置</param>
        /// <param name="viewport">生成する図形が画面のどこに所属しているか</param>
        /// <param name="baseAngleMatrix">部材の基本角度情報 垂直面の場合、部材は壁に直角や、壁と平行と決まっています</param>
        public void CreateEntity(Point point, Viewport viewport, Matrix baseAngleMatrix)
        {
            double floor;
            string compString = null;

            // Does nothing until a part name has been set.
            if (string.IsNullOrEmpty(partsName))
            {
                GC.KeepAlive(this);
            }
            else
            {
                AddRubberPoint(point);
                // The first point of a pass creates a Stem from the panels and settings. Each
                // later point creates a new Stem that copies the previous one, so a layout shares
                // the first Stem's layer, pen and display settings, and stemEntity ends as the
                // last one created.
                if (stemEntity == null)
                {
                    stemEntity = CreateEntity(typeof(Stem)) as Stem;
                    stemEntity.PartsID = partsItem.PartsID.Clone();
                    stemEntity.LayerID = GetLayerIDAndFloorCheck(heightPanel.FloorName);
                    stemEntity.PenColor = DesignPanel.Color;
                    stemEntity.PenWidth = DesignPanel.Width;
                    stemEntity.PenPattern = DesignPanel.Pattern;
                    stemEntity.SetViewportData(viewport);
                    stemEntity.BaseFloorName = heightPanel.FloorName;
                    string name = "StaticSettings.Facility.StemOutline";
                    stemEntity.DispOutline = Application.Settings.GetBoolean(name, false);
                    name = "StaticSettings.Facility.StemDetail";
                    stemEntity.DispDetail = Application.Settings.GetBoolean(name, true);
                    name = "StaticSettings.Facility.StemBasis";
                    stemEntity.DispBasis = Application.Settings.GetBoolean(name, false);
                    name = "StaticSettings.Facility.StemSize";
                    stemEntity.DispSize = Application.Settings.GetBoolean(name, false);
                    name = "StaticSettings.Facility.StemNote";
                    stemEntity.DispNote = Application.Settings.GetBoolean(name, false);
                    name = "StaticSettings.Facility.StemArrange";
                    stemEntity.DispArrange = Application.Settings.GetBoolean(name, false);
                    name = "StaticSettings.Facility.StemFix";
                    stemEntity.DispFix = Application.Settings.GetBoolean(name, false);
                    name = "StaticSettings.Facility.StemServicespace";
                    stemEntity.DispServicespace = Application.Settings.GetBoolean(name, false);
                    name = "StaticSettings.Facility.StemEtc";
                    stemEntity.DispEtc = Application.Settings.GetBoolean(name, false);
                    string def = "条件なし";
                    name = "StaticSettings.Facility.StemElec";
                    stemEntity.ConditionElec = Application.Settings.GetString(name, def);
                    // At least one of outline or detail is always shown; when both are off, detail
                    // is turned on.
                    if (!stemEntity.DispOutline && !stemEntity.DispDetail)
                    {
                        stemEntity.DispDetail = true;
                    }
                }
                else
                {
                    Stem stem = stemEntity;
                    Stem gemEntity = CreateEntity(typeof(Stem)) as Stem;
                    stemEntity = gemEntity;
                    gemEntity.Copy(stem);
                }

                // Scale is 1 unless scaling is on. The vector and normal are the X and Z axes
                // turned by planeMatrix, so identity gives plain X and Z.
                PartsAlignmentInfo partsAlignmentInfo = default(PartsAlignmentInfo);
                partsAlignmentInfo.Point = point;
                partsAlignmentInfo.Scale = 1.0;
                if (isScale)
                {
                    partsAlignmentInfo.Scale = valueScale;
                }

                partsAlignmentInfo.ReverseX = isXReverse;
                Point lastFileVector = Point.XVector * planeMatrix;
                partsAlignmentInfo.Vector = lastFileVector;
                Point lastFileNormal = Point.ZVector * planeMatrix;
                partsAlignmentInfo.Normal = lastFileNormal;
                Point point4 = Point.ZVector;
                Point normal = viewport.Normal;
                // In a view whose normal is parallel to Z, the height is replaced by
                // heightPanel.BaseHeight and the orientation is further turned by baseAngleMatrix.
                // In other views the picked point stays as it is and baseAngleMatrix is not used.
                if (normal.IsParallel(point4))
                {
                    partsAlignmentInfo.Point.Z = heightPanel.BaseHeight;
                    partsAlignmentInfo.Vector *= baseAngleMatrix;
                    partsAlignmentInfo.Normal *= baseAngleMatrix;
                }

                stemEntity.PartsAlignmentInfo = partsAlignmentInfo;
                Point basePoint = stemEntity.BasePoint;
                floor = basePoint.Z;
                compString = "";
                // The tooltip height is the BottomHeight parameter when the Stem has one.
                // Otherwise it is the base point's Z passed through GetReviceHeightFromFloor with
                // the base floor name.
                if (stemEntity.GetParameter("BottomHeight", ref compString))
                {
                    floor = StringConvert.ToDouble(compString);
                }
                else
                {
                    Stem stem = stemEntity;
                    floor = FloorHeightSetting.GetReviceHeightFromFloor(floor, stem.BaseFloorName);
                }

                floor = Calc.Round(floor, 1);
                // A "+" is added only for values of zero or more, since negative values already
                // carry their sign. Floor F1 with 300 shows "F1+300", and with -15 shows "F1-15".
                string str = "";
                if (floor >= 0.0)
                {
                    str = "+";
                }

                selectPoint.ToolTipText = stemEntity.BaseFloorName + str + floor;
                // Every Stem takes the panel's current code and sub-code.
                stemEntity.PartsCode = partsCodePanel.PartsCode;
                stemEntity.PartsSubCode = partsCodePanel.PartsSubCode;
                // The ID is recorded only when the list exists and parts codes are on.
                if (machineNumberLinkedList != null && partsCodePanel.IsCreatePartsCode)
                {
                    machineNumberLinkedList.Add(stemEntity.ID);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 図形のレイヤ名からレイヤ種別を返します。
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int GetLayerType(Databases.DbEntity entity)
        {
            // Returns -1 for an entity that is not a CommonEntity or whose layer is not found.
            int layerType = -1;
            if (!(entity is CommonEntity commonEntity))
            {
                return layerType;
            }

            ValleLia.Drawing.Layer layer = base.Layers.FindLayer(commonEntity.LayerID);
            if (layer == null)
            {
                GC.KeepAlive(this);
                return -1;
            }

            // SYMBOLLINE maps to 0 and OUTLINE through ETC map to 1 to 9. Any other name gives -1,
            // except "0", which maps to 2 while Application.Debug is on. CreatePartsPicture skips
            // negative results.
            switch (layer.Name)
            {
                case "OUTLINE":
                    layerType = 1;
                    break;
                case "DETAIL":
                    layerType = 2;
                    break;
                case "BASIS":
                    layerType = 3;
                    break;
                case "SIZE":
                    layerType = 4;
                    break;
                case "NOTE":
                    layerType = 5;
                    break;
                case "ARRANGE":
                    layerType = 6;
                    break;
                case "FIX":
                    layerType = 7;
                    break;
                case "SERVICESPACE":
                    layerType = 8;
                    break;
                case "ETC":
                    layerType = 9;
                    break;
                case "SYMBOLLINE":
                    layerType = 0;
                    break;
                default:
                    if (Application.Debug)
                    {
                        if (layer.Name == "0")
                        {
                            layerType = 2;
                        }
                    }

                    break;
            }

            GC.KeepAlive(this);
            return layerType;
        }

        /// <summary>
        /// 金具及び付属品を選択されたタイミングでコールされる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void StemPartsChanged(object sender, EventArgs e)
        {
            // Rebuilds the parts item. A null result disables placement until another part is
            // chosen.
            partsName = CreateParts();
            // The sub key is updated before the parameters for the new category are loaded.
            if (partsCodePanel.IsSetSubKey)
            {
                partsCodePanel.UpdateParameters();
            }

            string categoryCode = panel.GetCategoryCode();
            if (!string.IsNullOrEmpty(categoryCode))
            {
                // The first seven characters of the category code are the key for the parts-code
                // parameters. A null or empty code is passed on unchanged.
                categoryCode = categoryCode.Substring(0, 7);
            }

            partsCodePanel.LoadParameters(categoryCode);
            // As after the dialog, the orientation is reset and FlushCount recorded, so Back with
            // no new commit reopens the dialog.
            ResetMatrix();
            lastFlushCount = FlushCount;
        }

        /// <summary>
        /// 線で回転するを選択されたタイミングでコールされる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ContextRotateByLineClick(object sender, EventArgs e)
        {
            // The picked line arrives in OnSpuitedLine. A cancel goes to OnCancelSpuitLine, which
            // does nothing.
            StartSpuitLine("Command.StemCreate.SpuitLine");
        }

        /// <summary>
        /// 部材配置ラバーの更新をキャンセルします。（ラバー以外の要素をパターン保持のまま）
        /// </summary>
        public void CancelUpdateEntitiesKeepPattern()
        {
            // A copy of CustomPatterns is taken before the cancel.
            CustomPatterns customPatterns = (CustomPatterns)FindEntity(typeof(CustomPatterns));
            CustomPatterns customPatterns2 = null;
            if (customPatterns != null)
            {
                customPatterns2 = new CustomPatterns();
                customPatterns2.Copy(customPatterns);
            }

            CancelUpdateEntities();
            // After the cancel, the copy is written back into the CustomPatterns entity found
            // then, or into a newly created one. If none existed beforehand, nothing is created.
            if (customPatterns2 != null)
            {
                CustomPatterns obj = (CustomPatterns)FindEntity(typeof(CustomPatterns));
                if (obj == null)
                {
                    obj = (CustomPatterns)CreateEntity(typeof(CustomPatterns));
                }

                obj.Set(customPatterns2);
            }

            GC.KeepAlive(this);
        }
    }
    #endregion
}
