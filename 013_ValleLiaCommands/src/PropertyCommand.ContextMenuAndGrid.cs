/*
 * Builds the property command's context menus from ContextMenuInfo definitions, creates the
 * property grid's value cells, and turns grid edits and link opens into document commands. The
 * menu builder is recursive: CreateContextMenu walks the items through CreateContextMenuItem,
 * which hands popups to CreateContextMenuPopupItem, which calls CreateContextMenuItem again for
 * its children. A ref flag is shared through that recursion so only the first default command
 * reached gets bold text. Separators are held back and added only before a later visible item, and
 * only if something is already in the list, so leading, trailing and repeated separators drop out.
 * CreatePropertyValueCell picks a cell class from the PropertyInfo's cell type, sets it up from
 * the database and application lists, then fills the fields every cell shares; GetPropertyText
 * reuses it only to read the display text.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;

using ValleLia;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Commands
{
	public partial class PropertyCommand : Command, IMainFormSelectBarValueListCreator
	{
		#region Context Menu
		/// <summary>
		/// Looks up the menu definition for the current context menu types and returns the first
		/// enabled default command that would be shown, encoded as its ID alone when Arg is empty,
		/// or as "ID|Arg" otherwise. For example, ID Cmd.Common.Delete with Arg "a" gives
		/// "Cmd.Common.Delete|a". Returns null when there is no definition or when no default item
		/// qualifies.
		/// </summary>
		private string GetDefaultCommandInContextMenu ()
		{
			var contextMenuInfo = Application.ContextMenuInfos.GetContextMenuInfo (GetContextMenuTypes ());

			if (contextMenuInfo is null) {

				return null;
			}

			foreach (ContextMenuCommandItem item in contextMenuInfo.FindDefaultCommandItems ()) {

				if (!item.Enable) {

					continue;
				}

				string title = item.Name;
				string arg = item.Arg;
				string trackerOption = item.ID;

				// The menu item is built here only to test whether the command can be created and
				// whether it is enabled. A disabled command still counts unless HideDisable is
				// set, which is the same rule CreateContextMenuItem uses to drop items.
				var menu = Application.MainForm.CreateCommandMenuItem (trackerOption, arg, title);

				if (menu is not null && (menu.Enabled || !item.HideDisable)) {

					if (string.IsNullOrEmpty (item.Arg)) {

						return item.ID;
					}

					string ret = item.Arg;

					return $"{item.ID}|{ret}";
				}
			}

			return null;
		}
		private ContextMenuStrip CreateContextMenu (ContextMenuInfo info)
		{
			ToolStripItem item, separator = null;

			var menus = new List<ToolStripItem> ();

			bool addedDefaultCommand = false;

			// A separator item is only remembered here. It is written out later, when the next
			// real item arrives.
			foreach (ContextMenuItem cmi in info.Items) {

				// addedDefaultCommand is passed by ref through every level of popups, so bold text
				// is applied once for the whole menu and not once per submenu.
				item = CreateContextMenuItem (cmi, ref addedDefaultCommand);

				if (item is null) {

					continue;
				}

				if (item.Name == "Separator") {

					separator = item;

				} else {

					if (separator is not null) {

						// A separator met before any visible item is dropped, so the menu never
						// starts with one. A second separator in a row simply replaces the held
						// one.
						if (menus.Count > 0) {

							menus.Add (separator);
						}

						separator = null;
					}

					menus.Add (item);
				}
			}

			var menu = new ValleLia.Forms.Controls.ContextMenuStrip ();
			menu.SuspendLayout ();
			menu.Items.AddRange (menus.ToArray ());

			return menu;
		}
		/// <summary>
		/// Returns null when no menu definition exists for these types. Otherwise it builds the
		/// menu from that definition.
		/// </summary>
		private ContextMenuStrip CreateContextMenu (StringCollection contextMenuTypes)
		{
			var info = Application.ContextMenuInfos.GetContextMenuInfo (contextMenuTypes);

			if (info is null) {

				return null;
			}

			return CreateContextMenu (info);
		}
		/// <summary>
		/// Returns a separator, a popup, or a command item for one definition entry. It returns
		/// null for a command whose Enable is false, for one MainForm cannot create, and for a
		/// disabled command marked HideDisable. Null results are skipped by the callers.
		/// </summary>
		private ToolStripItem CreateContextMenuItem (ContextMenuItem item, ref bool addedDefaultCommand)
		{
			ToolStripItem ret = null;

			if (item.IsSeparator) {

				ret = new ValleLia.Forms.Controls.ToolStripSeparator ();

			} else if (item.IsPopup) {

				ret = CreateContextMenuPopupItem ((ContextMenuPopupItem)item, ref addedDefaultCommand);

			} else if (item.IsCommand) {

				var commandItem = (ContextMenuCommandItem)item;

				if (commandItem.Enable) {

					string title = commandItem.Name;
					string arg = commandItem.Arg;
					string trackerOption = commandItem.ID;

					ret = Application.MainForm.CreateCommandMenuItem (trackerOption, arg, title);

					if (ret is not null) {

						if (!ret.Enabled && commandItem.HideDisable) {

							ret = null;

						} else if (commandItem.Default && !addedDefaultCommand) {

							// Font is immutable, so a new bold font is built from the item's
							// current font.
							ret.Font = new Font (ret.Font, FontStyle.Bold);
							addedDefaultCommand = true;
						}
					}
				}
			}

			return ret;
		}
		/// <summary>
		/// A popup whose definition carries a command item becomes that command's menu item,
		/// created with the extra true argument, and its children hang beneath it. Without a usable
		/// command it becomes a plain item with the Name "Popup". An empty popup is returned as
		/// null only under the rules checked at the end of this method.
		/// </summary>
		private ToolStripMenuItem CreateContextMenuPopupItem (ContextMenuPopupItem popupItem, ref bool addedDefaultCommand)
		{
			ToolStripMenuItem ret = null;

			ToolStripItem item, separator = null;

			ContextMenuCommandItem commandItem = popupItem.CommandItem;

			var baseFont = null as Font;

			if (commandItem is not null && commandItem.Enable) {

				string title = commandItem.Name;
				string arg = commandItem.Arg;
				string trackerOption = commandItem.ID;

				ret = Application.MainForm.CreateCommandMenuItem (trackerOption, arg, title, true);

				if (ret is not null) {

					// For a split item, ItemEnabled, the state of the command part, decides
					// visibility rather than the whole item's Enabled.
					bool enabled = ret is ToolStripSplitMenuItem ssm ? ssm.ItemEnabled : ret.Enabled;

					if (enabled || !popupItem.CommandItem.HideDisable) {

						if (popupItem.CommandItem.Default && !addedDefaultCommand) {

							// The unbolded font is saved so that children added below get it back
							// instead of inheriting the bold parent font.
							baseFont = ret.Font;
							ret.Font = new Font (baseFont, FontStyle.Bold);
							addedDefaultCommand = true;
						}
					}
				}
			}

			if (ret is null) {

				ret = new ToolStripMenuItem {
					Text = popupItem.Name,
					Name = "Popup"
				};
			}

			foreach (ContextMenuItem cmi in popupItem.Items) {

				item = CreateContextMenuItem (cmi, ref addedDefaultCommand);

				if (item is null) {

					continue;
				}

				// baseFont is set only when this popup took the default bold, so children of other
				// popups keep their own fonts.
				if (baseFont is not null) {

					item.Font = baseFont;
				}

				if (item.Name == "Separator") {

					separator = item;

				} else {

					if (separator is not null) {

						if (ret.DropDownItems.Count > 0) {

							ret.DropDownItems.Add (separator);
						}

						separator = null;
					}

					ret.DropDownItems.Add (item);
				}
			}

			// With no children, a plain "Popup" item is dropped. A command popup whose split part
			// is disabled and marked HideDisable is also dropped. Any other command popup stays as
			// a lone command item.
			if (ret.DropDownItems.Count <= 0) {

				if (ret.Name == "Popup") {

					return null;
				}

				if (popupItem.CommandItem is not null && popupItem.CommandItem.HideDisable) {

					if (ret is ToolStripSplitMenuItem ssm && !ssm.ItemEnabled) {

						return null;
					}
				}
			}

			return ret;
		}
		/// <summary>
		/// Appends fixed commands to an existing menu for selected marker shapes, and returns
		/// without change when the selection or the type list is empty. The Pin and Text entries
		/// are added only when exactly one type is listed and it matches. Delete is added whenever
		/// any selected entity is a marker shape, so a mix of pins and texts gets only Delete.
		/// contextMenu is not replaced, but it must be non-null once an item is added.
		/// </summary>
		private void AddContextMenuItemMarkerShapesForViewer (StringCollection types, ref ContextMenuStrip contextMenu)
		{
			if (selectEntity is null || selectEntity.Items.Count < 1) {

				return;
			}

			if (types is null || types.Count < 1) {

				return;
			}

			bool markerShape = false;
			bool pin = false;
			bool text = false;

			foreach (DbEntity dbe in selectEntity.GetEntities ()) {

				// Pin and Text flags are set only for entities that are also marker shapes. A
				// plain Pin that is not a marker shape sets nothing.
				if (dbe is IMarker m && m.IsMarkerShape) {

					markerShape = true;

					if (dbe is Pin) {

						pin = true;

					} else if (dbe is Text) {

						text = true;
					}
				}
			}

			if (types.Count == 1) {

				ToolStripMenuItem menu;

				if (pin) {

					if (types[0] == "Pin") {

						menu = Application.MainForm.CreateCommandMenuItem ("Cmd.Drawing.Marker.Action", "", "アクションを実行");

						if (menu is not null) {

							// The first entry of each pair is bold and the second regular, which
							// marks the first as the main action in the menu.
							menu.Font = new Font (menu.Font, FontStyle.Bold);

							contextMenu.Items.Add (menu);
						}

						menu = Application.MainForm.CreateCommandMenuItem ("Cmd.Drawing.Marker.EditMarker", "", "編集");

						if (menu is not null) {

							menu.Font = new Font (menu.Font, FontStyle.Regular);

							contextMenu.Items.Add (menu);
						}
					}
				}

				if (text) {

					if (types[0] == "Text") {

						menu = Application.MainForm.CreateCommandMenuItem ("Cmd.General.TextEdit", "", "編集");

						if (menu is not null) {

							menu.Font = new Font (menu.Font, FontStyle.Bold);

							contextMenu.Items.Add (menu);
						}

						menu = Application.MainForm.CreateCommandMenuItem ("Cmd.General.TextResize", "", "文字のサイズ変更");

						if (menu is not null) {

							menu.Font = new Font (menu.Font, FontStyle.Regular);

							contextMenu.Items.Add (menu);
						}
					}
				}
			}

			if (markerShape) {

				ToolStripMenuItem menu = Application.MainForm.CreateCommandMenuItem ("Cmd.Common.Delete", "", "削除");

				if (menu is not null) {

					menu.Font = new Font (menu.Font, FontStyle.Regular);

					contextMenu.Items.Add (menu);
				}
			}
		}
		/// <summary>
		/// Builds a submenu with one entry for each recent command ID that MainForm can still
		/// create. IDs it cannot create are left out. The submenu is returned disabled, not null,
		/// when no entries remain.
		/// </summary>
		private ToolStripMenuItem CreateContextMenuRecentItem ()
		{
			var recentMenu = new ToolStripMenuItem {
				Text = "最近使ったコマンド"
			};

			string[] ids = Application.RecentCommands.GetIDs ();

			for (int i = 0; i < ids.Length; i++) {

				string id = ids[i];

				var menu = Application.MainForm.CreateCommandMenuItem (id, null, null);

				if (menu is not null) {

					recentMenu.DropDownItems.Add (menu);
				}
			}

			if (recentMenu.DropDownItems.Count <= 0) {

				recentMenu.Enabled = false;
			}

			return recentMenu;
		}
		/// <summary>
		/// Closes the panel's open dropdown, then asks the document to show the viewport bar for
		/// the panel's value list index and lookup mode. The bool is written into the command
		/// string as True or False.
		/// </summary>
		private void ViewMenuPanel_ButtonClicked (object @object, EventArgs e)
		{
			var p = (ViewportBarMenuPanel)@object;

			if (p.ContextMenu is not null) {

				p.ContextMenu.Close ();
			}

			bool isLookUp = p.IsLookUp;
			int index = p.ValueListsIndex;

			Document.OnCommand (string.Format ("Cmd.Drawing.ViewportBarShow|{0}|{1}", index, isLookUp));
		}


		#endregion

		#region Option specifics

		// オプション値に従って、冗長なルートハンドルを削除する
		private void RemoveRouteHandleForElectricOption (DbEntity entity, Trackers trackers)
		{
			// Pipes and ducts keep only trackers with no command or with a command starting with
			// Cmd.Common.Move or Cmd.Common.Rotate; every other tracker is removed. Machines
			// remove just the trackers their RemovePipeCreateTracker accepts. Other entities are
			// left unchanged.
			if (entity is FacilityEntity fe) {

				if (fe.IsPipe () || fe.IsDuct ()) {

					// The list is walked from the end so that removing a tracker does not shift
					// entries that have not been visited yet.
					for (int i = trackers.List.Count - 1; i >= 0; i--) {

						// Stops the loop if the list has become shorter than the current index.
						if (trackers.List.Count - 1 < i) {

							break;
						}

						Tracker tracker = trackers.List[i];

						if (string.IsNullOrEmpty (tracker.Command)) { 

							continue; 
						}
						if (tracker.Command.StartsWith ("Cmd.Common.Move")) {

							continue;
						}
						if (tracker.Command.StartsWith ("Cmd.Common.Rotate")) {

							continue;
						}

						trackers.Remove (tracker);
					}
				
				} else if (fe.IsMachine ()) {

					for (int i = trackers.List.Count - 1; i >= 0; i--) {

						if (trackers.List.Count - 1 < i) {

							break;
						}

						Tracker tracker = trackers.List[i];

						if (!string.IsNullOrEmpty (tracker.Command) &&
							fe.RemovePipeCreateTracker (tracker.Command)) {

							trackers.Remove (tracker);
						}
					}
				}
			}
		}

		#endregion

		#region Property DataGridView

		/// <summary>
		/// Maps info.CellType to a cell class and sets it up from the database or application
		/// lists. After the switch it sets the ID, parameter fields, auto-update flags, value and
		/// per-entity property map that every cell shares.
		/// </summary>
		public PropertyDataGridViewValueCell CreatePropertyValueCell (Database database, PropertyInfo info, string formatName, string value, System.Collections.Generic.Dictionary<EntityKey, PropertyInfo> propertyInfoPerEntityKey)
		{
			PropertyDataGridViewValueCell ret;

			switch (info.CellType) {

				case PropertyCellType.Number:
				case PropertyCellType.Size:
				case PropertyCellType.Angle: 
				case PropertyCellType.String:
				case PropertyCellType.StringNoEdit:

				case PropertyCellType.PipeMaterial:
				case PropertyCellType.ElectricMaterial:
				case PropertyCellType.InfrastructureMaterial:
				case PropertyCellType.LegendPatternValue:
				case PropertyCellType.VerticalWallHeight: {
						var val = new PropertyDataGridViewTextValueCell ();

						val.CellType = info.CellType;
						val.ID = info.ID;

						if (!string.IsNullOrEmpty (info.FormatID)) {

							string id = info.FormatID;
							// When no value list is registered under FormatID, Format is left
							// unset.
							var valueList = Application.ValueLists[id];

							if (valueList is not null) {

								// A given format name is first normalised with GetParameterType
								// and then looked up by name. With no format name, the list's
								// first value is used as the default.
								if (!string.IsNullOrEmpty (formatName)) {

									formatName = ValleLia.Math.StringConvert.GetParameterType (formatName);

									val.Format = valueList.get_ValueOfName (formatName);

								} else {

									val.Format = valueList.get_ValueOfIndex (0);
								}
							}
						}

						if (!string.IsNullOrEmpty (info.ValueListID)) {

							val.ValueList = CreateValueList (database, info.ValueListID, value);
						}

						// An editor is created only when both the assembly and the type name are
						// given. A failed creation leaves ValueEditor null.
						if (!string.IsNullOrEmpty (info.AssemblyName) && !string.IsNullOrEmpty (info.TypeName)) {

							val.ValueEditor = CreateValueEditor (database, info.AssemblyName, info.TypeName);
						}

						if (!string.IsNullOrEmpty (info.Command)) {

							val.Command = info.Command;
						}

						ret = val;

						break;
					}

				case PropertyCellType.Point: {
						var val = new PropertyDataGridViewPointValueCell ();

						ret = val;

						break;
					}

				case PropertyCellType.Layer: {
						var val = new PropertyDataGridViewLayerValueCell ();

						val.Command = this;
						val.Database = database;

						ret = val;

						break;
					}

				case PropertyCellType.Color: {
						var val = new PropertyDataGridViewColorValueCell ();

						val.Colors = database.Colors;

						ret = val;

						break;
					}

				case PropertyCellType.Width: {
						var val = new PropertyDataGridViewWidthValueCell ();

						val.Widths = database.Widths;

						ret = val;

						break;
					}

				case PropertyCellType.Pattern: {
						var val = new PropertyDataGridViewPatternValueCell ();

						val.Patterns = database.Patterns;

						ret = val;

						break;
					}

				case PropertyCellType.HatchStyle: {
						var val = new PropertyDataGridViewHatchStyleValueCell ();

						val.HatchStyles = Application.HatchStyles;

						ret = val;

						break;
					}

				case PropertyCellType.CGColor: {
						var val = new PropertyDataGridViewCGColorValueCell ();

						ret = val;

						break;
					}

				case PropertyCellType.Font: {
						var val = new PropertyDataGridViewFontValueCell ();

						val.FontFamilies = ValleLia.Forms.ControlPaint.GetFontFamilies ();

						ret = val;

						break;
					}

				case PropertyCellType.EdgeMark: {

						ret = new PropertyDataGridViewEdgeMarkValueCell ();

						break;
					}

				case PropertyCellType.PurposeMark: {

						ret = new PropertyDataGridViewPurposeMarkValueCell ();

						break;
					}

				case PropertyCellType.SubSet: {
						var val = new PropertyDataGridViewSubSetValueCell ();

						if (!string.IsNullOrEmpty (info.ValueListID)) {

							val.ValueList = CreateValueList (database, info.ValueListID, value);
							// IsSubText is true when the list ID contains either of these two
							// names.
							val.IsSubText = info.ValueListID.Contains ("PartsSubSetElBusduct") || info.ValueListID.Contains ("PartsSubSetElRack");
						}

						var order = new PartsSubSetOrder ();

						// The sorter is built from the part order read from the document settings,
						// so the tree combo box follows that order.
						order.Load (database.DocumentSettings);

						val.TreeViewNodeSorter = new Entities.Facility.PartsSubSet.TreeComboBoxSorter (order);

						ret = val;

						break;
					}

				case PropertyCellType.ArticleMark: {
						var val = new PropertyDataGridViewArticleMarkValueCell ();

						val.Database = database;

						ret = val;

						break;
					}

				case PropertyCellType.ConstructDivision: {
						var val = new PropertyDataGridViewConstructDivisionValueCell ();

						val.Database = database;

						ret = val;

						break;
					}

				case PropertyCellType.SharedViewportNames: {
						var val = new PropertyDataGridViewSharedViewportNamesPropertyCell ();

						val.Command = info.Command;
						val.CellType = PropertyCellType.StringNoEdit;		// Don't remove this assignment

						ret = val;

						break;
					}

				case PropertyCellType.SubColor: {
						var val = new PropertyDataGridViewColorValueCell ();

						val.Colors = database.Colors;
						val.SubColor = true;

						ret = val;

						break;
					}

				case PropertyCellType.SubWidth: {
						var val = new PropertyDataGridViewWidthValueCell ();

						val.Widths = database.Widths;
						val.SubWidth = true;

						ret = val;

						break;
					}

				case PropertyCellType.SubPattern: {
						var val = new PropertyDataGridViewPatternValueCell ();

						val.Patterns = database.Patterns;
						val.SubPattern = true;

						ret = val;

						break;
					}

				case PropertyCellType.TreeListSpaceWidth: {
						var val = new PropertyDataGridViewWidthValueCell ();

						// The TreeListSpace width and pattern cells switch on SingleMode.
						// Otherwise they match the plain Width and Pattern cells.
						val.SingleMode = true;
						val.Widths = database.Widths;

						ret = val;

						break;
					}

				case PropertyCellType.TreeListSpacePattern: {
						var val = new PropertyDataGridViewPatternValueCell ();

						val.SingleMode = true;
						val.Patterns = database.Patterns;

						ret = val;

						break;
					}

				case PropertyCellType.TreeListSpaceMaterialColor: {
						var val = new PropertyDataGridViewColorValueCell ();


						val.Colors = database.Colors;
						// These material cells hide the by-layer choice, and the color cell hides
						// the by-paper choice as well.
						val.HideByLayer = true;
						val.HideByPaper = true;

						ret = val;

						break;
					}

				case PropertyCellType.TreeListSpaceMaterialWidth: {
						var val = new PropertyDataGridViewWidthValueCell ();

						val.Widths = database.Widths;
						val.HideByLayer = true;

						ret = val;

						break;
					}

				case PropertyCellType.TreeListSpaceMaterialPattern: {
						var val = new PropertyDataGridViewPatternValueCell ();

						val.Patterns = database.Patterns;
						val.HideByLayer = true;

						ret = val;

						break;
					}

				case PropertyCellType.PointNoRound: {
						var val = new PropertyDataGridViewPointNoRoundValueCell ();

						ret = val;

						break;
					}

				case PropertyCellType.ZoneName: {

						ret = new PropertyDataGridViewZoneNameCell ();

						break;
					}

				case PropertyCellType.ZoneProperty: {
						var val = new PropertyDataGridViewZonePropertyCell ();

						if (!string.IsNullOrEmpty (info.ValueListID)) {

							val.ValueList = CreateValueList (database, info.ValueListID, value);
						}

						ret = val;

						break;
					}

				case PropertyCellType.BoardName: {
						var val = new PropertyDataGridViewBoardNamePropertyCell ();

						if (!string.IsNullOrEmpty (info.ValueListID)) {

							val.ValueList = CreateValueList (database, info.ValueListID, value);
						}

						ret = val;

						break;
					}

				case PropertyCellType.ParentBoardName: {
						var val = new PropertyDataGridViewBoardPropertyCell ();

						val.Database = database;
						val.IsParentBoardName = true;

						ret = val;

						break;
					}

				case PropertyCellType.OppOrBoard: {
						var val = new PropertyDataGridViewBoardPropertyCell ();

						val.Database = database;
						val.IsParentBoardName = false;

						ret = val;

						break;
					}

				case PropertyCellType.SystemPurpose:
				case PropertyCellType.BoardPurpose:
				case PropertyCellType.FacilityPurpose: {
						var val = new PropertyDataGridViewSystemPurposePropertyCell ();

						val.Database = database;
						val.CellType = info.CellType;

						ret = val;

						break;
					}

				case PropertyCellType.IfcDefaultClass: {

						// The two IFC cell types share one cell class and differ only in the
						// schema version passed in.
						ret = new PropertyDataGridViewIfcEntityClassCell (IfcSchemaVersionInfo.Versions.IFC2x3);

						break;
					}

				case PropertyCellType.IfcIFC4Class: {

						ret = new PropertyDataGridViewIfcEntityClassCell (IfcSchemaVersionInfo.Versions.IFC4);

						break;
					}

				case PropertyCellType.WiringMaterial: {
						var val = new PropertyDataGridViewWiringMaterialValueCell ();

						val.Database = database;

						ret = val;

						break;
					}

				case PropertyCellType.FireCompartmentPartsType: {
						ret = new PropertyDataGridViewFireCompartmentPartsTypeValueCell ();
						break;
					}

				// Any cell type not listed above becomes a read-only text cell, so unknown types
				// still display their value.
				default: {
						var val = new PropertyDataGridViewTextValueCell ();

						val.CellType = PropertyCellType.StringNoEdit;

						ret = val;

						break;
					}
			}

			// These shared fields are set after the switch for every branch. For text cells this
			// sets ID a second time with the same value.
			ret.ID = info.ID;
			ret.ParameterName = info.ParameterName;
			ret.SubParameter = info.SubParameter;
			ret.UpdateAutoEnvelope = info.UpdateAutoEnvelope;
			ret.UpdateAutoWiringHiddenLine = info.UpdateAutoWiringHiddenLine;
			ret.Value = value;

			ret.PropertyInfoPerEntityKey = propertyInfoPerEntityKey;

			return ret;
		}

		/// <summary>
		/// Creates the value editor a property names by assembly and type (the assembly is looked
		/// up by name beside the program, as commands are). An editor that takes a database gets
		/// this one. Returns null when the type cannot be made.
		/// </summary>
		private static ValleLia.Forms.ValueEditor CreateValueEditor (Database database, string assemblyName, string typeName)
		{
			ValleLia.Forms.ValueEditor editor;
			try {
				// Any exception during creation returns null. The as cast also yields null when
				// the created object is not a ValueEditor.
				editor = AppDomain.CurrentDomain.CreateInstanceAndUnwrap (assemblyName, typeName) as ValleLia.Forms.ValueEditor;
			} catch (Exception) {
				return null;
			}
			if (editor is ISetDatabase setDatabase) {
				setDatabase.SetDatabase (database);
			}
			return editor;
		}

		/// <summary>
		/// Builds a temporary cell with no per-entity map and returns its DisplayText, so the value
		/// is formatted exactly as the grid would show it.
		/// </summary>
		public string GetPropertyText (Database database, PropertyInfo info, string formatName, string value)
		{
			string ret = CreatePropertyValueCell (database, info, formatName, value, null).DisplayText;

			return ret;
		}

		#region 形状変更

		/// <summary>
		/// Returns the joints a part can change to for one shape type. It returns null when the
		/// sheets, shape type or material path is missing, when the material path has no joint
		/// group for the language, or when the shape type is not handled. For example, "L-45"
		/// searches the group with the candidates L, L-45 and T-45.
		/// </summary>
		public static List<string> GetChangeJoints (PartsSheets sheets, string changeShapeType, string materialPath, SpotPartsTreeLanguage language)
		{
			if (sheets is null || string.IsNullOrEmpty (changeShapeType) || string.IsNullOrEmpty (materialPath)) {

				return null;
			}

			var dic = PartsSheets.GetPartsJointGroups (language);

			if (!dic.ContainsKey (materialPath)) {

				return null;
			}

			var group = dic[materialPath];

			if (group is null) {

				return null;
			}

			if (changeShapeType == "L-90") {

				return PartsSubSet.GetShapeTypeJointList (sheets, group, changeShapeType, new string[] { "L", "L-90", "T-90" });

			} else if (changeShapeType == "L-45") {

				return PartsSubSet.GetShapeTypeJointList (sheets, group, changeShapeType, new string[] { "L", "L-45", "T-45" });

			} else if (changeShapeType == "T-90") {

				return PartsSubSet.GetShapeTypeJointList (sheets, group, changeShapeType, new string[] { "T", "B-90", "T-90", "X-90" });

			} else if (changeShapeType == "T-45") {

				return PartsSubSet.GetShapeTypeJointList (sheets, group, changeShapeType, new string[] { "T", "B-45", "T-45", "X-45" });

			} else if (changeShapeType == "B-90") {

				// B-90 and B-45 are searched as T-90 and T-45, with those shapes first among the
				// candidates.
				return PartsSubSet.GetShapeTypeJointList (sheets, group, "T-90", new string[] { "T-90", "B-90", "T" });

			} else if (changeShapeType == "B-45") {

				return PartsSubSet.GetShapeTypeJointList (sheets, group, "T-45", new string[] { "T-45", "B-45", "T" });

			} else if (changeShapeType == "S") {

				return PartsSubSet.GetShapeTypeJointList (sheets, group, changeShapeType, new string[] { "S", "T-90", "T-45" });

			} else if (changeShapeType == "L") {

				return PartsSubSet.GetShapeTypeJointList (sheets, group, changeShapeType, new string[] { "L" });

			} else if (changeShapeType == "T") {

				// The plain T shape offers only B as a candidate.
				return PartsSubSet.GetShapeTypeJointList (sheets, group, changeShapeType, new string[] { "B" });
			}

			return null;
		}

		#endregion

		#endregion

		#region Property EventHandler

		// プロパティの値が変わった時に呼ばれる
		public void OnValueChanged (string parameterName, string value, string option, Dictionary<EntityKey, PropertyInfo> propertyInfoPerEntityKey)
		{
			// プロパティ項目ごとのキーを格納する。
			if (propertyInfoPerEntityKey is not null) {
				// The per-item key map is stored on the document before the RerParameter command
				// is sent. The command string has the form commandArg|option|parameterName|value;
				// with an empty commandArg, option o, parameter Width and value 2 it becomes
				// Cmd.Common.ParameterChange.RerParameter|o|Width|2.
				Document.PropertyInfoPerEntityKey = propertyInfoPerEntityKey;

				Document.OnCommand ("Cmd.Common.ParameterChange.RerParameter" + commandArg + "|" + option + "|" + parameterName + "|" + value);

				return;
			}

			// Without a map the plain ParameterChange command is sent, using the same field
			// layout.
			Document.OnCommand ("Cmd.Common.ParameterChange" + commandArg + "|" + option + "|" + parameterName + "|" + value);
		}




		/// <summary>
		/// リンクのダブルクリックハンドラー
		/// </summary>
		public void OnOpenHyperLink (string name, bool shadingProperty)
		{
			HyperLinks links;

			DbEntity entity;

			// shadingProperty chooses the read-only panel instead of the editable one. The entity
			// is found by the external ID and ID that the chosen panel holds for the clicked link.
			if (shadingProperty) {

				PropertyPanel p = readOnlyPropertyPanel;

				entity = FindEntity (p.HyperLinkEntityExternalID, p.HyperLinkEntityID);
			
			} else {

				PropertyPanel p = panel;

				entity = FindEntity (p.HyperLinkEntityExternalID, p.HyperLinkEntityID);
			}

			if (entity is not null) {

				links = entity.GetHyperLinks ();

				if (links is not null) {

					// Find returns a negative index when no link has this name, and then nothing
					// is opened.
					int index = links.Find (name);

					if (index >= 0) {

						Application.OpenHyperLink (links[index].Path);
					}
				}
			}
		}

		/// <summary>
		/// Follows the same flow as OnOpenHyperLink, but looks the name up in the entity's image
		/// properties instead of its hyperlinks.
		/// </summary>
		public void OnOpenHyperLinkForImageProperty(string name, bool shadingProperty)
		{
			ImageProperties links;

			DbEntity entity;

			if (shadingProperty) {

				PropertyPanel p = readOnlyPropertyPanel;

				entity = FindEntity(p.HyperLinkEntityExternalID, p.HyperLinkEntityID);

			} else {

				PropertyPanel p = panel;

				entity = FindEntity(p.HyperLinkEntityExternalID, p.HyperLinkEntityID);
			}

			if (entity is not null) {

				links = entity.GetImageProperties();

				if (links is not null) {

					int index = links.Find(name);

					if (index >= 0) {

						Application.OpenHyperLink(links[index].Path);
					}
				}
			}
		}

		// プロパティグリッドでエンティティと通常プロパティが変更された時に呼ばれる
		public void OnEntityTypeChanged (int index)
		{
			// The chosen index is stored in the shared field before SetPropertyItem is called.
			entityTypeInfosIndex = index;

			SetPropertyItem ();
		}

		#endregion
	}
}
