/*
 * Sets up the parts-connecting command and builds the wires it places. OnInitialize adds the
 * command bar panels in a fixed order and subscribes their change events, most of them to
 * OnParamChanged. It then runs the article mark and construction division handlers once, trims the
 * preselection and raises ObjectStart if any part is left. CreateEntity reads the panel values at
 * the moment it is called and builds a two-point ElectricWire between the ports of two parts. It
 * orders the ends so the wire starts at baseEntity and links each end to its part.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
    public partial class PartsConnect
    {
        /// <summary>
        /// コマンドの初期化: the command bar's layer and pen panels, then the wiring panels that the
        /// wires are made from (wire, direction, article mark, its detail, construction division, height),
        /// wired to the handlers that rebuild the wires. A preselection starts the command on it.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The loop near the end of this method removes rejected entries from this field.
            this.selectEntity = selectEntity;

            this.AddFacilityLayerPanel(20, "");
            this.AddDesignPanel(DesignPanelValueType.Color | DesignPanelValueType.Width | DesignPanelValueType.Pattern, true, true, true, false, false);

            this.panel = new WiringCreatePanel(this, true);
            this.panel.BoardNameList = this.GetElectricBoardNames();
            this.panel.ParamChanged += this.OnParamChanged;
            this.panel.RadioChanged += this.OnParamChanged;
            this.AddPanel(this.panel, 20);

            this.panelDirection = new PartsConnectDirectionPanel();
            this.AddPanel(this.panelDirection, 20);

            this.panelArticleMark = new WiringCreateArticleMarkPanel(this);
            this.panelArticleMark.ArticleMarkSetting = this.ArticleMarkSetting.Clone();
            this.panelArticleMark.ConfigureClick += this.OnArticleMarkConfigureClicked;
            this.panelArticleMark.SpuitButtonClick += this.OnSpuitButtonClicked;
            this.panelArticleMark.ArticleChanged += this.OnArticleMarkChanged;
            this.panelArticleMark.EnableCheckClick += this.OnCategoryChecked;
            this.panelArticleMark.ParamChanged += this.OnParamChanged;
            this.AddPanel(this.panelArticleMark, 20);

            string name = "";
            ArticleMarkDetail detail = null;
            // When no info exists for the selected mark ID, the detail panel is built with an
            // empty name and a null detail.
            if (this.ArticleMarkSetting.Infos[this.panelArticleMark.ArticleMarkID] != null)
            {
                name = this.ArticleMarkSetting.Infos[this.panelArticleMark.ArticleMarkID].Name;
                detail = this.ArticleMarkSetting.Infos[this.panelArticleMark.ArticleMarkID].Detail;
            }
            this.panelArticleMarkDetail = new ArticleMarkDetailPanel(this, name, detail);
            // Handlers of one event run in subscription order, so the mark combo box is renewed
            // before OnParamChanged runs.
            this.panelArticleMarkDetail.ArticleMarkDetailChanged += this.panelArticleMark.MarkComboBoxReNew;
            this.panelArticleMarkDetail.ArticleMarkDetailChanged += this.OnParamChanged;
            this.panelArticleMarkDetail.DropDownAddSettingClickedEvent += this.OnAddSettingButtonClicked;
            this.panelArticleMarkDetail.DropDownCopyAndAddSettingClickedEvent += this.OnCopyAndAddSettingButtonClicked;
            this.AddPanel(this.panelArticleMarkDetail, 20);

            this.panelConstructDivision = new WiringCreateConstructDivisionPanel(this);
            this.panelConstructDivision.SetConstructDivisionSetting(this.ConstructDivisionSetting.Clone());
            this.panelConstructDivision.ConstructDivisionChanged += this.OnConstructDivisionChanged;
            this.panelConstructDivision.ConstructDivisionChanged += this.OnParamChanged;
            this.AddPanel(this.panelConstructDivision, 20);

            this.panelHeight = new WiringCreateHeightPanel(this);
            this.panelHeight.HeightTypeChanged += this.OnHeightTypeChanged;
            this.panelHeight.HeightChanged += this.OnParamChanged;
            this.AddPanel(this.panelHeight, 20);

            // The panels show the chosen mark's division and detail from the start.
            this.OnArticleMarkChanged(null, null);
            this.OnConstructDivisionChanged(null, null);

            // Only the parts the command can wire stay selected.
            for (int i = this.selectEntity.Count - 1; i >= 0; i--)
            {
                // The loop walks from the last entry down, so removing entry i by its entity ID
                // does not shift the entries still to be checked.
                if (!PartsConnect.IsAcceptableEntity(this.selectEntity[i].Entity, this.selectEntity[i].Viewport))
                {
                    this.selectEntity.Remove(this.selectEntity[i].Entity.ID);
                }
            }
            if (this.selectEntity.Count > 0)
            {
                // ObjectStart is set only when at least one accepted part remains. The method
                // returns true either way.
                this.ObjectStart = true;
            }
            return true;
        }

        /// <summary>
        /// 2 つのパーツの端子間に配線を作ります: a straight wire from start's port to end's port (the port
        /// picked for their group, else the one at the part's base point), linked to both parts, drawn with
        /// the panels' values. The wire runs from the side of baseEntity, the part its row starts from.
        /// Null when a part has no electric port in the viewport.
        /// </summary>
        private ElectricWire CreateEntity(Layout layout, ValleLia.Drawing.Viewport viewport, FacilityEntity start, FacilityEntity end, FacilityEntity baseEntity)
        {
            KeyValuePair<string, Point> startPort = new KeyValuePair<string, Point>();
            KeyValuePair<string, Point> endPort = new KeyValuePair<string, Point>();
            // The || short-circuits, so the end port is not looked up once the start port fails.
            // Each port is a name (Key) and a point (Value).
            if (!this.GetConnectPort(viewport, start, ref startPort) || !this.GetConnectPort(viewport, end, ref endPort))
            {
                return null;
            }
            // IDs are compared, not references. If baseEntity is end, both the parts and their
            // ports are swapped so the wire begins at baseEntity. A null baseEntity, or one equal
            // to start, keeps the given order.
            if (baseEntity != null && baseEntity.ID == end.ID)
            {
                FacilityEntity part = start;
                start = end;
                end = part;
                KeyValuePair<string, Point> port = startPort;
                startPort = endPort;
                endPort = port;
            }

            // The generic creation call returns the base type, so the result is cast to
            // ElectricWire.
            ElectricWire wire = (ElectricWire)this.CreateEntity(typeof(ElectricWire));
            wire.LayerID = this.GetLayerID();
            wire.PenColor = this.DesignPanel.Color;
            wire.PenWidth = this.DesignPanel.Width;
            wire.PenPattern = this.DesignPanel.Pattern;
            // The wire lies in the viewport's plane, so a wire created in another viewport gets a
            // different normal.
            wire.Normal = viewport.Normal;
            // Only two points are added, start port first, so the new wire is a straight segment
            // in start-to-end order.
            PointArray points = new PointArray();
            points.Add(startPort.Value);
            points.Add(endPort.Value);
            wire.Points = points;
            wire.BendRadius = this.panel.BendRadius;

            // All circuit fields are copied from one CircuitNumberInfo read, so board, type, name
            // and the three subscripts describe the same circuit.
            ElectricCircuitNumberInfoEx circuit = this.panel.CircuitNumberInfo;
            wire.BoardName = circuit.ParentBoardName;
            wire.CircuitType = circuit.CircuitType;
            wire.CircuitNumberName = circuit.CircuitNumberName;
            wire.CircuitNumberSubScript = circuit.CircuitNumberSubScript;
            wire.CircuitNumberSubScript2 = circuit.CircuitNumberSubScript2;
            wire.CircuitNumberSubScript3 = circuit.CircuitNumberSubScript3;

            // The mark's own detail, unless the detail panel overrides it.
            ArticleMarkInfo mark = this.panelArticleMark.MarkChecked ? this.ArticleMarkSetting.Infos[this.panelArticleMark.ArticleMarkID] : null;
            // The ID is 0 when the mark checkbox is off or no info exists for the ID. In that case
            // ArticleMarkDetail is not set at all.
            wire.ArticleMarkInfoID = mark != null ? mark.ID : 0;
            if (mark != null)
            {
                wire.ArticleMarkDetail = (this.panelArticleMarkDetail.IsCheckedDetail ? this.panelArticleMarkDetail.Detail : mark.Detail).Clone();
            }
            wire.ConstructDivisionID = this.panelConstructDivision.ConstructDivisionID;
            // The floor name is written only when the height panel is in floor mode. Otherwise it
            // is set to an empty string.
            wire.BaseFloorName = this.panelHeight.IsFloor ? this.panelHeight.FloorName : "";

            // True marks the start end and false the end end. Each link stores the port name its
            // point came from, so after a swap the links follow the swapped ports.
            wire.AddSymbolLinkageItem(true, start, startPort.Key, null);
            wire.AddSymbolLinkageItem(false, end, endPort.Key, null);
            return wire;
        }
    }
}
