/*
 * Guards drawing against hidden layers and floors, picks or creates the layer a command draws on,
 * attaches and detaches the design and height panels, and copies values between child panels and
 * the database. It also works out a rotation angle that lines a direction up with a line, and
 * hit-tests entities near a picked point. The layer checks first reset shared warning flags and
 * run the display checks. They then turn those flags into a bit mask and show at most one warning
 * message. The layer-setup methods refresh the layer panel before they look up the layer by name
 * and select it. The design and height panels are created once and kept in fields until their
 * Remove method clears them, and the many GC.KeepAlive(this) calls only keep the command reachable
 * up to that point without changing any result.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using static System.Math;
using System.Resources;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

using Point = ValleLia.Math.Point;
using Layer = ValleLia.Drawing.Layer;
using Viewport = ValleLia.Drawing.Viewport;
using Line = ValleLia.Math.Line;
using PointF = ValleLia.Math.PointF;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;

/// <summary>
/// ValleLia.Commands namespace
/// </summary>
namespace ValleLia.Commands
{
    /// <summary>
    /// Commandの基本クラス
    /// </summary>
    
    public abstract partial class Command
    {
        /// <summary>
        /// Returns a bit mask of hidden-drawing warnings for the given layer and floor: bit 1 means
        /// a hidden layer, bit 2 a hidden floor, and 3 means both. A result of 0 means drawing may
        /// go on and no message was shown.
        /// </summary>
        protected int CheckLayerIDAndFloor(uint layerID, string floorName)
        {
            // Check mode is on only around the two display checks, and both flags are cleared
            // first so results from an earlier call cannot leak into this mask. The flags are read
            // only after the calls return, so whatever sets them must do so during
            // CheckLayerDisplay or CheckLayerDisplayFloor.
            this.warningLayerCheckMode = true;
            this.warningLayer = false;
            this.warningLayerFloor = false;

            this.CheckLayerDisplay(layerID);
            this.CheckLayerDisplayFloor(layerID, floorName);

            this.warningLayerCheckMode = false;

            // Example: a hidden layer on a visible floor sets only warningLayer, giving mask 1 and
            // the layer-only message; both hidden give 1 | 2 = 3 and the combined message.
            int warningMask = 0;
            if (this.warningLayer)
            {
                warningMask |= 1;
            }
            if (this.warningLayerFloor)
            {
                warningMask |= 2;
            }

            if (warningMask != 0)
            {
                string message = "";
                switch (warningMask)
                {
                    case 1:
                        message = "非表示のレイヤーに作図することはできません。" +
                            "\n作図するには、[表示]-[レイヤー一覧]で、レイヤーを表示状態にしてください。";
                        break;
                    case 2:
                        message = "非表示のフロアに作図することはできません。" +
                            "\n作図するには、レイアウトを右クリックし[フロアの表示/非表示]で、フロアを表示状態にしてください。";
                        break;
                    case 3:
                        message = "非表示のレイヤー・フロアに作図することはできません。" +
                            "\n作図するには、レイヤーは[表示]-[レイヤー一覧]で、フロアはレイアウトを右クリックし[フロアの表示/非表示]で表示状態にしてください。";
                        break;
                }

                // One warning is shown per call, titled with the command's Name, and the mask is
                // still returned so the caller decides whether to stop.
                Application.MessageBox.ShowWarning(message, this.Name);
            }

            GC.KeepAlive(this);

            return warningMask;
        }

        /// <summary>
        /// Variant that takes the layer from the layer panel. With no layer panel it returns 0 at
        /// once; with no selected layer no check runs, so the flags stay false and the result is 0.
        /// </summary>
        protected int CheckLayerIDAndFloor(string floorName)
        {
            if (this.layerPanel == null)
            {
                return 0;
            }


            this.warningLayerCheckMode = true;
            this.warningLayer = false;
            this.warningLayerFloor = false;

            Layer layer = this.layerPanel.SelectedLayer;

            if (layer != null)
            {
                uint layerID = GetLayerID(layer);
                // Only the floor check runs in this overload; CheckLayerDisplay is not called for
                // the selected layer here.
                this.CheckLayerDisplayFloor(layerID, floorName);
            }

            this.warningLayerCheckMode = false;


            // The mask bits and the message chosen for each mask are the same as in the overload
            // taking a layer ID.
            int warningMask = 0;
            if (this.warningLayer)
            {
                warningMask |= 1;
            }
            if (this.warningLayerFloor)
            {
                warningMask |= 2;
            }

            if (warningMask != 0)
            {
                string message = "";
                switch (warningMask)
                {
                    case 1:
                        message = "非表示のレイヤーに作図することはできません。" +
                            "\n作図するには、[表示]-[レイヤー一覧]で、レイヤーを表示状態にしてください。";
                        break;
                    case 2:
                        message = "非表示のフロアに作図することはできません。" +
                            "\n作図するには、レイアウトを右クリックし[フロアの表示/非表示]で、フロアを表示状態にしてください。";
                        break;
                    case 3:
                        message = "非表示のレイヤー・フロアに作図することはできません。" +
                            "\n作図するには、レイヤーは[表示]-[レイヤー一覧]で、フロアはレイアウトを右クリックし[フロアの表示/非表示]で表示状態にしてください。";
                        break;
                }

                Application.MessageBox.ShowWarning(message, this.Name);
            }

            GC.KeepAlive(this);

            return warningMask;
        }

        /// <summary>
        /// Returns the first layer, in collection order, whose PurposeID matches and which is
        /// displayed in the database's current viewport. A purpose ID of 0 (UInt32.MinValue), or no
        /// displayed match, gives null.
        /// </summary>
        protected Layer GetLayerFromPurposeID(uint purposeID)
        {
            if (purposeID == UInt32.MinValue)
            {
                return null;
            }

            Layers layers = this.database.Layers;
            GC.KeepAlive(this);
                                                    
            foreach (Layer layer1 in layers.LayerCollection)
            {
                // Matching but hidden layers are skipped, so a later layer with the same purpose
                // can still be returned.
                if (layer1.PurposeID != purposeID)
                {
                    continue;
                }

                Viewport currentViewport = this.database.CurrentViewport;
                GC.KeepAlive(this);

                uint layerID = layer1.ID;

                bool display
                    = this.database.IsLayerDisplay(layerID, currentViewport);
                GC.KeepAlive(this);

                if(!display)
                {
                    continue;
                }

                GC.KeepAlive(this);
                
                return layer1;
            }

            return null;
        }
                        
        /// <summary>
        /// Returns true when there is no layer panel, when a layer is selected, or in manual mode
        /// with manual checking off. It returns false only when a panel exists, nothing is selected
        /// and manual mode is off or checked. U1 marshaling makes the return value a one-byte
        /// boolean.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsLayerSelectedOrDisable()
        {
            if (this.layerPanel == null)
            {
                return true;
            }

            if (this.layerPanel.SelectedLayer != null)
            {
                GC.KeepAlive(this);

                return true;
            }
            else if (this.layerPanel.ManualMode && !this.layerPanel.ManualChecked)
            {
                GC.KeepAlive(this);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Selects the initial layer described by a backslash-separated key, but only when a layer
        /// panel exists and its LayerInitialSetFlag is set. Nothing happens while the panel's
        /// current layer name equals its default layer name.
        /// </summary>
        protected void SetLayerInitial(string key)
        {
            if (this.layerPanel != null && this.layerPanel.LayerInitialSetFlag)
            {
                string layerName = this.layerPanel.LayerName;
                string defaultLayerName = this.layerPanel.DefaultLayerName;
                if (layerName == defaultLayerName)
                {
                    GC.KeepAlive(this);
                    return;
                }
                char[] splitChars = new char[] { '\\' };
                // The key needs at least three segments, and the first three become group names 1
                // to 3. Any further segments are ignored: A\B\C\D looks up groups A, B and C,
                // while A\B returns without change.
                string[] layerNames = key.Split(splitChars);
                if (layerNames.Length < 3)
                {
                    GC.KeepAlive(this);
                    return;
                }

                SettingsProvider settings = this.database.Settings;
                GC.KeepAlive(this);

                string layerGroupName3 = layerNames[2];
                string layerGroupName2 = layerNames[1];
                string layerGroupName1 = layerNames[0];
                LayersInitialInfoItem layerInitialInfo
                    = Application.LayersInitialInfo.FindLayerInitialItem(layerGroupName1, layerGroupName2, layerGroupName3, settings);

                // Category text maps as follows: null, empty or 汎用 gives General, 建築 gives
                // Architectural, and any other text gives Mechanical.
                Layer.LayerCategory category;
                if (string.IsNullOrEmpty(layerInitialInfo.Category) || layerInitialInfo.Category == "汎用")
                {
                    category = Layer.LayerCategory.General;
                }
                else
                {
                    category = (layerInitialInfo.Category == "建築") ? Layer.LayerCategory.Architectural: Layer.LayerCategory.Mechanical;
                }

                // The found initial item supplies the name, groups, pens, CG color and not-search
                // color settings to GetLayerID. An empty string is passed for the argument after
                // CGColor.
                this.GetLayerID(category, layerInitialInfo.Name, layerInitialInfo.GroupNames,
                        layerInitialInfo.PenColor, layerInitialInfo.PenWidth, layerInitialInfo.PenPattern, layerInitialInfo.SinglePenWidth, layerInitialInfo.SinglePenPattern,
                        layerInitialInfo.CGColor, "", layerInitialInfo.UseNotSearchColor, layerInitialInfo.NotSearchColor);

                // The layer panel is refreshed before the layer is looked up by the item's name
                // and made the panel's selection.
                this.UpdateLayersOfLayerPanel();

                Layers layers = this.database.Layers;
                GC.KeepAlive(this);

                Layer layer = layers.FindLayer(layerInitialInfo.Name);
                this.layerPanel.SelectedLayer = layer;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Picks or creates the default layer named for layerInitial and selects it, under the same
        /// panel and LayerInitialSetFlag condition as SetLayerInitial. If the panel already shows
        /// that name, nothing else happens.
        /// </summary>
        protected void SetLayerInitialForSpotParts(string layerCategory, string layerInitial)
        {
            string name = Application.get_DefaultLayerNames(layerInitial);

            if (this.layerPanel != null && this.layerPanel.LayerInitialSetFlag)
            {
                if (this.layerPanel.LayerName == name)
                {
                    GC.KeepAlive(this);
                    return;
                }

                Layers layers = this.database.Layers;
                GC.KeepAlive(this);

                // Creation runs only when no layer has that name yet; an existing layer is just
                // selected below.
                if (layers.FindLayer(name) == null)
                {
                    LayerCreateItems  layersInitialInfoFile 
                        = new LayerCreateItems();

                    // The layer definitions are read from LayerInfos.dat in the default local data
                    // directory each time a layer is created here, and only the first item's
                    // LayerInfos is used.
                    string filePath = Application.Directories.DefaultLocalDataFiles + "LayerInfos.dat";

                    layersInitialInfoFile.Load(filePath);

                    LayerInfos layerInfos = layersInitialInfoFile.Items[0].LayerInfos;

                    // Entries are keyed by a backslash followed by the category, so category X is
                    // looked up as \X.
                    string key = "\\" + layerCategory;
                    LayerInfo layerInfo;
                    if (layerInfos.Infos.ContainsKey(key))
                    {
                        layerInfo = layerInfos.Infos[key];
                        // The loaded entry is renamed to the resolved default name before the
                        // layer is built from it; that is the name used afterwards to find and
                        // select the layer.
                        layerInfo.Name = name;

                        // Purpose and PartsSubSet are matched by name against the entry. When no
                        // entity matches, that ID stays 0 and is passed on as 0.
                        uint purposeID = 0;
                        {
                            DbEntities entitiesOfPartsInitialSetting
                                = this.database.FindEntities(typeof(Purpose));
                            GC.KeepAlive(this);

                            foreach (DbEntity ent in entitiesOfPartsInitialSetting.Values)
                            {
                                Purpose item = ent as Purpose;
                                if (item != null && item.Name == layerInfo.PurposeName)
                                {
                                    purposeID = item.ID;
                                    break;
                                }
                            }
                        }

                        uint partsSubSetID = 0;
                        {
                            DbEntities entitiesOfPartsInitialSetting
                                = this.database.FindEntities(typeof(PartsSubSet));
                            GC.KeepAlive(this);

                            foreach (DbEntity ent in entitiesOfPartsInitialSetting.Values)
                            {
                                PartsSubSet item = ent as PartsSubSet;
                                if (item != null && item.Name == layerInfo.PartsSubSetName)
                                {
                                    partsSubSetID = item.ID;
                                    break;
                                }
                            }
                        }

                        // A new Layer entity is created in the database and filled from the two
                        // IDs and the renamed entry.
                        ValleLia.Entities.Drawing.Layer layer = this.database.CreateEntity(typeof(ValleLia.Entities.Drawing.Layer)) as ValleLia.Entities.Drawing.Layer;
                        GC.KeepAlive(this);

                        layer.SetLayerInfo(purposeID, partsSubSetID, layerInfo);
                    }
                    else
                    {
                        // Without a matching entry, the layer is made through GetLayerID with the
                        // name and fixed values instead.
                        this.GetLayerID(name, "", 7, 1, 1);
                    }
                }

                 
                // Refresh, then select, as in SetLayerInitial; this runs whether or not a layer
                // was created above.
                this.UpdateLayersOfLayerPanel();
                GC.KeepAlive(this);

                Layers layers2 = this.database.Layers;
                GC.KeepAlive(this);

                Layer layer2 = layers2.FindLayer(name);
                this.layerPanel.SelectedLayer = layer2;
                
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Passes the database's current layer mask, layouts and viewports to the layer panel, and
        /// does nothing when the command has no layer panel.
        /// </summary>
        public void UpdateLayerMaskOfLayerPanel()
        {
            if (this.layerPanel != null)
            {
                Mask layerMask = this.database.LayerMask;
                GC.KeepAlive(this);

                Layouts layouts = this.database.Layouts;
                GC.KeepAlive(this);

                Viewports viewports = this.database.Viewports;
                GC.KeepAlive(this);

                this.layerPanel.UpdateMask(layerMask, layouts, viewports);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Builds and inserts the design panel only if none exists, so later calls are ignored,
        /// even with other arguments, until RemoveDesignPanel clears the field. Each of color,
        /// width and pattern sets both the enabled and the visible state of that part, while paint
        /// and modelMode set visibility only.
        /// </summary>
        public void AddDesignPanel(UserControl subPanel, UserControl subPanelOnDropDown, DesignPanelValueType valueType,
            [MarshalAs(UnmanagedType.U1)] bool color, [MarshalAs(UnmanagedType.U1)] bool width, [MarshalAs(UnmanagedType.U1)] bool pattern, 
            [MarshalAs(UnmanagedType.U1)] bool paint, [MarshalAs(UnmanagedType.U1)] bool modelMode)
        {
            if (this.designPanel == null)
            {
                this.designPanel = new DesignPanel();
                // The panel receives the command, the value type and the database's color, width
                // and pattern tables before its flags and sub panels are set.
                this.designPanel.Command = this;
                this.designPanel.ValueType = valueType;

                Colors colors = this.database.Colors;
                GC.KeepAlive(this);
                this.designPanel.Colors = colors;

                Widths widths = this.database.Widths;
                GC.KeepAlive(this);
                this.designPanel.Widths = widths;

                PatternsEx patterns = this.database.Patterns;
                GC.KeepAlive(this);
                this.designPanel.Patterns = patterns;

                this.designPanel.EnabledColor = color;
                this.designPanel.EnabledWidth = width;
                this.designPanel.EnabledPattern = pattern;

                this.designPanel.VisibleColor = color;
                this.designPanel.VisibleWidth = width;
                this.designPanel.VisiblePattern = pattern;
                this.designPanel.VisiblePaint = paint;
                this.designPanel.VisibleModelMode = modelMode;

                this.designPanel.SubPanel = subPanel;
                this.designPanel.SubPanelOnDropDown = subPanelOnDropDown;

                // After insertion, the layer panel, if any, is told to update its layer info.
                InsertPanel(-1, this.designPanel, true, true);

                if (this.layerPanel != null)
                {
                    this.layerPanel.UpdateLayerInfo();
                }

                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Forwards to the full overload with no drop-down sub panel.
        /// </summary>
        public void AddDesignPanel(UserControl subPanel, DesignPanelValueType valueType,
            [MarshalAs(UnmanagedType.U1)] bool color, [MarshalAs(UnmanagedType.U1)] bool width, [MarshalAs(UnmanagedType.U1)] bool pattern, 
            [MarshalAs(UnmanagedType.U1)] bool paint, [MarshalAs(UnmanagedType.U1)] bool modelMode)
        {
            this.AddDesignPanel(subPanel, null, valueType, color, width, pattern, paint, modelMode);
        }
            /// <summary>
            /// Forwards with no sub panels at all, keeping the caller's part flags.
            /// </summary>
            public void AddDesignPanel(DesignPanelValueType valueType, 
            [MarshalAs(UnmanagedType.U1)] bool color, [MarshalAs(UnmanagedType.U1)] bool width, [MarshalAs(UnmanagedType.U1)] bool pattern, 
            [MarshalAs(UnmanagedType.U1)] bool paint, [MarshalAs(UnmanagedType.U1)] bool modelMode)
        {
            this.AddDesignPanel(null, null, valueType, color, width, pattern, paint, modelMode);
        }
        /// <summary>
        /// Enables and shows all five parts, with no sub panels.
        /// </summary>
        public void AddDesignPanel(DesignPanelValueType valueType)
        {
            this.AddDesignPanel(null, null, valueType, true, true, true, true, true);
        }

        /// <summary>
        /// Clearing the field after removal lets AddDesignPanel build a fresh panel next time.
        /// </summary>
        public void RemoveDesignPanel()
        {
            if (this.designPanel != null)
            {
                this.RemovePanel(this.designPanel);
                this.designPanel = null;
            }
        }

        /// <summary>
        /// Creates the height panel once, from the parameters key, the settings and the floor
        /// height setting, and inserts it. In Monitor3D drawing mode the panel is added disabled.
        /// </summary>
        public void AddHeightPanel(string parametersKey)
        {
            if (this.heightPanel == null)
            {
                FloorHeightSetting floorHeightSetting = this.database.FloorHeightSetting;
                GC.KeepAlive(this);

                SettingsProvider settings = this.database.Settings;
                GC.KeepAlive(this);

                this.heightPanel = new HeightPanel(parametersKey, settings, floorHeightSetting);
                this.InsertPanel(-1, this.heightPanel, false, true);

                if (this.SelectDrawingMode == DrawingMode.Monitor3D)
                {
                    this.heightPanel.Enabled = false;
                }

                GC.KeepAlive(this);
            }
        }

        public void RemoveHeightPanel()
        {
            if (this.heightPanel != null)
            {
                this.RemovePanel(this.heightPanel);
                this.heightPanel = null;
            }
        }

        /// <summary>
        /// Records a height history entry only while the height panel exists and is enabled, so a
        /// panel disabled in Monitor3D mode adds none.
        /// </summary>
        public void UpdateHeightFromBaseFloorHistoryOfHeightPanel()
        {
            if (this.heightPanel != null)
            {
                if (this.heightPanel.Enabled)
                {
                    this.heightPanel.AddHeightHistory();
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Puts a copy of the command's height panel into a context panel: a new HeightPanel with
        /// an empty parameters key is initialized from the existing one and added. Nothing is added
        /// when the command has no height panel.
        /// </summary>
        public void AddHeightPanelToContextPanel(ContextPanel contextPanel)
        {
            if (this.heightPanel != null)
            {
                FloorHeightSetting floorHeightSetting = this.database.FloorHeightSetting;
                GC.KeepAlive(this);
                
                SettingsProvider settings = this.database.Settings;
                GC.KeepAlive(this);
                
                HeightPanel heightPanel = new HeightPanel("", settings, floorHeightSetting);

                heightPanel.InitContextPanel(this.heightPanel);

                contextPanel.AddControl(heightPanel);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns false and shows one warning when the selected layer is hidden on the drawing
        /// surface, its floor is hidden, or both. It returns true with no check when there is no
        /// layer panel, no selected layer, or a layer ID of 0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CheckLayerAndBaseFloor(IDrawingSurface drawingSurface)
        {
            if (this.layerPanel == null)
            {
                return true;
            }

            Layer layer = this.layerPanel.SelectedLayer;
            if (layer == null)
            {
                GC.KeepAlive(this);
                return true;
            }
            
            uint layerID = layer.ID;
            if (layerID == 0)
            {
                GC.KeepAlive(this);
                return true;
            }

            bool display
                = this.database.IsLayerDisplay(layerID, drawingSurface);
            GC.KeepAlive(this);

            // The floor counts as visible unless HeightPanel has height enabled and the surface is
            // a Viewport. In that case the viewport's floor mask decides for this layer at the
            // panel's base floor.
            bool visibled = true;
            if (this.HeightPanel != null && this.HeightPanel.IsEnabledHeight)
            {
                if (drawingSurface is Viewport)
                {
                    Viewport viewport = drawingSurface as Viewport;
                    uint target = layer.ID;
                    visibled = viewport.FloorMask.IsDisplay(target, this.HeightPanel.BaseFloor);
                }
            }

            // A hidden layer is reported first, with the combined message if the floor is hidden
            // too; a hidden floor alone gets the floor message. Unlike CheckLayerIDAndFloor, this
            // returns only pass or fail.
            if (!display)
            {
                if (!visibled)
                {
                    Application.MessageBox.ShowWarning("非表示のレイヤー・フロアに作図することはできません。" +
                        "\n作図するには、レイヤーは[表示]-[レイヤー一覧]で、フロアはレイアウトを右クリックし[フロアの表示/非表示]で表示状態にしてください。", this.Name);
                }
                else
                {
                    Application.MessageBox.ShowWarning("非表示のレイヤーに作図することはできません。" +
                        "\n作図するには、[表示]-[レイヤー一覧]で、レイヤーを表示状態にしてください。", this.Name);
                }
                GC.KeepAlive(this);
                return false;
            }

            if (!visibled)
            {
                Application.MessageBox.ShowWarning("非表示のフロアに作図することはできません。" +
                    "\n作図するには、レイアウトを右クリックし[フロアの表示/非表示]で、フロアを表示状態にしてください。", this.Name);
                GC.KeepAlive(this);
                return false;
            }
            
            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// Loads values into a child panel: an ICommandChildPanel acquires its parameters, and a
        /// base-floor panel receives the database's current base floor. A control implementing both
        /// gets both, in that order, and any other control is left alone.
        /// </summary>
        private void AcquireParameters(Control control)               
        {
            ICommandChildPanel commandChildPanel = control as ICommandChildPanel;
            if (commandChildPanel != null)
            {
                commandChildPanel.AcquireParameters();
            }

            IBaseFloorOfCommandChildPanel baseFloorChildPanel = control as IBaseFloorOfCommandChildPanel;
            if (baseFloorChildPanel != null)
            {
                Database database = this.database;
                baseFloorChildPanel.AcquireBaseFloor(database.CurrentBaseFloor);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reverse of AcquireParameters: the panel writes back its parameters. A base-floor panel
        /// may change the base floor name passed by reference, and that name is then stored as the
        /// database's current base floor.
        /// </summary>
        private void UpdateParameters(Control control)                
        {
            string baseFloorName = null;
            
            ICommandChildPanel commandChildPanel = control as ICommandChildPanel;
            if (commandChildPanel != null)
            {
                commandChildPanel.UpdateParameters();
            }

            IBaseFloorOfCommandChildPanel baseFloorChildPanel = control as IBaseFloorOfCommandChildPanel;
            if (baseFloorChildPanel != null)
            {
                baseFloorName = this.database.CurrentBaseFloor;
                baseFloorChildPanel.UpdateBaseFloor(ref baseFloorName);
                this.database.CurrentBaseFloor = baseFloorName;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the rotation angle that lines an entity's direction up with the line in the
        /// viewport. It returns 0 for a route information text whose base angle mode is not Auto,
        /// and for anything that is not an Entity.
        /// </summary>
        public double GetRotateAngleWithEntityToLine(DbEntity dbEntity, Line line, Viewport viewport)
        {
            string value = null;
            if (dbEntity is RouteInfomationText)
            {
                RouteInfomationText item = (RouteInfomationText)dbEntity;
                if (item.BaseAngleMode != RouteInfomationText.BaseAngleModeType.Auto)
                {
                    GC.KeepAlive(this);
                    return 0;
                }

                Point vector2 = new Point();
                Point vector = new Point();
                // GetDispVector fills the displayed direction and a second vector. Their unit
                // cross product is the fallback direction, used only when CalcAngle rejects the
                // first one.
                item.GetDispVector(viewport, ref vector, ref vector2);
                GC.KeepAlive(this);

                double angle = 0;
                Point unitVector = Point.Cross(vector, vector2);
                Point point3 = unitVector.UnitVector();
                // When the fallback call also returns false, angle keeps its initial 0.
                if (!this.CalcAngle(vector, line, viewport, ref angle))
                {
                    this.CalcAngle(point3, line, viewport, ref angle);
                }
                return angle;
            }
            else
            {
                Entity entity = dbEntity as Entity;
                if (entity == null)
                {
                    return 0;
                }

                // Other entities give their direction through the Vector and Normal text
                // parameters; a missing parameter leaves Point.Empty for that value.
                value = "";
                Point point = Point.Empty;
                if (entity.GetParameter("Vector", ref value))
                {
                    point = Point.Parse(value);
                }
                Point normal = Point.Empty;
                if (entity.GetParameter("Normal", ref value))
                {
                    normal = Point.Parse(value);
                }
                GC.KeepAlive(this);

                double parameterAngle = 0;
                Point unitVector2 = Point.Cross(point, normal);
                Point point2 = unitVector2.UnitVector();
                if (!this.CalcAngle(point, line, viewport, ref parameterAngle))
                {
                    this.CalcAngle(point2, line, viewport, ref parameterAngle);
                }
                return parameterAngle;
            }
        }

        /// <summary>
        /// Same first-try-then-fallback rule for a caller-supplied vector and normal: their unit
        /// cross product is tried only when the vector itself is rejected.
        /// </summary>
        public double GetRotateAngleWithVectorToLine(Point vector, Point normal, Line line, Viewport viewport)
        {
            double angle = 0;
            Point unitVector2 = Point.Cross(vector, normal);
            Point point = unitVector2.UnitVector();
            if (!this.CalcAngle(vector, line, viewport, ref angle))
            {
                this.CalcAngle(point, line, viewport, ref angle);
            }
            return angle;
        }

        /// <summary>
        /// Brings the vector and the line into one plane through the viewport and sets angle to a
        /// signed XY angle. It returns false, leaving angle unchanged, when either the vector or
        /// the line vector passes the IsNearXY test.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CalcAngle(Point vector, Line line, Viewport viewport, ref double angle)
        {
            if (viewport != null)
            {
                Point basePlaneNormalOnPaper = viewport.BasePlaneNormalOnPaper;
                // When the base-plane normal on paper passes IsNearXY, the line ends and the
                // vector are simply mapped with the viewport transform.
                if (basePlaneNormalOnPaper.IsNearXY())
                {
                    Matrix transformMatrix = viewport.TransformMatrix;
                    line.S.op_MultiplicationAssignment(transformMatrix);
                    Matrix matrix2 = viewport.TransformMatrix;
                    line.E.op_MultiplicationAssignment(matrix2);
                    Matrix matrix4 = viewport.TransformMatrix;
                    vector.op_MultiplicationAssignment(matrix4);
                }
                else
                {
                    // Otherwise the line ends are mapped with the transform and passed to
                    // Plane.Project with the origin, the base-plane normal on paper and the Z
                    // vector, then mapped back with the reverse transform. Finally the line and
                    // the vector are mapped with Matrix.ToPlane built from the base-plane normal
                    // and vector; in this branch the vector skips the first transform.
                    Matrix matrix5 = viewport.TransformMatrix;
                    line.S.op_MultiplicationAssignment(matrix5);
                    Matrix matrix6 = viewport.TransformMatrix;
                    line.E.op_MultiplicationAssignment(matrix6);
                    Point zVector = Point.ZVector;
                    Point viewportPlaneNormal = viewport.BasePlaneNormalOnPaper;
                    Point pt = Plane.Project(Point.Empty, viewportPlaneNormal, line.S, zVector);
                    line.S = pt;
                    Point point3 = Point.ZVector;
                    Point point4 = viewport.BasePlaneNormalOnPaper;
                    Point point5 = Plane.Project(Point.Empty, point4, line.E, point3);
                    line.E = point5;
                    Matrix transformMatrix_ = viewport.TransformReverseMatrix;
                    line.S.op_MultiplicationAssignment(transformMatrix_);
                    Matrix transformMatrix_2 = viewport.TransformReverseMatrix;
                    line.E.op_MultiplicationAssignment(transformMatrix_2);
                    Point basePlaneVector = viewport.BasePlaneVector;
                    Matrix matrix7 = Matrix.ToPlane(viewport.BasePlaneNormal, basePlaneVector);

                    line.S.op_MultiplicationAssignment(matrix7);
                    line.E.op_MultiplicationAssignment(matrix7);
                    vector.op_MultiplicationAssignment(matrix7);
                    
                }

            }
                
            // Without a viewport, no transform is applied and the vectors are used as given.
            if (!vector.IsNearXY() && !line.Vector.IsNearXY())
            {
                // The angle is made negative when IsRightVectorXY reports the line vector as lying
                // to the right of the vector.
                angle = vector.AngleXY(line.Vector);
                                   
                if (vector.IsRightVectorXY(line.Vector))
                {
                    angle *= -1.0;
                }

                // The reversed vector is measured too, and the angle with the smaller magnitude
                // wins. For example, if the vector is 150 degrees off and its reverse 30 degrees
                // off, the reverse's signed 30 is kept, so a direction and its opposite give the
                // same turn.
                vector.Reverse();

                double reverse = vector.AngleXY(line.Vector);
                if (vector.IsRightVectorXY(line.Vector))
                {
                    reverse *= -1.0;
                }

                double magnitude = Abs(angle);
                if (magnitude > Abs(reverse))
                {
                    angle = reverse;
                }

                // A value near 180 degrees is folded to 0, since a half turn maps a line onto
                // itself.
                if (Calc.IsNearValue(angle, 180))
                {
                    angle = 0;
                }
                GC.KeepAlive(this);

                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Returns the first entity, walking the viewport's draw list backwards from its tail, that
        /// has a search point inside a small range around the picked point. Returns null when the
        /// point lacks a drawing panel, layout or viewport, or when nothing matches.
        /// </summary>
        protected DbEntity FindEntity(SelectedPoint selectedPoint, int searchEntNo)
        {
            if (selectedPoint.DrawingPanel == null)
            {
                return null;
            }

            if (selectedPoint.Layout == null)
            {
                return null;
            }

            if (selectedPoint.Viewport == null)
            {
                return null;
            }


            System.Drawing.RectangleF searchRange = new System.Drawing.RectangleF();

            // In script mode the range is a square of side Scale × 5, centred on the paper point
            // minus the viewport offset. For example, Scale 100 and point (1000, 2000) give a
            // 500-wide square starting at (750, 1750).
            if (Application.Script.Start)
            {
                Point searchPoint = selectedPoint.Viewport.PointToPaper(selectedPoint.Point);
                searchPoint.op_SubtractionAssignment(selectedPoint.Viewport.Offset);

                double length = selectedPoint.Viewport.Scale * 5; // スクリーン上で5mm
                double halfSize = length * 0.5;
                searchRange.X = (float)(searchPoint.X - halfSize);
                searchRange.Y = (float)(searchPoint.Y - halfSize);
                float farLength = (float)length;
                searchRange.Width = farLength;
                searchRange.Height = farLength;
            }
            else
            {

                // Interactively, the paper point is turned into a window point, and
                // SelectItem.GetSearchRange builds the range from the drawing panel.
                Point searchPoint = selectedPoint.Viewport.PointToPaper(selectedPoint.Point);
                PointF pt = searchPoint.op_Implicit();
                System.Drawing.Point point = selectedPoint.DrawingPanel.PointToWindow(pt);
                searchRange = SelectItem.GetSearchRange(selectedPoint.DrawingPanel, point, selectedPoint.Viewport);
            }

            // The range is stored in the viewport's SearchPointInfo before scanning. It stays set
            // when an entity is returned and is reset to null only when nothing matches.
            selectedPoint.Viewport.SearchPointInfo = new SearchPointInfo();
            selectedPoint.Viewport.SearchPointInfo.SearchRange = searchRange;

            DrawEntity drawEntity = selectedPoint.Viewport.DrawEntities.Tail;
            while (drawEntity != null)
            {
                // searchEntNo 0 accepts only electric wires, 2 accepts only facility entities that
                // are routes, and any other value accepts every facility entity.
                if (searchEntNo == 0)
                {
                    if (!(drawEntity.Entity is ElectricWire))
                    {
                        drawEntity = drawEntity.Prev;
                        continue;
                    }
                }
                else
                {
                    FacilityEntity facilityEntity = drawEntity.Entity as FacilityEntity;

                    if (facilityEntity == null)
                    {
                        drawEntity = drawEntity.Prev;
                        continue;
                    }

                    if (searchEntNo == 2)
                    {
                        bool isRoute = facilityEntity.IsRoute();

                        if (!isRoute)
                        {
                            drawEntity = drawEntity.Prev;
                            continue;
                        }
                    }
                }

                // An entity matches only when its draw entity passes IsSearchPoint and at least
                // one search point it creates before editing falls inside the range.
                if (drawEntity.IsSearchPoint(searchRange, selectedPoint.DrawingPanel.Scale, false))
                {
                    SearchPoints searchPoints = drawEntity.Entity.CreateSearchPointsBeforeEditing(selectedPoint.Viewport);
                    if (searchPoints != null && searchPoints.FindAll(searchRange).Count != 0)
                    {
                        GC.KeepAlive(this);
                        return drawEntity.Entity as DbEntity;
                    }
                }

                drawEntity = drawEntity.Prev;
            }

            selectedPoint.Viewport.SearchPointInfo = null;

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Lookups by type, entity key, ID, or external ID plus ID.
        /// </summary>
        protected DbEntity FindEntity(Type type)
        {
            DbEntity entity = this.database.FindEntity(type);
            GC.KeepAlive(this);
            return entity;
        }

        /// <summary>
        /// An EntityKey is split into its ExternalID and EntityID, the same two-part lookup as the
        /// last overload.
        /// </summary>
        protected DbEntity FindEntity(EntityKey key)
        {
            DbEntity entity = this.database.FindEntity(key.ExternalID, key.EntityID);
            GC.KeepAlive(this);
            return entity;
        }

        protected DbEntity FindEntity(uint id)
        {
            DbEntity entity = this.database.FindEntity(id);
            GC.KeepAlive(this);
            return entity;
        }

        protected DbEntity FindEntity(uint externalID, uint id)
        {
            DbEntity entity = this.database.FindEntity(externalID, id);
            GC.KeepAlive(this);
            return entity;
        }
    }

}
