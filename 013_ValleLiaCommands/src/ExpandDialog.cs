/*
 * Lets the user choose which properties of the picked entities the select-alike operation must
 * match, and where to search. Callers feed in facts about the picked entities through the Set
 * methods: entity kinds, drawing mode, zone and custom lists, and the subscript, panel and blink
 * flags. They then call UpdateControls, which enables only the check boxes that can apply; the
 * constructor never calls it, so until then every box is enabled. Each box reruns UpdateControls
 * when toggled. After the dialog closes, callers read the Enable properties, each true only for a
 * box that is both enabled and checked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using Application = ValleLia.Application;
using CategoryTypes = ValleLia.Tools.EntityInfo.CategoryTypes;

namespace ValleLia.Commands
{
    /// <summary>
    /// The dialog of the "select alike" operation: which properties the picked entity shares with
    /// the entities to select (each a check box; those that cannot apply to the picked entities
    /// are disabled), and where to select them: as a condition kept for later picks (target 0),
    /// in every drawing (1), or in the drawings of the picked entities (2).
    /// </summary>
    public class ExpandDialog : Form
    {
        /// <summary>
        /// The index of the checked button is the Target value, so the order of targetTexts must
        /// match 0, 1 and 2.
        /// </summary>
        private readonly RadioButton[] targetButtons = new RadioButton[3];
        private readonly CheckBox allDatabaseCheckBox = new CheckBox();
        private readonly CheckBox selectModuleCheckBox = new CheckBox();
        /// <summary>
        /// Holds the property boxes in FlagTexts order, with the zone list, the custom list and the
        /// subscript button placed right after the box each belongs to.
        /// </summary>
        private readonly FlowLayoutPanel flagPanel = new FlowLayoutPanel();
        /// <summary>
        /// Keyed by the first string of each FlagTexts entry; Flag and UpdateControls look boxes up
        /// by that key, and an unknown key throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, CheckBox> flags = new Dictionary<string, CheckBox>();
        private readonly ComboBox zoneComboBox = new ComboBox();
        private readonly ComboBox customComboBox = new ComboBox();
        private readonly Button subscriptButton = new Button();

        /// <summary>
        /// These flags are set by callers through the Set methods and read only by UpdateControls.
        /// </summary>
        private bool hasSymbolSubscript;
        private bool hasElParentBoard;
        private bool hasBlinkPartition;
        private bool hasRoom;
        private bool hasZone;
        private bool hasEntityTree;
        private DrawingMode drawingMode;
        /// <summary>
        /// Kinds and type names of every entity passed to SetEntityCategory. Nothing clears them,
        /// so they build up over the dialog's life, and a property is offered if any picked entity
        /// allows it.
        /// </summary>
        private readonly HashSet<CategoryTypes> categories = new HashSet<CategoryTypes>();
        private readonly List<string> entityTypes = new List<string>();

        // The properties offered, with the text shown for each.
        private static readonly string[][] FlagTexts = new string[][]
        {
            new[] { "EntityType", "要素の種類" }, new[] { "Layer", "レイヤー" }, new[] { "Color", "色" },
            new[] { "NearColor", "近い色" }, new[] { "CGColor", "CG色" }, new[] { "NearCGColor", "近いCG色" },
            new[] { "Pattern", "線種" }, new[] { "Width", "太さ" }, new[] { "ViewportName", "ビュー名" },
            new[] { "SharedViewportNames", "共有ビュー名" }, new[] { "Floor", "フロア" }, new[] { "Height", "高さ" },
            new[] { "Group", "グループ" }, new[] { "Room", "部屋" }, new[] { "RoomName", "部屋名" },
            new[] { "Zone", "ゾーン" }, new[] { "ZoneCategory", "ゾーンの分類" }, new[] { "ZoneName", "ゾーン名" },
            new[] { "EntityTree", "系統" }, new[] { "CustomProperty", "カスタム属性" },
            new[] { "TextSize", "文字の大きさ" }, new[] { "TextSizeUp", "文字の大きさ（以上）" }, new[] { "TextSizeDown", "文字の大きさ（以下）" },
            new[] { "Item", "部材" }, new[] { "ItemSize", "サイズ" }, new[] { "ItemThickness", "厚さ" },
            new[] { "ItemPurposeKind", "用途の種類" }, new[] { "ItemPurposeGroupName", "用途のグループ" }, new[] { "ItemPurposeName", "用途" },
            new[] { "Subscript", "記号の添字" }, new[] { "CircuitNumInfo", "回路番号" }, new[] { "CircuitNumSubscript", "回路番号の添字" },
            new[] { "BlinkPartition", "点滅区分" }, new[] { "ArticleMark", "条数記号" }, new[] { "ArticleMarkMaterial", "条数記号の材料" },
            new[] { "Construct", "工事区分" }, new[] { "ElCableWiringMaterialGroup", "配線材料のグループ" }, new[] { "ElCableWiringMaterial", "配線材料" },
            new[] { "FireCompartmentType", "防火区画の種類" }, new[] { "FireCompartmentArea", "防火区画の面積" }, new[] { "FireProof", "耐火" },
            new[] { "ArchitectureInfoMaterialName", "建築の材料名" }, new[] { "FireCompartmentPartsType", "防火区画部材の種類" },
            new[] { "FireCompartmentPartsShape", "防火区画部材の形状" }, new[] { "FireCompartmentPartsCertificationNumber", "防火区画部材の認定番号" },
            new[] { "DistinctionByLayer", "レイヤー別に区別する" },
        };

        public ExpandDialog()
        {
            Text = "一括選択";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(Application.DpiHelper.ToDevice(520), Application.DpiHelper.ToDevice(480));

            FlowLayoutPanel targetPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown };
            string[] targetTexts = { "以降の選択の条件にする", "すべての図面から選択する", "選択している図面から選択する" };
            for (int i = 0; i < targetButtons.Length; i++)
            {
                targetButtons[i] = new RadioButton { Text = targetTexts[i], AutoSize = true };
                targetPanel.Controls.Add(targetButtons[i]);
            }
            // The picked entities' drawings are the default target.
            targetButtons[2].Checked = true;
            allDatabaseCheckBox.Text = "外部参照図面も対象にする";
            allDatabaseCheckBox.AutoSize = true;
            selectModuleCheckBox.Text = "モジュールを一つとして選択する";
            selectModuleCheckBox.AutoSize = true;
            targetPanel.Controls.Add(allDatabaseCheckBox);
            targetPanel.Controls.Add(selectModuleCheckBox);

            flagPanel.Dock = DockStyle.Fill;
            flagPanel.AutoScroll = true;
            flagPanel.FlowDirection = FlowDirection.TopDown;
            flagPanel.WrapContents = true;
            // Each box's Tag holds its key, and each change reruns UpdateControls, which keeps
            // dependent controls such as DistinctionByLayer and the lists in step.
            foreach (string[] flag in FlagTexts)
            {
                CheckBox checkBox = new CheckBox { Text = flag[1], AutoSize = true, Tag = flag[0] };
                checkBox.CheckedChanged += (sender, e) => UpdateControls();
                flags[flag[0]] = checkBox;
                flagPanel.Controls.Add(checkBox);
                if (flag[0] == "ZoneName")
                {
                    zoneComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    flagPanel.Controls.Add(zoneComboBox);
                }
                else if (flag[0] == "CustomProperty")
                {
                    customComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    flagPanel.Controls.Add(customComboBox);
                }
                else if (flag[0] == "CircuitNumSubscript")
                {
                    subscriptButton.Text = "...";
                    subscriptButton.AutoSize = true;
                    // Each click opens a new modeless instance, owned by this dialog and given
                    // this dialog.
                    subscriptButton.Click += (sender, e) => new ExpandCircuitNumSubscriptDialog(this).Show(this);
                    flagPanel.Controls.Add(subscriptButton);
                }
            }

            FlowLayoutPanel buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            Button cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel };
            // OK closes the dialog directly with no check that any property is chosen; SelectCheck
            // tells callers whether one was.
            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Controls.Add(okButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            // The fill panel is added first because docked controls are laid out from the last
            // added, so the bottom and top panels take their edges before the property panel fills
            // the rest.
            Controls.Add(flagPanel);
            Controls.Add(buttonPanel);
            Controls.Add(targetPanel);
            // Only the first circuit-number subscript is matched until this is changed.
            CircuitNumSubscriptChecked1 = true;
            Application.DpiHelper.SetupDefaultFont(this);
        }

        private bool Flag(string name)
        {
            CheckBox checkBox = flags[name];
            // A checked box that UpdateControls has disabled counts as unchecked, so an earlier
            // choice cannot apply to entities it does not fit. Its Checked state is kept, so the
            // choice comes back if the box is enabled again.
            return checkBox.Enabled && checkBox.Checked;
        }

        /// <summary>0: keep as a condition for later picks; 1: every drawing; 2: the picked entities' drawings.</summary>
        public int Target
        {
            // Radio buttons in one panel exclude each other and the constructor checks the third,
            // so this returns 0 to 2. It would return -1 only if no button were checked.
            get { return Array.FindIndex(targetButtons, button => button.Checked); }
        }

        /// <summary>
        /// Returns the check mark whatever the box's enabled state, so callers see it even when
        /// target 0 has disabled the box.
        /// </summary>
        public bool AllDatabase { get { return allDatabaseCheckBox.Checked; } }

        public bool EnabledSelectModule
        {
            get { return selectModuleCheckBox.Checked; }
            set { selectModuleCheckBox.Checked = value; }
        }

        /// <summary>True when at least one property is chosen.</summary>
        public bool SelectCheck
        {
            get
            {
                foreach (string name in flags.Keys)
                {
                    // DistinctionByLayer is skipped because it is enabled only together with
                    // Color, NearColor, Pattern or Width, so on its own it chooses nothing.
                    if (name != "DistinctionByLayer" && Flag(name))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Each Enable property is Flag for its own key; the few exceptions below add another
        /// condition.
        /// </summary>
        public bool EnableViewportName { get { return Flag("ViewportName"); } }
        public bool EnableSharedViewportNames { get { return Flag("SharedViewportNames"); } }
        public bool EnableLayer { get { return Flag("Layer"); } }
        public bool EnableColor { get { return Flag("Color"); } }
        public bool EnableCGColor { get { return Flag("CGColor"); } }
        public bool EnablePattern { get { return Flag("Pattern"); } }
        public bool EnableWidth { get { return Flag("Width"); } }
        public bool EnableEntityType { get { return Flag("EntityType"); } }
        public bool EnableNearColor { get { return Flag("NearColor"); } }
        public bool EnableNearCGColor { get { return Flag("NearCGColor"); } }
        public bool EnableFloor { get { return Flag("Floor"); } }
        public bool EnableHeight { get { return Flag("Height"); } }
        public bool IsDistinctionByLayer { get { return Flag("DistinctionByLayer"); } }
        public bool EnableRoom { get { return Flag("Room"); } }
        public bool EnableRoomName { get { return Flag("RoomName"); } }
        public bool EnableZone { get { return Flag("Zone"); } }
        public bool EnableZoneCategory { get { return Flag("ZoneCategory"); } }
        public bool EnableZoneName { get { return Flag("ZoneName"); } }
        public bool EnableEntityTree { get { return Flag("EntityTree"); } }
        /// <summary>
        /// This also needs a selected entry, so a checked box with nothing selected gives false,
        /// and CustomPropertyParameter is then null.
        /// </summary>
        public bool EnableCustomProperty { get { return Flag("CustomProperty") && customComboBox.SelectedItem != null; } }
        public bool EnableTextSize { get { return Flag("TextSize"); } }
        public bool EnableTextSizeUp { get { return Flag("TextSizeUp"); } }
        public bool EnableTextSizeDown { get { return Flag("TextSizeDown"); } }
        public bool EnableGroup { get { return Flag("Group"); } }
        public bool EnableItem { get { return Flag("Item"); } }
        public bool EnableItemSize { get { return Flag("ItemSize"); } }
        public bool EnableItemThickness { get { return Flag("ItemThickness"); } }
        public bool EnableItemPurposeKind { get { return Flag("ItemPurposeKind"); } }
        public bool EnableItemPurposeGroupName { get { return Flag("ItemPurposeGroupName"); } }
        public bool EnableItemPurposeName { get { return Flag("ItemPurposeName"); } }
        public bool EnableSubscript { get { return Flag("Subscript"); } }
        public bool EnableCircuitNumInfo { get { return Flag("CircuitNumInfo"); } }
        /// <summary>
        /// The circuit-number box must be enabled and checked, and each of the three subscript
        /// settings then decides whether that subscript is compared.
        /// </summary>
        public bool EnableCircuitNumSubscript { get { return Flag("CircuitNumSubscript") && CircuitNumSubscriptChecked1; } }
        public bool EnableCircuitNumSubscript2 { get { return Flag("CircuitNumSubscript") && CircuitNumSubscriptChecked2; } }
        public bool EnableCircuitNumSubscript3 { get { return Flag("CircuitNumSubscript") && CircuitNumSubscriptChecked3; } }
        public bool EnableBlinkPartition { get { return Flag("BlinkPartition"); } }
        public bool EnableArticleMark { get { return Flag("ArticleMark"); } }
        public bool EnableArticleMarkMaterial { get { return Flag("ArticleMarkMaterial"); } }
        public bool EnableConstruct { get { return Flag("Construct"); } }
        public bool EnableElCableWiringMaterialGroup { get { return Flag("ElCableWiringMaterialGroup"); } }
        public bool EnableElCableWiringMaterial { get { return Flag("ElCableWiringMaterial"); } }
        public bool EnableFireCompartmentType { get { return Flag("FireCompartmentType"); } }
        public bool EnableFireCompartmentArea { get { return Flag("FireCompartmentArea"); } }
        public bool EnableFireProof { get { return Flag("FireProof"); } }
        public bool EnableArchitectureInfoMaterialName { get { return Flag("ArchitectureInfoMaterialName"); } }
        public bool EnableFireCompartmentPartsType { get { return Flag("FireCompartmentPartsType"); } }
        public bool EnableFireCompartmentPartsShape { get { return Flag("FireCompartmentPartsShape"); } }
        public bool EnableFireCompartmentPartsCertificationNumber { get { return Flag("FireCompartmentPartsCertificationNumber"); } }

        /// <summary>Which of the three circuit-number subscripts are matched (the first alone by default).</summary>
        public bool CircuitNumSubscriptChecked1 { get; set; }
        public bool CircuitNumSubscriptChecked2 { get; set; }
        public bool CircuitNumSubscriptChecked3 { get; set; }

        /// <summary>The zone category matched by zone name.</summary>
        public string ZoneName { get { return zoneComboBox.SelectedItem as string; } }

        /// <summary>The custom property matched.</summary>
        public string CustomPropertyParameter
        {
            get
            {
                // The as cast gives null both when nothing is selected and when the item is not a
                // CustomInfo.
                CustomInfo info = customComboBox.SelectedItem as CustomInfo;
                return info == null ? null : info.Parameter;
            }
        }

        /// <summary>
        /// These three setters only store the flag; nothing changes on screen until UpdateControls
        /// runs.
        /// </summary>
        public void SetSameSymbolSubscript(bool has) { hasSymbolSubscript = has; }

        public void SetSameFacilityElParentBoardProperty(bool has) { hasElParentBoard = has; }

        public void SetSameBlinkPartition(bool has) { hasBlinkPartition = has; }

        /// <summary>Offers the zone categories; false when there is none.</summary>
        public bool SetZoneName(List<string> zoneNames)
        {
            // The list is cleared first, so a second call replaces it; a null list behaves like an
            // empty one.
            zoneComboBox.Items.Clear();
            if (zoneNames != null)
            {
                foreach (string name in zoneNames)
                {
                    zoneComboBox.Items.Add(name);
                }
            }
            if (zoneComboBox.Items.Count > 0)
            {
                // Selecting the first category keeps ZoneName non-null whenever the list has
                // entries.
                zoneComboBox.SelectedIndex = 0;
            }
            return zoneComboBox.Items.Count > 0;
        }

        /// <summary>
        /// The room properties, zone properties and EntityTree box each depend on one of these
        /// flags; room and zone properties also need model mode.
        /// </summary>
        public void SetGroupBoxSpaceAndEntityTree(bool room, bool zone, bool entityTree)
        {
            hasRoom = room;
            hasZone = zone;
            hasEntityTree = entityTree;
        }

        /// <summary>Offers the custom properties of the picked entity.</summary>
        public void SetCustomInfos(CustomInfos customInfos)
        {
            customComboBox.Items.Clear();
            if (customInfos != null)
            {
                foreach (CustomInfo info in customInfos)
                {
                    customComboBox.Items.Add(info);
                }
            }
            // The list holds CustomInfo objects and shows their Parameter, which
            // CustomPropertyParameter reads back.
            customComboBox.DisplayMember = "Parameter";
            if (customComboBox.Items.Count > 0)
            {
                // A non-empty list is what enables the CustomProperty box in UpdateControls.
                customComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>Notes the kind of a picked entity, which decides the properties offered.</summary>
        public void SetEntityCategory(SelectedEntity item)
        {
            // A null item, or an item without an entity, adds nothing.
            if (item == null || item.Entity == null)
            {
                return;
            }
            categories.Add(item.Entity.TargetEntityCategoryType);
            // A null type name is stored as empty, so the substring test in IsExpandSleeveType
            // never meets null.
            entityTypes.Add(item.Entity.TargetEntityType ?? string.Empty);
        }

        public void SetDrawingMode(DrawingMode mode)
        {
            drawingMode = mode;
        }

        /// <summary>True when a picked entity is a sleeve (pipe number).</summary>
        public bool IsExpandSleeveType()
        {
            // The type-name test is a case-sensitive substring match, so any type name containing
            // Sleeve counts even when its kind is not SleeveInsert.
            return categories.Contains(CategoryTypes.SleeveInsert) || entityTypes.Exists(type => type.Contains("Sleeve"));
        }

        private bool IsAny(params CategoryTypes[] types)
        {
            // True if any picked entity has one of the given kinds. With no entity passed in it is
            // always false, which disables every kind-dependent box.
            foreach (CategoryTypes type in types)
            {
                if (categories.Contains(type))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Enables each property only where it can apply: model-space properties (floor, height,
        /// rooms, zones) in model mode, text sizes for texts, parts properties for services
        /// entities, fire-compartment properties for architecture; the zone and custom lists
        /// only with their boxes checked.
        /// </summary>
        public void UpdateControls()
        {
            // A mix of picks widens what is offered: a text and a pipe together enable both the
            // text sizes and the parts properties.
            bool model = drawingMode == DrawingMode.Model;
            bool facility = IsAny(CategoryTypes.Pipe, CategoryTypes.Duct, CategoryTypes.Electric, CategoryTypes.Machine, CategoryTypes.Symbol, CategoryTypes.SleeveInsert, CategoryTypes.Steel);
            bool electric = IsAny(CategoryTypes.Electric);
            bool architecture = IsAny(CategoryTypes.Architecture);
            bool text = IsAny(CategoryTypes.Text, CategoryTypes.Measure);
            foreach (KeyValuePair<string, CheckBox> pair in flags)
            {
                bool enabled;
                switch (pair.Key)
                {
                    case "Floor": case "Height": enabled = model; break;
                    case "Room": case "RoomName": enabled = model && hasRoom; break;
                    case "Zone": case "ZoneCategory": case "ZoneName": enabled = model && hasZone; break;
                    case "EntityTree": enabled = hasEntityTree; break;
                    // Depends only on whether SetCustomInfos supplied entries, not on the entity
                    // kinds.
                    case "CustomProperty": enabled = customComboBox.Items.Count > 0; break;
                    case "TextSize": case "TextSizeUp": case "TextSizeDown": enabled = text; break;
                    case "Item": case "ItemSize": case "ItemThickness": case "ItemPurposeKind": case "ItemPurposeGroupName": case "ItemPurposeName":
                    case "Construct": enabled = facility; break;
                    case "Subscript": enabled = hasSymbolSubscript; break;
                    case "CircuitNumInfo": case "CircuitNumSubscript": enabled = hasElParentBoard; break;
                    case "BlinkPartition": enabled = hasBlinkPartition; break;
                    case "ArticleMark": case "ArticleMarkMaterial": case "ElCableWiringMaterialGroup": case "ElCableWiringMaterial": enabled = electric; break;
                    case "FireCompartmentType": case "FireCompartmentArea": case "FireProof": case "ArchitectureInfoMaterialName":
                    case "FireCompartmentPartsType": case "FireCompartmentPartsShape": case "FireCompartmentPartsCertificationNumber": enabled = architecture; break;
                    // Color, Pattern, Width and NearColor fall to the default case and are always
                    // enabled, so this depends only on their check marks and not on loop order.
                    // For example, checking Width enables DistinctionByLayer, and unchecking all
                    // four disables it, so IsDistinctionByLayer turns false.
                    case "DistinctionByLayer": enabled = Flag("Color") || Flag("Pattern") || Flag("Width") || Flag("NearColor"); break;
                    // Keys not listed, such as Layer, Color or Group, are enabled for every
                    // entity.
                    default: enabled = true; break;
                }
                // Changing Enabled leaves Checked as it is, so CheckedChanged is not raised and
                // this loop does not rerun UpdateControls.
                pair.Value.Enabled = enabled;
            }
            // The zone list is usable when either zone box is enabled and checked; ZoneName is
            // read whatever the list's state.
            zoneComboBox.Enabled = Flag("ZoneName") || Flag("Zone");
            customComboBox.Enabled = flags["CustomProperty"].Enabled && flags["CustomProperty"].Checked;
            subscriptButton.Enabled = Flag("CircuitNumSubscript");
            // Disabled while target 0 is checked. The target is read only when this method runs,
            // and the radio buttons have no handler that reruns it.
            allDatabaseCheckBox.Enabled = Target != 0;
        }
    }
}
