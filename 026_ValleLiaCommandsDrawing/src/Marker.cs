/*
 * Runs the drawing-marker commands: OnInitialize keeps the command name (cmd[3]), its arguments
 * and the selection, and OnStart sends them to one handler and then ends the command. Most
 * handlers follow the same steps. They read the MarkerManagement entity's Infos and change its
 * classification, tab and marker lists together with the marker entities and their linked shapes.
 * They write Infos back, rebuild the data-link charts whose settings cover the changed
 * classification or tab, call FlushUpdateEntities and refresh MarkerPanel. Markers can also be
 * exported to and imported from a binary file and an Excel workbook. The GUIDs of comments created
 * here are recorded in temporary parameters so that a later condition change can edit the user's
 * own latest comment.
 */
using System;
using System.Collections.Generic;
using SpreadsheetGear;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System.IO;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 図面マーカーコマンド
	/// </summary>
	public partial class Marker : Command
	{
		/// <summary>
		/// Fourth part of the command path, stored by OnInitialize. OnStart compares it with fixed
		/// names to choose exactly one handler; an unknown name runs no handler.
		/// </summary>
		private string commandType;
		/// <summary>
		/// Arguments passed with the command. Every handler reads its data from index 1 onward, and
		/// OnStart checks a minimum length before calling the handler.
		/// </summary>
		private string[] commandArgs;
		/// <summary>
		/// Selection passed at initialization. Action reads its first entity when no marker ID is
		/// given, and SelectTargetEntity clears and refills it.
		/// </summary>
		private SelectEntity cmdSelectEntity;

		#region PinValue
		/// <summary>
		/// Each key has three backslash-separated parts. GetShapeLayerID splits them for the layer
		/// initial-info lookup, and ConvertLayerID picks one of these four keys by shape type (pin,
		/// cloud, text, arrow line).
		/// </summary>
		private const string PinMarkerLayerInitialKey = "図形\\図面マーカー\\図面マーカー(ピン)";
		private const string CloudMarkerLayerInitialKey = "図形\\図面マーカー\\図面マーカー(雲)";
		private const string TextMarkerLayerInitialKey = "図形\\図面マーカー\\図面マーカー(文字)";
		private const string LineArrowMarkerLayerInitialKey = "図形\\図面マーカー\\図面マーカー(矢印)";
		#endregion

		public Marker()
		{
		}

		/// <summary>
		/// Static availability check. The command is disabled unless the path has at least four
		/// parts. When cmd[3] is "EditMarker" or "Action" and args has exactly one element, it is
		/// enabled only when exactly one entity is selected. Example: "Action" with args.Length 1
		/// and two entities selected stays disabled, while the same with args.Length 2 is enabled.
		/// </summary>
		public static void OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
		{
			status.Enabled = false;

			if (cmd.Length >= 4)
			{
				if (!(((cmd[3] == "EditMarker") || (cmd[3] == "Action"))) || ((args.Length != 1) || (selectEntity.Count == 1)))
				{
					status.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Returning false stops the command before OnStart. The MarkerPanel check is needed
		/// because OnStart and nearly every handler use the panel without checking for null.
		/// </summary>
		public override Boolean OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			if (MarkerPanel == null)
			{
				return false;
			}

			if (cmd.Length < 4)
			{
				return false;
			}

			this.commandType = cmd[3];
			this.commandArgs = args;
			this.cmdSelectEntity = selectEntity;

			return true;
		}

		public override void OnStart()
		{
			// The rubber band is refreshed before any handler runs, whichever command type is
			// dispatched.
			MarkerPanel.UpdateRubber();

			if (this.commandType == "AddClassification")
			{
				string[] eventArgs = this.commandArgs;
				// With a name in args[1] the classification is added directly. Without one, the
				// user is asked for a name in a dialog.
				if (eventArgs.Length >= 2)
				{
					AddClassification(eventArgs[1]);
				}
				else
				{
					AddClassification();
				}
			}
			else if (this.commandType == "CopyClassification")
			{
				CopyClassification();
			}
			else if (this.commandType == "RenameClassification")
			{
				RenameClassification();
			}
			else if (this.commandType == "DeleteClassification")
			{
				DeleteClassification();
			}
			else if (this.commandType == "SortClassifications")
			{
				SortClassifications();
			}
			else if (this.commandType == "AddTab")
			{
				string[] eventArgs = this.commandArgs;
				// Expects args[1] as the classification name and args[2] as the new tab name; with
				// fewer arguments nothing happens.
				if (eventArgs.Length >= 3)
				{
					AddTab(eventArgs[1], eventArgs[2]);
				}
			}
			else if (this.commandType == "RenameTab")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 4)
				{
					string classificationName = eventArgs[1];
					// The tab index comes from text. RenameTab itself rejects an index outside
					// 0..Count-1, so a bad number does nothing.
					int index = StringConvert.ToInt32(eventArgs[2]);
					RenameTab(classificationName, index, this.commandArgs[3]);
				}
			}
			else if (this.commandType == "RemoveTab")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 3)
				{
					string classificationName = eventArgs[1];
					int index = StringConvert.ToInt32(eventArgs[2]);
					RemoveTab(classificationName, index);
				}
			}
			else if (this.commandType == "MoveTab")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 4)
				{
					string classificationName = eventArgs[1];
					int beforeIndex = StringConvert.ToInt32(eventArgs[2]);
					int afterIndex = StringConvert.ToInt32(this.commandArgs[3]);
					MoveTab(classificationName, beforeIndex, afterIndex);
				}
			}
			else if (this.commandType == "AddMarker")
			{
				AddMarker();
			}
			else if (this.commandType == "EditMarker")
			{
				// With a marker ID and a cancel flag the edit dialog's values are applied to the
				// marker; without them the panel only starts editing.
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 3)
				{
					uint entityID = StringConvert.ToUInt32(eventArgs[1]);
					bool cancel = StringConvert.ToBoolean(this.commandArgs[2]);
					EditMarker(entityID, cancel);
				}
				else
				{
					MarkerPanel.MarkerEdit();
				}
			}
			else if (this.commandType == "DeleteMarker")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 2)
				{
					// The whole argument array is passed, and DeleteMarker reads marker IDs from
					// index 1.
					DeleteMarker(eventArgs);
				}
			}
			else if (this.commandType == "SelectTargetEntity")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 2)
				{
					SelectTargetEntity(eventArgs);
				}
			}
			else if (this.commandType == "CopyMarker")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 3)
				{
					// Needs an insertion index in args[1] and at least one marker ID after it.
					CopyMarker(eventArgs);
				}
			}
			else if (this.commandType == "AddMarkerFromCGScene")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 3)
				{
					// Needs at least one pair of scene GUID and scene tab name after index 0.
					AddMarkerFromCGScene(eventArgs);
				}
			}
			else if (this.commandType == "MoveTabMarker")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 3)
				{
					MoveTabMarker(eventArgs[1], eventArgs[2]);
				}
			}
			else if (this.commandType == "InsertMarker")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 3)
				{
					uint entityID = StringConvert.ToUInt32(eventArgs[1]);
					int insertIndex = StringConvert.ToInt32(this.commandArgs[2]);
					// The entity ID and new position come from text; InsertMarker returns false if
					// the move fails.
					InsertMarker(entityID, insertIndex);
				}
			}
			else if (this.commandType == "ChangeCondition")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 3)
				{
					uint entityID = StringConvert.ToUInt32(eventArgs[1]);
					ChangeCondition(entityID, this.commandArgs[2]);
				}
			}
			else if (this.commandType == "Action")
			{
				// The marker ID comes from args[1] when given. Otherwise it comes from the
				// "Marker" linkage item of the first selected entity. An ID of 0 means no marker
				// and skips Action.
				string[] eventArgs = this.commandArgs;
				uint entityID = 0;
				if (eventArgs.Length >= 2)
				{
					entityID = StringConvert.ToUInt32(eventArgs[1]);
				}
				else if (this.cmdSelectEntity.Count > 0)
				{
					string linkageItemAttrib = "Marker";
					LinkageItem linkageItem = this.cmdSelectEntity.get_Item(0).Entity.GetLinkageItem(linkageItemAttrib);
					if (linkageItem == null)
					{
						// The command is ended here and the method returns, so the CommandEnd at
						// the end of OnStart is not reached a second time.
						GC.KeepAlive(this);
						CommandEnd();
						return;
					}

					entityID = linkageItem.ID;
				}

				if (entityID != 0)
				{
					Action(entityID);
				}
			}
			else if (this.commandType == "CreateList")
			{
				CreateList();
			}
			else if (this.commandType == "Update")
			{
				Update();
			}
			else if (this.commandType == "Save")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 3)
				{
					// The file name is args[1], and Save reads the marker IDs to export from index
					// 2 of the same array.
					Save(eventArgs[1], eventArgs);
				}
			}
			else if (this.commandType == "Load")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 2)
				{
					Load(eventArgs[1]);
				}
			}
			else if (this.commandType == "SaveToExcel")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 2)
				{
					SaveToExcel(eventArgs[1]);
				}
			}
			else if (this.commandType == "LoadFromExcel")
			{
				string[] eventArgs = this.commandArgs;
				if (eventArgs.Length >= 4)
				{
					// args[1] is the workbook path; args[2] and args[3] are the classification and
					// tab that imported markers go into.
					LoadFromExcel(eventArgs[1], eventArgs[2], eventArgs[3]);
				}
			}
			else if (this.commandType == "DisplayMarkerLayers")
			{
				DisplayMarkerLayers();
			}

			// Reached after every branch, including unknown command types and argument arrays too
			// short for their handler.
			CommandEnd();
		}

		public override void OnEnd()
		{
		}

		/// <summary>
		/// Adds the classification and a first tab with the same name, then selects the new
		/// classification in the panel. A negative index from infos.AddClassification means it was
		/// not added; the method then returns false and writes nothing back.
		/// </summary>
		protected Boolean AddClassification(String classificationName)
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;
			Int32 newClassificationIndex = infos.AddClassification(classificationName);
			if (newClassificationIndex >= 0)
			{
				// Written back before AddTab, because AddTab looks the classification up again
				// through the entity's Infos and then flushes.
				entity.Infos = infos;

				AddTab(classificationName, classificationName);

				MarkerPanel.Classifications = infos.GetClassificationList();
				MarkerPanel.ClassificationSelectedIndex = newClassificationIndex;

				GC.KeepAlive(this);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Asks for a name with the existing classification names passed to the dialog and '|' as
		/// its split character. Cancel returns false without any change.
		/// </summary>
		protected Boolean AddClassification()
		{
			MarkerManagementInfos infos = GetMarkerManagementEntity().Infos;

			String newClassificationName = "";
			char[] splitChars = { '|' };
			String initialName = "";
			String title = "分類名";

			if (NameInputDialog.Show("分類の追加", title, initialName, infos.GetClassificationList().ToArray(), ref newClassificationName, splitChars) == DialogResult.OK)
			{
				GC.KeepAlive(this);

				return AddClassification(newClassificationName);
			}

			return false;
		}

		/// <summary>
		/// Copies the panel's current classification under a new name and duplicates each of its
		/// markers and their shapes into it. Each copy stays under its source tab name.
		/// </summary>
		protected Boolean CopyClassification()
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;

			String copyClassificationName = MarkerPanel.Classification;

			String newClassificationName = "";
			List<string> classifications = infos.GetClassificationList();
			int i = 2;
			String initialName = copyClassificationName;

			// Proposes the first free numbered name. Example: with "A" and "A(2)" present, the
			// loop tries "A(2)" and then "A(3)", and proposes "A(3)". If the current
			// classification is not in the list, its own name is proposed unchanged.
			if (classifications.Contains(copyClassificationName))
			{
				do
				{
					initialName = copyClassificationName + "(" + i + ")";
					i++;
				} while (classifications.Contains(initialName));
			}

			char[] splitChars = { '|' };
			String title = "分類名";
			if (NameInputDialog.Show("分類の複写", title, initialName, classifications.ToArray(), ref newClassificationName, splitChars) != DialogResult.OK)
			{
				GC.KeepAlive(this);

				return false;
			}

			// A negative index means the copy failed; no marker is copied and Infos is not written
			// back.
			Int32 newClassificationIndex = infos.CopyClassification(copyClassificationName, newClassificationName);
			if (newClassificationIndex < 0)
			{
				return false;
			}

			// Markers whose entity is missing, or that belong to another classification, are
			// skipped. So are sources that CopyMarkerAndShapes cannot find.
			foreach (EntityKey key in infos.GetAllMarker())
			{
				ValleLia.Entities.Drawing.Marker oldMarker = FindEntity(key.EntityID) as ValleLia.Entities.Drawing.Marker;
				if ((oldMarker == null) || (oldMarker.Classification != copyClassificationName))
				{
					continue;
				}

				ValleLia.Entities.Drawing.Marker newMarker = CopyMarkerAndShapes(oldMarker.ID);
				if (newMarker == null)
				{
					continue;
				}

				// The copy keeps the source marker's tab name but is moved to the new
				// classification before it is registered in Infos.
				newMarker.Classification = newClassificationName;

				EntityKey newKey = new EntityKey(newMarker.ID);
				infos.AddMarker(newMarker.Classification, newMarker.Tab, newKey);
			}

			entity.Infos = infos;

			FlushUpdateEntities();

			MarkerPanel.Classifications = infos.GetClassificationList();
			MarkerPanel.ClassificationSelectedIndex = newClassificationIndex;
			GC.KeepAlive(this);

			return true;
		}

		/// <summary>
		/// Lets the user reorder the classification names in a dialog and applies the new order. A
		/// cancelled dialog, or a false result from the sort, leaves Infos unchanged.
		/// </summary>
		protected Boolean SortClassifications()
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;

			List<object> oldItems = new List<object>();
			foreach (String classification in infos.GetClassificationList())
			{
				oldItems.Add(classification);
			}

			// The dialog works on plain objects, so the names are passed in as objects and cast
			// back to String after it closes.
			OptionSortSetNameDialog dlg = new OptionSortSetNameDialog();
			dlg.SetItems(oldItems);
			if (Application.ModalDialog.Show(dlg) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return false;
			}

			List<string> newClassifications = new List<string>();
			foreach (object oldItem in dlg.GetItems())
			{
				String classification = (String)oldItem;
				newClassifications.Add(classification);
			}

			if (!infos.SortClassifitations(newClassifications))
			{
				GC.KeepAlive(this);
				return false;
			}

			entity.Infos = infos;

			// Only charts that target two or more of the classifications are rebuilt for a
			// reorder.
			UpdateDataLinkMarkerChartsForClassSort(newClassifications);

			FlushUpdateEntities();

			MarkerPanel.Classifications = infos.GetClassificationList();
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Adds a tab to a named classification and flushes. It returns false only when the
		/// classification does not exist, and it does not refresh the panel.
		/// </summary>
		protected Boolean AddTab(String classificationName, String tabName)
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;
			MarkerManagementClassification classification = infos[classificationName];
			if (classification == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			classification.AddTab(tabName);

			entity.Infos = infos;
			FlushUpdateEntities();
			return true;
		}

		/// <summary>
		/// Moves a tab from one position to another inside a classification. Then it rebuilds every
		/// data-link chart that contains that classification (checkTargetOnly false).
		/// </summary>
		protected void MoveTab(String classificationName, Int32 beforeIndex, Int32 afterIndex)
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;
			MarkerManagementClassification classification = infos[classificationName];
			if (classification == null)
			{
				GC.KeepAlive(this);
				return;
			}
			classification.MoveTab(beforeIndex, afterIndex);

			entity.Infos = infos;

			UpdateDataLinkMarkerCharts(classificationName, false);

			FlushUpdateEntities();
		}

		/// <summary>
		/// Renames the panel's current classification to a name chosen by the user, and moves its
		/// markers to the new name.
		/// </summary>
		protected Boolean RenameClassification()
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;
			String oldName = MarkerPanel.Classification;
			// The rename is refused when the panel's current classification is not in Infos.
			if (infos[oldName] == null)
			{
				return false;
			}

			String newName = "";
			char[] splitChars = { '|' };
			if (NameInputDialog.Show("分類名の変更", "分類名", oldName, infos.GetClassificationList().ToArray(), ref newName, splitChars) != DialogResult.OK)
			{
				return false;
			}

			// A negative index means the rename was refused. It is checked before any marker is
			// touched.
			Int32 index = infos.RenameClassification(oldName, newName);
			if (index < 0)
			{
				return false;
			}

			// Each marker entity also stores its own classification name, so markers under the old
			// name are renamed one by one to stay consistent with Infos.
			foreach (EntityKey key in infos.GetAllMarker())
			{
				ValleLia.Entities.Drawing.Marker marker = FindEntity(key.EntityID) as ValleLia.Entities.Drawing.Marker;
				if (marker != null && marker.Classification == oldName)
				{
					marker.Classification = newName;
				}
			}

			entity.Infos = infos;
			UpdateDataLinkMarkerCharts(newName, false);
			FlushUpdateEntities();

			MarkerPanel.Classifications = infos.GetClassificationList();
			MarkerPanel.ClassificationSelectedIndex = index;
			return true;
		}

		/// <summary>
		/// Deletes the panel's current classification with all its markers, after the user agrees.
		/// </summary>
		protected Boolean DeleteClassification()
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;
			String name = MarkerPanel.Classification;
			if (infos[name] == null)
			{
				return false;
			}

			if (Application.MessageBox.ShowInformationYesNo("分類「" + name + "」とそのマーカーを削除します。よろしいですか？", "分類の削除") != DialogResult.Yes)
			{
				return false;
			}

			// The markers are deleted before the classification is removed from Infos, so the
			// marker list is still complete while they are looked up.
			foreach (EntityKey key in infos.GetAllMarker())
			{
				ValleLia.Entities.Drawing.Marker marker = FindEntity(key.EntityID) as ValleLia.Entities.Drawing.Marker;
				if (marker != null && marker.Classification == name)
				{
					marker.RemoveMarkerPanelList();
					marker.Delete();
				}
			}

			Int32 index = infos.DeleteClassification(name);
			entity.Infos = infos;
			UpdateDataLinkMarkerCharts();
			FlushUpdateEntities();
			// Update recalculates marker visibility and redraws, so the deleted markers' shapes
			// are cleared from the view.
			Update();

			List<string> classifications = infos.GetClassificationList();
			MarkerPanel.Classifications = classifications;
			// Selects the classification before the deleted one, kept in range. Example: deleting
			// index 3 of 5 leaves 4 and selects 2; deleting index 0 selects 0. With no
			// classifications left the result is -1.
			MarkerPanel.ClassificationSelectedIndex = System.Math.Min(System.Math.Max(index - 1, 0), classifications.Count - 1);
			return true;
		}

		/// <summary>
		/// Renames a tab of a classification by index, and moves the tab's markers to the new name.
		/// </summary>
		protected void RenameTab(String classificationName, Int32 index, String newName)
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;
			MarkerManagementClassification classification = infos[classificationName];
			// A missing classification or an index outside 0..Count-1 ends the method without any
			// change.
			if (classification == null || index < 0 || index >= classification.Count)
			{
				return;
			}

			// The old tab name is read before the rename, because markers are matched by the name
			// they still carry.
			String oldName = classification.GetTabList()[index];
			classification.RenameTab(index, newName);

			foreach (EntityKey key in infos.GetAllMarker())
			{
				ValleLia.Entities.Drawing.Marker marker = FindEntity(key.EntityID) as ValleLia.Entities.Drawing.Marker;
				if (marker != null && marker.Classification == classificationName && marker.Tab == oldName)
				{
					marker.Tab = newName;
				}
			}

			entity.Infos = infos;
			UpdateDataLinkMarkerCharts(classificationName, false);
			FlushUpdateEntities();
		}

		/// <summary>
		/// Removes a tab of a classification by index, deleting the markers in it.
		/// </summary>
		protected void RemoveTab(String classificationName, Int32 index)
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;
			MarkerManagementClassification classification = infos[classificationName];
			if (classification == null || index < 0 || index >= classification.Count)
			{
				return;
			}

			// The tab name is captured first, because the markers are matched by name and the tab
			// is removed only after they are deleted.
			String tabName = classification.GetTabList()[index];
			foreach (EntityKey key in infos.GetAllMarker())
			{
				ValleLia.Entities.Drawing.Marker marker = FindEntity(key.EntityID) as ValleLia.Entities.Drawing.Marker;
				if (marker != null && marker.Classification == classificationName && marker.Tab == tabName)
				{
					marker.RemoveMarkerPanelList();
					marker.Delete();
				}
			}

			classification.RemoveTab(index);
			entity.Infos = infos;
			UpdateDataLinkMarkerCharts(classificationName, false);
			FlushUpdateEntities();
			Update();
		}

		/// <summary>
		/// Marker comments are created under the user's display name. If it is empty, an error is
		/// shown, the user-info command is opened and false is returned so the caller stops.
		/// </summary>
		protected Boolean CheckUserInfo()
		{
			String commandDispName = Application.GetUserInfo().CommandDispName;
			if (String.IsNullOrEmpty(commandDispName))
			{
				Application.MessageBox.ShowError("ユーザー情報を入力してください。", "図面マーカー");
				String openCommand = "Main.UserInfo";
				((ValleLia.Drawing.Document)(Document)).OnCommand(openCommand);
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Creates a visible marker on the current layout in the given classification and tab, and
		/// registers its key in Infos. The caller must flush afterwards.
		/// </summary>
		protected ValleLia.Entities.Drawing.Marker CreateMarker(String classification, String tab)
		{
			ValleLia.Entities.Drawing.Marker marker = (ValleLia.Entities.Drawing.Marker)CreateEntity(typeof(ValleLia.Entities.Drawing.Marker));
			marker.IsVisible = true;
			marker.Classification = classification;
			marker.Tab = tab;
			marker.LayoutID = CurrentLayoutID;

			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;
			EntityKey key = new EntityKey(marker.ID);
			infos.AddMarker(marker.Classification, marker.Tab, key);
			entity.Infos = infos;

			GC.KeepAlive(this);
			return marker;
		}

		/// <summary>
		/// Each new comment's GUID is stored under an indexed key, and the count is raised.
		/// Example: with count 2 the GUID goes to "Cmd.Drawing.Marker.CommentGuid.2" and the count
		/// becomes 3. IsLatestCommentMine scans these keys.
		/// </summary>
		protected MarkerComment CreateComment()
		{
			int count = Application.TemporaryParameters.GetInt32("Cmd.Drawing.Marker.CommentGuidCount", 0);

			MarkerComment comment = new MarkerComment(Application.GetUserInfo().CommandDispName);

			Application.TemporaryParameters.set_String("Cmd.Drawing.Marker.CommentGuid." + count, comment.Guid);
			Application.TemporaryParameters.set_Int32("Cmd.Drawing.Marker.CommentGuidCount", count + 1);

			GC.KeepAlive(this);
			return comment;
		}

		/// <summary>
		/// Starts a new marker from the add dialog. It needs the user info, an open dialog, and no
		/// marker already in progress in it (MarkerID 0).
		/// </summary>
		protected Boolean AddMarker()
		{
			if (!CheckUserInfo())
			{
				return false;
			}

			MarkerAddDlg dialog = MarkerPanel.MarkerAddDlg;
			if (dialog == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (dialog.MarkerID != 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			ValleLia.Entities.Drawing.Marker marker = CreateMarker(MarkerPanel.Classification, MarkerPanel.TabName);
			// The dialog receives the first comment and selects its row. The marker itself gets
			// its comments from the dialog when EditMarker applies them.
			dialog.SelectedIndex = dialog.AddList(CreateComment());

			marker.AddMarkerPanelList(true);

			FlushUpdateEntities();
			Update();

			// The dialog's MarkerID and GUID are set last. A non-zero MarkerID lets EditMarker
			// find the marker and makes a further AddMarker return false.
			dialog.MarkerID = marker.ID;
			dialog.MarkerGUID = marker.GUID;

			GC.KeepAlive(this);

			return true;
		}

		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
		protected Boolean EditMarker(UInt32 entityID, Boolean cancel)
		{
			MarkerAddDlg dialog = MarkerPanel.MarkerAddDlg;
			if (dialog == null)
			{
				GC.KeepAlive(this);

				return false;
			}

			if (dialog.MarkerID == 0)
			{
				GC.KeepAlive(this);

				return false;
			}

			ValleLia.Entities.Drawing.Marker marker = FindEntity(dialog.MarkerID) as ValleLia.Entities.Drawing.Marker;
			if (marker == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			marker.Type = dialog.Type;
			marker.Title = dialog.Title;
			marker.ContentText = dialog.ContentText;
			marker.LayoutID = dialog.LayoutID;
			marker.CGSceneGUID = dialog.CGSceneGUID;
			marker.CGSceneTabName = dialog.CGSceneTabName;

			MarkerCommentList list = dialog.GetCommentList();
			marker.EditComment(list);

			if (entityID != 0)
			{
				Pin pin = FindEntity(entityID) as Pin;

				// A pin carrying "MarkerTargetEntity(markerID)" is a target entity of this marker
				// rather than one of its pins, so only other pins refresh the dialog's pin
				// position list.
				UInt32 entityId = marker.ID;
				String mkey = "MarkerTargetEntity" + "(" + entityId + ")";
				if ((pin != null) && (!pin.ContainsLinkageItem(mkey)))
				{
					dialog.UpdatePinPositionListBox();
				}

				String openCommand = "Doc.MarkerAddDlgShow";
				((ValleLia.Drawing.Document)(Document)).OnCommand(openCommand);
			}
			else
			{
				if (cancel)
				{
					String openCommand = "Doc.MarkerAddDlgShow";
					((ValleLia.Drawing.Document)(Document)).OnCommand(openCommand);
				}
				else
				{
					// Committing refreshes the condition and the panel row. It then rebuilds the
					// charts targeting the marker's classification when the marker's chart link
					// and its match against chart settings disagree.
					marker.UpdateCondition();
					marker.UpdatePanel(dialog.SelectedIndex);

					if (marker.IsLinkedDataLinkChart())
					{
						if (!IsMatchDataLinkMarkerCharts(marker))
						{
							UpdateDataLinkMarkerCharts(marker.Classification, true);
						}
					}
					else
					{
						if (IsMatchDataLinkMarkerCharts(marker))
						{
							UpdateDataLinkMarkerCharts(marker.Classification, true);
						}
					}

					FlushUpdateEntities();

					// Resetting MarkerID ends the edit, so the next AddMarker may start a new
					// marker.
					dialog.MarkerID = 0;

					MarkerPanel.UpdateEntityFixColor();
				}
			}

			GC.KeepAlive(this);

			return true;
		}

		/// <summary>
		/// Deletes the markers whose IDs follow index 0. Their keys are removed from the panel's
		/// current classification and tab, so the IDs are expected to come from that tab. IDs that
		/// do not resolve to a marker are skipped.
		/// </summary>
		protected Boolean DeleteMarker(String[] commandArgs)
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;
			String srcClass = MarkerPanel.Classification;
			String srcTab = MarkerPanel.TabName;

			bool isDataLinkChart = false;

			for (int i = 1; i < commandArgs.Length; i++)
			{
				UInt32 markerID = StringConvert.ToUInt32(commandArgs[i]);
				ValleLia.Entities.Drawing.Marker marker = FindEntity(markerID) as ValleLia.Entities.Drawing.Marker;
				if (marker != null)
				{
					if (!isDataLinkChart)
					{
						// Latches to true once any deleted marker was linked to a data-link chart,
						// and decides whether charts are rebuilt afterwards.
						isDataLinkChart = marker.IsLinkedDataLinkChart();
					}

					EntityKey key = new EntityKey(marker.ID);
					infos.RemoveMarker(srcClass, srcTab, key);

					marker.RemoveMarkerPanelList();

					marker.Delete();
				}
			}

			entity.Infos = infos;

			if (isDataLinkChart)
			{
				UpdateDataLinkMarkerCharts(srcClass, srcTab, true);
			}

			FlushUpdateEntities();
			Update();

			MarkerPanel.UpdateEntityFixColor();

			GC.KeepAlive(this);

			return true;
		}

		/// <summary>
		/// Replaces the selection with the target entities of the given markers. It needs a layout,
		/// a viewport and a drawing mode other than None, and returns false otherwise.
		/// </summary>
		protected Boolean SelectTargetEntity(String[] commandArgs)
		{
			if ((CurrentLayout == null) || (CurrentViewport == null))
			{
				return (false);
			}

			if (DrawingMode == DrawingMode.None)
			{
				return (false);
			}

			cmdSelectEntity.Clear();
			cmdSelectEntity.ClearExternal();

			// Set before the selection is refilled so the new selection is applied when the
			// command ends.
			ReSelectOnEnd = true;

			DbEntitiesDictionary selectEntities = new DbEntitiesDictionary();

			for (var i = 1; i < commandArgs.Length; i++)
			{
				UInt32 markerID = StringConvert.ToUInt32(commandArgs[i]);
				ValleLia.Entities.Drawing.Marker marker = FindEntity(markerID) as ValleLia.Entities.Drawing.Marker;
				if (marker == null)
				{
					continue;
				}

				foreach (UInt32 entityID in marker.GetLinkedListOnlyTargetEntity())
				{
					DbEntity drawEntity = FindEntity(entityID);
					if (drawEntity == null)
					{
						continue;
					}

					// Entities of this database are grouped under external ID 0; entities from
					// external data go under their key's ExternalID.
					selectEntities.Add(0, drawEntity);
				}

				foreach (EntityKey key in marker.GetExternalTargetEntities())
				{
					DbEntity dbEntity = FindEntity(key.ExternalID, key.EntityID);
					if (dbEntity == null)
					{
						continue;
					}

					selectEntities.Add(key.ExternalID, dbEntity);
				}
			}

			foreach (DbEntities entities in selectEntities.Values)
			{
				ValleLia.Drawing.Viewport drawingViewport = null;
				// The viewport is passed only in model mode; in other modes the entities are added
				// with the layout alone.
				if (DrawingMode == DrawingMode.Model)
				{
					drawingViewport = CurrentViewport;
				}
				else
				{
					drawingViewport = null;
				}

				cmdSelectEntity.Add(entities, CurrentLayout, drawingViewport);
			}

			GC.KeepAlive(this);

			return true;
		}

		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
		protected Boolean CopyMarker(String[] commandArgs)
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;

			int tabIndex = (int)StringConvert.ToUInt32(commandArgs[1]);
			NameManager tabMarker = null;
			for (int i = 2; i < commandArgs.Length; i++)
			{
				UInt32 markerID = StringConvert.ToUInt32(commandArgs[i]);
				ValleLia.Entities.Drawing.Marker marker = CopyMarkerAndShapes(markerID);
				if (marker == null)
				{
					continue;
				}

				EntityKey key = new EntityKey(marker.ID);
				infos.InsertMarker(marker.Classification, marker.Tab, key, tabIndex);
				entity.Infos = infos;

				marker.InsertMarkerPanelList(true, tabIndex);

				if (IsMatchDataLinkMarkerCharts(marker))
				{
					// NameManager narrows all copies that match a chart to one shared
					// classification/tab, so the charts are rebuilt once after the loop.
					if (tabMarker == null)
					{
						tabMarker = new Marker.NameManager();
					}

					tabMarker.Set(marker.Classification, marker.Tab);
				}

				tabIndex++;
			}

			if (tabMarker != null)
			{
				UpdateDataLinkMarkerCharts(tabMarker.ClassName, tabMarker.TabName, true);
			}

			FlushUpdateEntities();
			Update();

			MarkerPanel.UpdateEntityFixColor();

			GC.KeepAlive(this);

			return true;
		}

		/// <summary>
		/// Creates a copy of the marker and of each linked shape. Each shape copy gets a "Marker"
		/// link to the new marker, and copied pins also get a "MarkerToPin(id)" back link. Target
		/// entities are not copied; each gets a "MarkerTargetEntity(newID)" link instead. The copy
		/// is not registered in Infos; callers do that.
		/// </summary>
		protected ValleLia.Entities.Drawing.Marker CopyMarkerAndShapes(UInt32 entityID)
		{
			ValleLia.Entities.Drawing.Marker srcMarker = FindEntity(entityID) as ValleLia.Entities.Drawing.Marker;
			if (srcMarker == null)
			{
				return null;
			}

			ValleLia.Entities.Drawing.Marker destMarker = (ValleLia.Entities.Drawing.Marker)CreateEntity(srcMarker);

			foreach (UInt32 shapeID in srcMarker.GetLinkedListOnlyShape())
			{
				DbEntity srcEntity = FindEntity(shapeID);
				if (srcEntity == null)
				{
					continue;
				}

				DbEntity destEntity = CreateEntity(srcEntity);
				destEntity.AddLinkageItem("Marker", destMarker, null, null);

				if (destEntity.GetType() == typeof(Pin))
				{
					String shapeKeyPattern = "({0})";
					// Example: a copied pin with ID 57 is linked under the key "MarkerToPin(57)".
					String shapeKey = String.Format("MarkerToPin" + shapeKeyPattern, destEntity.ID);
					destMarker.AddLinkageItem(shapeKey, destEntity, null, null);
				}
			}

			foreach (UInt32 targetID in srcMarker.GetLinkedListOnlyTargetEntity())
			{
				DbEntity dbEntity = FindEntity(targetID);
				if (dbEntity == null)
				{
					continue;
				}

				String targetKey = "MarkerTargetEntity" + "(" + destMarker.ID + ")";
				dbEntity.AddLinkageItem(targetKey, destMarker, null, null);
			}

			GC.KeepAlive(this);

			return destMarker;
		}

		/// <summary>
		/// Creates one marker per existing shading scene in the panel's current classification and
		/// tab. Its title and text come from the scene, and it gets one new comment and the scene
		/// reference.
		/// </summary>
		protected Boolean AddMarkerFromCGScene(String[] commandArgs)
		{
			if (!CheckUserInfo())
			{
				return false;
			}

			bool isChartUpdated = false;

			// Arguments come in pairs (scene GUID, scene tab name), and a trailing unpaired
			// argument is ignored. Example: Length 5 reads the pairs at 1–2 and 3–4.
			for (int i = 1; i < commandArgs.Length - 1; i += 2)
			{
				string guid = commandArgs[i];
				// The tab name arrives with a placeholder in place of '|', and the placeholder is
				// replaced back before the scene lookup.
				String tabName = commandArgs[i + 1].Replace("#####_MarkerMarkerMarker_$$$$$", "|");

				Scene cgMarkerScene = Scenes.Find(guid, tabName);
				if (cgMarkerScene == null)
				{
					continue;
				}

				ValleLia.Entities.Drawing.Marker marker = CreateMarker(MarkerPanel.Classification, MarkerPanel.TabName);
				marker.Title = cgMarkerScene.Name;
				marker.ContentText = cgMarkerScene.Comment;
				marker.AddComment(CreateComment());
				marker.CGSceneGUID = guid;
				marker.CGSceneTabName = tabName;

				marker.AddMarkerPanelList(true);
				Update();

				// Latches on the first created marker that matches a chart, so the charts of the
				// current tab are rebuilt only once.
				if (!isChartUpdated)
				{
					if (IsMatchDataLinkMarkerCharts(marker))
					{
						isChartUpdated = true;
					}
				}
			}

			if (isChartUpdated)
			{
				UpdateDataLinkMarkerCharts(MarkerPanel.Classification, MarkerPanel.TabName, true);
			}

			FlushUpdateEntities();
			return true;
		}

		/// <summary>
		/// Moves the panel's selected markers from one tab to another in the current
		/// classification. It updates Infos and each marker's Tab. Any failed remove, add or lookup
		/// returns false at once, before the write-back below.
		/// </summary>
		protected Boolean MoveTabMarker(String beforeTabName, String afterTabName)
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;
			String classificationName = MarkerPanel.Classification;

			foreach (ValleLia.Drawing.MarkerPanel.MarkerItem item in MarkerPanel.GetSelectedItems())
			{
				EntityKey beforeKey = new EntityKey(item.ID);
				if (!infos.RemoveMarker(classificationName, beforeTabName, beforeKey))
				{
					GC.KeepAlive(this);

					return false;
				}

				EntityKey afterKey = new EntityKey(item.ID);
				if (!infos.AddMarker(classificationName, afterTabName, afterKey))
				{
					GC.KeepAlive(this);

					return false;
				}

				ValleLia.Entities.Drawing.Marker marker = FindEntity(item.ID) as ValleLia.Entities.Drawing.Marker;
				if (marker == null)
				{
					GC.KeepAlive(this);
					return false;
				}
				marker.Tab = afterTabName;
			}

			entity.Infos = infos;

			UpdateDataLinkMarkerCharts(classificationName, false);

			FlushUpdateEntities();

			return true;
		}

		/// <summary>
		/// Moves a marker to a new position inside the panel's current tab. Infos is written back
		/// and the tab's charts are rebuilt only when MoveMarker succeeds.
		/// </summary>
		protected Boolean InsertMarker(UInt32 entityID, Int32 insertIndex)
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;

			String className = MarkerPanel.Classification;
			String tabName = MarkerPanel.TabName;
			MarkerManagementTab tab = infos[className, tabName];
			if (tab == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			EntityKey key = new EntityKey(entityID);
			if (tab.MoveMarker(key, insertIndex))
			{
				entity.Infos = infos;

				UpdateDataLinkMarkerCharts(className, tabName, false);

				FlushUpdateEntities();
				return true;
			}

			return false;
		}

		/// <summary>
		/// True when the marker's last comment has a GUID recorded by CreateComment. A null marker,
		/// a null comment list or an empty one gives false.
		/// </summary>
		protected Boolean IsLatestCommentMine(ValleLia.Entities.Drawing.Marker marker)
		{
			if ((marker != null) && (marker.Comments != null) && (marker.Comments.Count != 0))
			{
				MarkerComment comment = marker.Comments[marker.Comments.Count - 1];

				bool isMine = false;

				for (int i = 0; i < Application.TemporaryParameters.GetInt32("Cmd.Drawing.Marker.CommentGuidCount", 0); i++)
				{
					if (comment.Guid == Application.TemporaryParameters.GetString("Cmd.Drawing.Marker.CommentGuid." + i, ""))
					{
						isMine = true;
						break;
					}
				}

				GC.KeepAlive(this);
				return isMine;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
		}

		/// <summary>
		/// Sets the marker's condition from "OK", "NG" or "Confirmed"; any other text leaves it
		/// unchanged but still records the current condition in a comment. The user's own latest
		/// comment is edited in place; otherwise a new comment is appended.
		/// </summary>
		protected void ChangeCondition(UInt32 entityID, String parameter)
		{
			if (!CheckUserInfo())
			{
				return;
			}

			ValleLia.Entities.Drawing.Marker marker = FindEntity(entityID) as ValleLia.Entities.Drawing.Marker;
			if (marker != null)
			{
				if (parameter == "OK")
				{
					marker.Condition = MarkerComment.ConditionTypes.OK;
				}
				else if (parameter == "NG")
				{
					marker.Condition = MarkerComment.ConditionTypes.NG;
				}
				else if (parameter == "Confirmed")
				{
					marker.Condition = MarkerComment.ConditionTypes.Confirmed;
				}

				if (IsLatestCommentMine(marker))
				{
					MarkerComment comment = marker.Comments[marker.Comments.Count - 1];
					comment.Condition = marker.Condition;
					marker.EditComment(comment);
				}
				else
				{
					MarkerComment comment = CreateComment();
					comment.Condition = marker.Condition;
					marker.AddComment(comment);
				}

				// -1 is passed as the panel row index, unlike EditMarker, which passes the add
				// dialog's selected index.
				marker.UpdatePanel(-1);
				FlushUpdateEntities();
			}
		}

		/// <summary>
		/// Brings a marker into view. If the layout setting is on (default true), its layout is
		/// selected, with a zoom-to-fit only when the layout actually changed. Then, if the CG
		/// scene setting is on, it shows the marker's scene. Failing that, it warns when a set
		/// scene is missing, or fits the shading view to the marker's pins.
		/// </summary>
		protected void Action(UInt32 entityID)
		{
			ValleLia.Entities.Drawing.Marker marker = FindEntity(entityID) as ValleLia.Entities.Drawing.Marker;
			if (marker == null)
			{
				return;
			}

			string markerSettingsPath = "MarkerPanel.MarkerDispSettingsDlg.IsChangeLayoutCheckBox.Checked";
			bool markerSettingsCheck = ((ValleLia.Tools.Document)Document).Settings.GetBoolean(markerSettingsPath, true);
			if (markerSettingsCheck)
			{
				ValleLia.Drawing.Layout layout = ((ValleLia.Drawing.Document)Document).get_Layout(marker.LayoutID);
				if (layout != null)
				{
					UInt32 id = layout.ID;
					bool isLayoutChanged = (id != CurrentLayoutID);

					string selectLayoutCommand = "Child.SelectLayout" + "|" + id;
					((ValleLia.Drawing.Document)Document).OnCommand(selectLayoutCommand);

					if (isLayoutChanged)
					{
						string zoomFitCommand = "Child.Zoom.Fit";
						((ValleLia.Drawing.Document)Document).OnCommand(zoomFitCommand);
					}
				}
			}

			string markerDispCGSceneDlgIsShowCGSceneCheckBoxCheckedPath = "MarkerPanel.MarkerDispSettingsDlg.IsShowCGSceneCheckBox.Checked";
			Boolean isShowCGSceneCheckBoxCheckedParam = ((ValleLia.Tools.Document)Document).Settings.GetBoolean(markerDispCGSceneDlgIsShowCGSceneCheckBoxCheckedPath, true);
			if (isShowCGSceneCheckBoxCheckedParam)
			{
				Scene scene = Scenes.Find(marker.CGSceneGUID, marker.CGSceneTabName);
				if (scene != null)
				{
					string command = "Main.ShadingForm|NoActivate";
					((ValleLia.Drawing.Document)(Document)).OnCommand(command);

					// The scene panel gets focus only when it is shown, but the scene is changed
					// whenever the shading form exists.
					if ((Database != null) && (ShadingDocument != null) && (ShadingDocument.ShadingPanel != null) && (ShadingDocument.ShadingPanel.ShadingForm != null))
					{
						if ((ShadingDocument.ShadingPanel.ShadingForm.ShowScenePanel) && (ShadingDocument.ShadingPanel.ShadingForm.ScenePanel != null))
						{
							ShadingDocument.ShadingPanel.ShadingForm.ScenePanel.SetFocus(scene);
						}

						if (Database != null)
						{
							ShadingDocument.ShadingPanel.ShadingForm.ChangeScene(scene, Scenes.IndexOf(scene));
						}
					}
				}
				else if ((!String.IsNullOrEmpty(marker.CGSceneTabName)) && (!String.IsNullOrEmpty(marker.CGSceneGUID)))
				{
					Application.Message.Warning("図面マーカーに設定されているシーンが見つからなかったため、表示できませんでした。");
				}
				else
				{
					if (marker.IsLinked())
					{
						// Only linked pins that are not target entities of this marker contribute
						// points. The shading view is opened and fitted to their bounding box only
						// if at least one exists.
						PointArray array = new PointArray();
						foreach (UInt32 linkedID in marker.GetLinkedList())
						{
							Pin pin = FindEntity(linkedID) as Pin;
							UInt32 entityId = marker.ID;
							String mkey = "MarkerTargetEntity" + "(" + entityId + ")";
							if ((pin != null) && (!pin.ContainsLinkageItem(mkey)))
							{
								Point basePoint = pin.BasePoint;
								array.Add(basePoint);
							}
						}

						if (array.Count > 0)
						{
							string mcommand = "Main.ShadingForm|NoActivate";
							((ValleLia.Drawing.Document)(Document)).OnCommand(mcommand);

							if (Database != null)
							{
								Box box = array.GetBoundingBox();
								ShadingPanelEntityFit(box, 1000d, true);
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Fills the panel list with the current tab's markers in tab order. Missing entities are
		/// skipped, and an unknown tab does nothing.
		/// </summary>
		protected void CreateList()
		{
			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementTab tab = entity.Infos[MarkerPanel.Classification, MarkerPanel.TabName];
			if (tab == null)
			{
				GC.KeepAlive(this);
				return;
			}

			for (int i = 0; i < tab.Count; i++)
			{
				EntityKey key = tab[i];
				ValleLia.Entities.Drawing.Marker marker = FindEntity(key.EntityID) as ValleLia.Entities.Drawing.Marker;
				if (marker == null)
				{
					continue;
				}

				marker.AddMarkerPanelList(false);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// A marker is shown only in the panel's current classification and tab. With the display
		/// checkbox on, it is shown unless it is among the filtering items. With the checkbox off,
		/// it is shown only when it is being edited in the add dialog or selected in the panel.
		/// </summary>
		protected Boolean IsVisible(ValleLia.Entities.Drawing.Marker marker)
		{
			if ((marker.Classification != MarkerPanel.Classification) || (marker.Tab != MarkerPanel.TabName))
			{
				GC.KeepAlive(this);
				return false;
			}

			if (MarkerPanel.DispMarkerCheckBoxChecked)
			{
				foreach (ValleLia.Drawing.MarkerPanel.MarkerItem item in MarkerPanel.GetFilteringItems())
				{
					if (marker.ID == item.ID)
					{
						GC.KeepAlive(this);
						return false;
					}
				}

				return true;
			}

			if (MarkerPanel.MarkerAddDlg != null)
			{
				if (marker.ID == MarkerPanel.MarkerAddDlg.MarkerID)
				{
					GC.KeepAlive(this);
					return true;
				}
			}

			foreach (ValleLia.Drawing.MarkerPanel.MarkerItem item in MarkerPanel.GetSelectedItems())
			{
				if (marker.ID == item.ID)
				{
					GC.KeepAlive(this);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sets every managed marker's visibility with IsVisible. It then updates the shading of
		/// each linked shape and marks those shapes (grouped under key 0) for redraw before the
		/// shading view is redrawn.
		/// </summary>
		protected void Update()
		{
			List<EntityKey> markerKeys = GetMarkerManagementEntity().Infos.GetAllMarker();
			UInt32CollectionDictionary updateDrawingMarkerIDs = new UInt32CollectionDictionary();
			foreach (EntityKey markerKey in markerKeys)
			{
				ValleLia.Entities.Drawing.Marker marker = FindEntity(markerKey.EntityID) as ValleLia.Entities.Drawing.Marker;
				if (marker != null)
				{
					marker.IsVisible = this.IsVisible(marker);
					foreach (UInt32 shapeID in marker.GetLinkedListOnlyShape())
					{
						updateDrawingMarkerIDs.Add(0, shapeID);

						DbEntity shape = FindEntity(shapeID);
						if (shape != null)
						{
							Database.UpdateShadingEntity(shape);
						}
					}
				}
			}

			Database.SetUpdateDrawEntityByModelEntity(updateDrawingMarkerIDs);
			RedrawShading();
		}

		/// <summary>
		/// If the layer-display setting is on (default true), turns display on for the marker shape
		/// layers. This applies to the model mask, to every layout and viewport layer mask, and to
		/// the viewport floor masks of the floors where the current tab's target entities stand.
		/// </summary>
		protected void DisplayMarkerLayers()
		{
			string isShowLayerCheckBoxCheckedPath = "MarkerPanel.MarkerDispSettingsDlg.IsShowLayerCheckBox.Checked";
			if (!((ValleLia.Tools.Document)Document).Settings.GetBoolean(isShowLayerCheckBoxCheckedPath, true))
			{
				GC.KeepAlive(this);
				return;
			}

			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementTab tab = entity.Infos[MarkerPanel.Classification, MarkerPanel.TabName];
			if (tab == null)
			{
				GC.KeepAlive(this);
				return;
			}

			List<String> checkPathNames = new List<string>();
			for (int i = 0; i < tab.Count; i++)
			{
				EntityKey markerKey = tab[i];
				// Collects the BaseFloor names of the linked entities of each marker in the
				// current tab, each name once; only these floors are changed in the floor masks.
				foreach (EntityKey targetKey in ((ValleLia.Drawing.Document)Document).GetMarkerLinkedEntities(markerKey.EntityID, true, false))
				{
					Entity targetEntity = FindEntity(targetKey.ExternalID, targetKey.EntityID) as Entity;
					if ((targetEntity != null) && (!checkPathNames.Contains(targetEntity.BaseFloor)))
					{
						checkPathNames.Add(targetEntity.BaseFloor);
					}
				}
			}

			bool isUpdateEntity = false;
			List<UInt32> layerIDs = new List<UInt32>();
			// Layers are only looked up, not created, so a missing layer gives 0 and is dropped by
			// the RemoveAll below.
			layerIDs.Add(GetShapeLayerID(PinMarkerLayerInitialKey, false));
			layerIDs.Add(GetShapeLayerID(CloudMarkerLayerInitialKey, false));
			layerIDs.Add(GetShapeLayerID(TextMarkerLayerInitialKey, false));
			layerIDs.Add(GetShapeLayerID(LineArrowMarkerLayerInitialKey, false));

			layerIDs.RemoveAll(IsRemoveLayerID);

			// model mask check
			Mask modelMask = LayerMask;
			foreach (UInt32 layerID in layerIDs)
			{
				if (!modelMask.get_Display(layerID))
				{
					modelMask.set_Display(layerID, true);
					isUpdateEntity = true;
				}
			}

			// layout mask check
			foreach (ValleLia.Entities.Drawing.Layout layout in FindEntities(typeof(ValleLia.Entities.Drawing.Layout)))
			{
				Mask layoutMask = layout.LayerMask;
				foreach (UInt32 layerID in layerIDs)
				{
					if (!layoutMask.get_Display(layerID))
					{
						layoutMask.set_Display(layerID, true);
						isUpdateEntity = true;
					}
				}

				layout.LayerMask = layoutMask;
			}

			// viewport layer mask & floor mask check
			foreach (ValleLia.Entities.Drawing.Viewport viewport in FindEntities(typeof(ValleLia.Entities.Drawing.Viewport)))
			{
				Mask layerMask = viewport.LayerMask;
				foreach (UInt32 layerID in layerIDs)
				{
					if (!layerMask.get_Display(layerID))
					{
						layerMask.set_Display(layerID, true);
						isUpdateEntity = true;
					}
				}
				viewport.LayerMask = layerMask;

				FloorMask floorMask = viewport.FloorMask;
				// Floors whose names are not among the collected base floors are left as they are.
				foreach (ValleLia.Tools.FloorHeightSetting.FloorData floorData in FloorHeightSetting)
				{
					if (!checkPathNames.Contains(floorData.Name))
					{
						continue;
					}

					foreach (UInt32 layerID in layerIDs)
					{
						if (!floorMask.IsDisplay(layerID, floorData.Name))
						{
							floorMask.SetDisplay(layerID, floorData.Name, true);
							isUpdateEntity = true;
						}
					}
				}
				viewport.FloorMask = floorMask;
			}

			// update check
			if (isUpdateEntity)
			{
				FlushUpdateEntities();
			}
		}

		/// <summary>
		/// Returns the ID of the layer named by the initial info for the key, or 0 for a key with
		/// fewer than three parts. If no such layer exists, it creates one when create is true and
		/// otherwise returns 0.
		/// </summary>
		protected UInt32 GetShapeLayerID(String layerkey, Boolean create)
		{
			UInt32 newLayerID = 0;
			String[] splitKey = layerkey.Split('\\');
			if (splitKey.Length < 3)
			{
				GC.KeepAlive(this);
				return 0;
			}

			LayersInitialInfoItem layerInfo = ValleLia.Application.LayersInitialInfo.FindLayerInitialItem(splitKey[0], splitKey[1], splitKey[2], Settings);
			ValleLia.Entities.Drawing.Layer oldLayerEntity = FindLayerEntity(layerInfo.Name);
			if (oldLayerEntity != null)
			{
				newLayerID = oldLayerEntity.ID;

				if (newLayerID != 0)
				{
					return newLayerID;
				}
			}

			if (create)
			{
				ValleLia.Drawing.Layer.LayerCategory layerCategory;
				// An empty category or the first listed name maps to General, the second listed
				// name to Archi, and any other category to Infra.
				if ((!String.IsNullOrEmpty(layerInfo.Category)) && (layerInfo.Category != "汎用"))
				{
					if (layerInfo.Category == "建築")
					{
						layerCategory = ValleLia.Drawing.Layer.LayerCategory.Archi;
					}
					else
					{
						layerCategory = ValleLia.Drawing.Layer.LayerCategory.Infra;
					}
				}
				else
				{
					layerCategory = ValleLia.Drawing.Layer.LayerCategory.General;
				}

				newLayerID = GetLayerID(layerCategory, layerInfo.Name, layerInfo.GroupNames, layerInfo.PenColor, layerInfo.PenWidth, layerInfo.PenPattern, layerInfo.SinglePenWidth, layerInfo.SinglePenPattern,
					layerInfo.CGColor, "", layerInfo.UseNotSearchColor, layerInfo.NotSearchColor);
			}

			return newLayerID;
		}

		protected Boolean IsRemoveLayerID(UInt32 layerID)
		{
			if (layerID == 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Writes the markers whose IDs follow index 1 together with their linked shapes. Target
		/// entities are stored only as keys with their GUIDs, so Load can relink them by comparing
		/// GUIDs. The stream is closed and the marker dirty flag reset even if writing throws.
		/// </summary>
		protected Boolean Save(String fileName, String[] commandArgs)
		{
			Stream fileStream = null;

			Dictionary<EntityKey, String> entityIdGuidDict = new Dictionary<EntityKey, String>();
			try
			{
				DbEntities markers = new DbEntities();
				for (int i = 2; i < commandArgs.Length; i++)
				{
					UInt32 entityID = StringConvert.ToUInt32(commandArgs[i]);
					ValleLia.Entities.Drawing.Marker marker = FindEntity(entityID) as ValleLia.Entities.Drawing.Marker;
					if (marker == null)
					{
						continue;
					}

					markers.Add(marker);

					foreach (UInt32 id in marker.GetLinkedListOnlyShape())
					{
						DbEntity shape = FindEntity(id);
						if (shape != null)
						{
							markers.Add(shape);
						}
					}

					foreach (UInt32 id in marker.GetLinkedListOnlyTargetEntity())
					{
						DbEntity dbEntity = FindEntity(id);
						if (dbEntity == null)
						{
							continue;
						}

						EntityKey mKey = new EntityKey(id);
						// Indexing by key keeps one GUID per target even when several exported
						// markers share it.
						entityIdGuidDict[mKey] = dbEntity.GUID;
					}

					foreach (EntityKey key in marker.GetExternalTargetEntities())
					{
						DbEntity dbEntity = FindEntity(key.ExternalID, key.EntityID);
						if (dbEntity == null)
						{
							continue;
						}

						entityIdGuidDict[key] = dbEntity.GUID;
					}
				}

				fileStream = File.Open(fileName, FileMode.Create, FileAccess.Write);
				BinaryWriter writer = new BinaryWriter(fileStream);

				// File layout: an Int32 1; the key/GUID count and entries (ExternalID, EntityID,
				// GUID string, with null written as ""); the layer name-to-ID count and pairs;
				// then the entity data. Load reads in this exact order.
				writer.Write((Int32)1);

				writer.Write(entityIdGuidDict.Count);
				foreach (EntityKey key in entityIdGuidDict.Keys)
				{
					writer.Write(key.ExternalID);
					writer.Write(key.EntityID);

					String guid;
					if (entityIdGuidDict[key] != null)
					{
						guid = entityIdGuidDict[key];
					}
					else
					{
						guid = "";
					}

					writer.Write(guid);
				}

				// The layer names are stored with their IDs so ConvertLayerID can map each shape's
				// saved layer ID to a current layer by name.
				NameToIdConverter converter = Database.Layers.GetLayerNameToLayerIdConverter(true);
				writer.Write(converter.Count);
				foreach (String name in converter.Keys)
				{
					writer.Write(name);
					writer.Write(converter[name]);
				}

				EntityWriter entityWriter = new EntityWriter(fileStream);
				entityWriter.Write(markers, false);
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}

				Database.ResetMarkerDirty();
			}

			GC.KeepAlive(this);

			return true;
		}

		/// <summary>
		/// Maps a loaded shape's layer ID through the saved name table to the current layer of the
		/// same name. Example: saved "P"→5 and current "P"→12 make LayerID 12. A name with no
		/// current layer falls back to the marker layer for the shape type, created if needed.
		/// Non-CommonEntity shapes and IDs missing from the saved table are left as they are.
		/// </summary>
		protected void ConvertLayerID(DbEntity dbEntity, NameToIdConverter oldConverter)
		{
			CommonEntity commonEntity = dbEntity as CommonEntity;
			if (commonEntity == null)
			{
				return;
			}

			if (!oldConverter.ContainsValue(commonEntity.LayerID))
			{
				GC.KeepAlive(this);
				return;
			}

			String layerName = "";
			foreach (String name in oldConverter.Keys)
			{
				if (oldConverter[name] == commonEntity.LayerID)
				{
					layerName = name;
					break;
				}
			}

			if (String.IsNullOrEmpty(layerName))
			{
				GC.KeepAlive(this);
				return;
			}

			NameToIdConverter newConverter = Database.Layers.GetLayerNameToLayerIdConverter(true);
			if (newConverter.ContainsKey(layerName))
			{
				commonEntity.LayerID = newConverter[layerName];
			}
			else
			{
				String layerInitialKey = "";
				if (dbEntity is Pin)
				{
					layerInitialKey = PinMarkerLayerInitialKey;
				}
				else if (dbEntity is CloudMark)
				{
					layerInitialKey = CloudMarkerLayerInitialKey;
				}
				else if (dbEntity is Text)
				{
					layerInitialKey = TextMarkerLayerInitialKey;
				}
				else if (dbEntity is LineArrowed)
				{
					layerInitialKey = LineArrowMarkerLayerInitialKey;
				}

				if (!String.IsNullOrEmpty(layerInitialKey))
				{
					commonEntity.LayerID = GetShapeLayerID(layerInitialKey, true);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds or updates one marker from sheet rows rowStart up to, but not including, rowEnd.
		/// A GUID found in the target tab reuses that marker without changing its type, title or
		/// contents. Otherwise a new marker is created, keeping the sheet's GUID when one is given.
		/// </summary>
		protected ValleLia.Entities.Drawing.Marker CreateOrUpdateOneMarker(IWorksheet sheet, string classificationName, string tabName, int rowStart, int rowEnd)
		{
			ValleLia.Entities.Drawing.Marker marker = null;

			string guidStr = sheet.Cells[rowStart, sheet.Cells["GUID"].Column].Text;

			if (!String.IsNullOrEmpty(guidStr))
			{
				foreach (EntityKey key in GetMarkerManagementEntity().Infos[classificationName, tabName])
				{
					ValleLia.Entities.Drawing.Marker m = FindEntity(key.EntityID) as ValleLia.Entities.Drawing.Marker;
					if ((m != null) && (m.GUID == guidStr))
					{
						marker = m;
						break;
					}
				}
			}

			if (marker == null)
			{
				marker = CreateMarker(classificationName, tabName);
				if (!String.IsNullOrEmpty(guidStr))
				{
					marker.GUID = guidStr;
				}

				marker.Type = sheet.Cells[rowStart, sheet.Cells["Type"].Column].Text;
				marker.Title = sheet.Cells[rowStart, sheet.Cells["Title"].Column].Text;
				marker.ContentText = sheet.Cells[rowStart, sheet.Cells["Contents"].Column].Text;
			}

			int rowIndex = rowStart;
			if (rowStart < rowEnd)
			{
				do
				{
					string author = sheet.Cells[rowIndex, sheet.Cells["Author"].Column].Text;
					string dateText = sheet.Cells[rowIndex, sheet.Cells["CommentDateTime"].Column].Text;
					ValleLia.Tools.MarkerComment.ConditionTypes condition = MarkerComment.DisplayTextToEnum(sheet.Cells[rowIndex, sheet.Cells["CommentCondition"].Column].Text);
					String comment = sheet.Cells[rowIndex, sheet.Cells["Comment"].Column].Text;

					// A row adds a comment when author, date or condition is filled, or when the
					// comment is non-empty and not a single line break.
					if (!String.IsNullOrEmpty(author) || !String.IsNullOrEmpty(dateText) ||
						!String.IsNullOrEmpty(sheet.Cells[rowIndex, sheet.Cells["CommentCondition"].Column].Text) ||
						(!String.IsNullOrEmpty(comment) && (comment != "\n")))
					{
						String guid = sheet.Cells[rowIndex, sheet.Cells["CommentGUID"].Column].Text;
						// Comments whose GUID the marker already has are skipped, so importing the
						// same sheet again does not duplicate them.
						if ((String.IsNullOrEmpty(guid)) || (marker.Comments.Contains(guid) == false))
						{
							// A row without a GUID gets a fresh one; if that conversion fails the
							// comment is stored with an empty GUID.
							if (String.IsNullOrEmpty(guid) && !StringConvert.UuidToGuid(Guid.NewGuid(), ref guid))
							{
								guid = "";
							}

							DateTime date = StringConvert.ToDateTime(dateText);
							marker.AddComment(new MarkerComment(guid, date, author, condition, comment));
						}
					}

					rowIndex++;
				} while (rowIndex < rowEnd);
			}

			// The marker condition always comes from the block's first row.
			marker.Condition = MarkerComment.DisplayTextToEnum(sheet.Cells[rowStart, sheet.Cells["Condition"].Column].Text);
			marker.UpdateCondition();

			List<Point> newPoints = new List<Point>();
			int k = rowStart;
			if (rowStart < rowEnd)
			{
				do
				{
					string xStr = sheet.Cells[k, sheet.Cells["PinX"].Column].Text;
					string yStr = sheet.Cells[k, sheet.Cells["PinY"].Column].Text;
					string zStr = sheet.Cells[k, sheet.Cells["PinZ"].Column].Text;
					// Only rows with all three coordinates give a pin position.
					if (!String.IsNullOrEmpty(xStr) && !String.IsNullOrEmpty(yStr) && !String.IsNullOrEmpty(zStr))
					{
						double x = StringConvert.ToDouble(xStr);
						double y = StringConvert.ToDouble(yStr);
						double z = StringConvert.ToDouble(zStr);

						Point down = new Point(x, y, z);
						newPoints.Add(down);
					}

					k++;
				} while (k < rowEnd);
			}

			List<Tuple<UInt32, Point>> oldPinInfos = ((ValleLia.Drawing.Document)Document).GetPinPositionsForMarkerAddDlg(marker.ID);

			List<Point> updatePoints = new List<Point>();
			List<Tuple<UInt32, Point>> deletePinInfos = new List<Tuple<UInt32, Point>>();
			// Pins are matched by position. Example: old pins at A and B with sheet points A and C
			// keep pin A, create a pin at C and delete pin B.
			foreach (Tuple<UInt32, Point> pinInfo in oldPinInfos)
			{
				foreach (Point s in newPoints)
				{
					if (pinInfo.Item2.IsEqual(s))
					{
						updatePoints.Add(s);

						deletePinInfos.Add(pinInfo);
						break;
					}
				}
			}

			foreach (Point r in updatePoints)
			{
				newPoints.Remove(r);
			}

			foreach (Tuple<UInt32, Point> t in deletePinInfos)
			{
				oldPinInfos.Remove(t);
			}

			foreach (Point point in newPoints)
			{
				Pin pin = (Pin)CreateEntity(typeof(Pin));
				pin.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.Model);
				// A new pin goes on the pin marker layer, created if needed. It is linked both
				// ways, like pins copied by CopyMarkerAndShapes.
				pin.LayerID = GetShapeLayerID(PinMarkerLayerInitialKey, true);
				pin.BasePoint = point;

				String markerShapePinIsVisibleMarkerNoPath = "CmdPanel.General.MarkerShapeCreatePanel.IsVisibleMarkerNo.Pin";
				bool isVisibleMarkerNoParam = Application.Parameters.GetBoolean(markerShapePinIsVisibleMarkerNoPath, true);
				pin.IsVisibleMarkerNo = isVisibleMarkerNoParam;

				pin.AddLinkageItem("Marker", marker, null, null);

				String shapeKeyPattern = "({0})";
				String shapeKey = String.Format("MarkerToPin" + shapeKeyPattern, pin.ID);
				marker.AddLinkageItem(shapeKey, pin, null, null);
				marker.NotifyPinOfConditionChanged();
			}

			foreach (Tuple<UInt32, Point> oldInfo in oldPinInfos)
			{
				DbEntity dbEntity = FindEntity(oldInfo.Item1);
				if (dbEntity != null)
				{
					dbEntity.Delete();
				}
			}

			GC.KeepAlive(this);

			return marker;
		}

		/// <summary>
		/// Adds a loaded marker and its shapes as new entities, with IDs remapped through
		/// ReplacedInformation. Linked IDs with no loaded shape are kept aside as target entities
		/// of this drawing. A non-zero updateMarkerID names the existing marker with the same GUID.
		/// </summary>
		protected ValleLia.Entities.Drawing.Marker CreateOrUpdateOneMarker(UInt32 updateMarkerID, Dictionary<EntityKey, String> entityIdGuidDict,
			MarkerManagementInfos infos, DbEntity loadMarkerEntity, DbEntities loadShapeEntities,
			NameToIdConverter converter)
		{
			DbEntities loadEntities = new DbEntities();
			loadEntities.Add(loadMarkerEntity);
			loadEntities.Add(loadShapeEntities);

			List<UInt32> lostShapeIDList = new List<UInt32>();
			List<UInt32> shapeIDList = loadMarkerEntity.GetLinkedList();
			if (shapeIDList != null)
			{
				foreach (UInt32 id in shapeIDList)
				{
					if (loadShapeEntities.Find(id) == null)
					{
						lostShapeIDList.Add(id);
					}
				}
			}

			ReplacedInformation information = new ReplacedInformation();
			// The loaded marker's ID changes here, so it is found through information.GetNewID
			// rather than by its file ID.
			DbEntities addedEntities = CreateEntities(loadEntities, information, true);

			ValleLia.Entities.Drawing.Marker marker = addedEntities.Find(information.GetNewID(loadMarkerEntity.ID)) as ValleLia.Entities.Drawing.Marker;
			if (marker == null)
			{
				GC.KeepAlive(this);
				return null;
			}

			if (updateMarkerID != 0)
			{
				ValleLia.Entities.Drawing.Marker updateMarker = FindEntity(updateMarkerID) as ValleLia.Entities.Drawing.Marker;
				if (updateMarker == null)
				{
					return null;
				}

				// In the same classification and tab the new marker takes the old one's place in
				// the tab. It copies the old type, title and contents, merges in comments with
				// unseen GUIDs, and the old marker is deleted. Otherwise the new marker is added
				// to its own classification and tab while the old marker stays.
				if ((updateMarker.Classification == marker.Classification) && (updateMarker.Tab == marker.Tab))
				{
					MarkerManagementTab tab = infos[updateMarker.Classification, updateMarker.Tab];
					if (tab != null)
					{
						EntityKey updateMarkerKey = new EntityKey(updateMarker.ID);
						EntityKey markerKey = new EntityKey(marker.ID);
						int index = tab.IndexOf(updateMarkerKey);
						tab.RemoveMarker(updateMarkerKey);
						tab.AddMarker(markerKey);
						tab.MoveMarker(markerKey, index);
					}

					marker.Type = updateMarker.Type;
					marker.Title = updateMarker.Title;
					marker.ContentText = updateMarker.ContentText;

					MarkerCommentList comments = updateMarker.Comments;
					foreach (MarkerComment comment in marker.Comments)
					{
						if (!comments.Contains(comment.Guid))
						{
							comments.Add(comment);
						}
					}
					marker.EditComment(comments);
					marker.UpdateCondition();

					updateMarker.Delete();
				}
				else
				{
					// Called whether or not the classification already exists, and its result is
					// not checked before the tab and marker are added.
					infos.AddClassification(marker.Classification);
					infos[marker.Classification].AddTab(marker.Tab);

					EntityKey markerKey = new EntityKey(marker.ID);
					infos.AddMarker(marker.Classification, marker.Tab, markerKey);
				}
			}
			else
			{
				infos.AddClassification(marker.Classification);
				infos[marker.Classification].AddTab(marker.Tab);

				EntityKey markerKey = new EntityKey(marker.ID);
				infos.AddMarker(marker.Classification, marker.Tab, markerKey);
			}

			foreach (UInt32 id in lostShapeIDList)
			{
				EntityKey key = new EntityKey(id);
				DbEntity bEntity = FindEntity(id);
				// A target is relinked only if it still exists and its GUID equals the one saved
				// for that key, so an ID reused by another entity is not linked.
				if ((bEntity == null) || (!entityIdGuidDict.ContainsKey(key)))
				{
					continue;
				}

				if (bEntity.GUID != entityIdGuidDict[key])
				{
					continue;
				}

				UInt32 markerId = marker.ID;
				String clossstyle = ")";
				String openstyle = "(";
				String star = "MarkerTargetEntity";
				String mkey = star + openstyle + markerId + clossstyle;
				bEntity.AddLinkageItem(mkey, marker, null, null);
			}

			foreach (EntityKey key in marker.GetExternalTargetEntities())
			{
				DbEntity bEntity = FindEntity(key.ExternalID, key.EntityID);
				// External targets that are missing, or whose GUID differs from the saved one, are
				// removed from the marker.
				if ((bEntity == null) || (!entityIdGuidDict.ContainsKey(key)) || (bEntity.GUID != entityIdGuidDict[key]))
				{
					marker.DeleteExternalTargetEntity(key);
				}
			}

			ValleLia.Drawing.Layout layout = ((ValleLia.Drawing.Document)(Document)).get_Layout(marker.LayoutID);
			// A layout that no longer exists or is a viewport bar resets the marker's LayoutID to
			// 0.
			if ((layout == null) || (layout.IsViewportBar))
			{
				marker.LayoutID = 0;
			}

			if (Scenes.Find(marker.CGSceneGUID, marker.CGSceneTabName) == null)
			{
				marker.CGSceneGUID = "";
				marker.CGSceneTabName = "";
			}

			foreach (DbEntity srcEntity in loadShapeEntities)
			{
				DbEntity destEntity = addedEntities.Find(information.GetNewID(srcEntity.ID));
				if (destEntity == null)
				{
					continue;
				}

				ConvertLayerID(destEntity, converter);
			}

			GC.KeepAlive(this);
			return marker;
		}

		/// <summary>
		/// Reads a file written by Save, builds a temporary Infos of its markers and lets the user
		/// pick them in a dialog with all checked. It then adds each picked marker, replacing the
		/// existing marker with the same GUID. The leading Int32 is read but not checked.
		/// </summary>
		protected Boolean Load(String fileName)
		{
			Stream fileStream = null;
			DbEntities loadEntities = null;
			Dictionary<EntityKey, String> entityIdGuidDict = new Dictionary<EntityKey, String>();
			NameToIdConverter oldConverter = new NameToIdConverter();
			try
			{
				fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read);
				BinaryReader reader = new BinaryReader(fileStream);

				Int32 checkInt = reader.ReadInt32();
				Int32 count = reader.ReadInt32();

				for (int i = 0; i < count; i++)
				{
					UInt32 entityExternalID = reader.ReadUInt32();
					UInt32 entityID = reader.ReadUInt32();
					String entityGuid = reader.ReadString();
					EntityKey key = new EntityKey(entityExternalID, entityID);
					entityIdGuidDict[key] = entityGuid;
				}

				Int32 convCnt = reader.ReadInt32();

				for (int i = 0; i < convCnt; i++)
				{
					String chkName = reader.ReadString();
					UInt32 layerID = reader.ReadUInt32();
					oldConverter[chkName] = layerID;
				}

				EntityReader entityReader = new EntityReader(fileStream);
				loadEntities = entityReader.Read(false);
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}

			if (loadEntities == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			MarkerManagementInfos allClass = new MarkerManagementInfos();
			foreach (DbEntity dbEntity in loadEntities)
			{
				ValleLia.Entities.Drawing.Marker loadMarker = dbEntity as ValleLia.Entities.Drawing.Marker;
				if (loadMarker == null)
				{
					continue;
				}

				allClass.AddClassification(loadMarker.Classification);
				allClass[loadMarker.Classification].AddTab(loadMarker.Tab);

				EntityKey entityKey = new EntityKey(loadMarker.ID);
				allClass.AddMarker(loadMarker.Classification, loadMarker.Tab, entityKey);
			}

			MarkerSelectDialog dlg = new MarkerSelectDialog(allClass, MarkerSelectDialog.OperationType.PartialImport);
			dlg.SetCheckAll(true);
			if (Application.ModalDialog.Show(dlg, "MarkerSelectDialog.Size") != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return false;
			}

			MarkerManagement entity = GetMarkerManagementEntity();
			MarkerManagementInfos infos = entity.Infos;

			// Existing markers are indexed by GUID. A loaded marker with a matching GUID updates
			// that marker instead of adding a duplicate.
			Dictionary<String, UInt32> updateMarkerDictionary = new Dictionary<String, uint>();
			foreach (EntityKey key in infos.GetAllMarker())
			{
				DbEntity drawEntity = FindEntity(key.EntityID);
				if (drawEntity == null)
				{
					continue;
				}
				String guid = drawEntity.GUID;
				UInt32 id = drawEntity.ID;
				updateMarkerDictionary[guid] = id;
			}

			ValleLia.Entities.Drawing.Marker marker = null;
			NameManager tabMarker = null;
			List<UInt32> linkedDataLinkCharts = new List<UInt32>();
			DbEntity loadEntity = null;
			foreach (EntityKey key in dlg.GetOutputMarkers())
			{
				loadEntity = loadEntities.Find(key.EntityID);
				if (loadEntity == null)
				{
					continue;
				}

				DbEntities shapeEntities = new DbEntities();
				List<UInt32> shapeIDList = loadEntity.GetLinkedList();
				if (shapeIDList != null)
				{
					foreach (UInt32 id in shapeIDList)
					{
						// Only linked entities in the file that report IsMarkerShape become
						// shapes; other linked IDs are treated as target entities by
						// CreateOrUpdateOneMarker.
						IMarker m = loadEntities.Find(id) as IMarker;
						if ((m != null) && m.IsMarkerShape)
						{
							shapeEntities.Add(loadEntities.Find(id));
						}
					}
				}

				UInt32 updateMarkerID;
				if (updateMarkerDictionary.ContainsKey(loadEntity.GUID))
				{
					updateMarkerID = updateMarkerDictionary[loadEntity.GUID];
					if (updateMarkerID != 0)
					{
						ValleLia.Entities.Drawing.Marker updateMarker = FindEntity(updateMarkerID) as ValleLia.Entities.Drawing.Marker;
						if (updateMarker != null)
						{
							// Charts linked to a marker about to be replaced are collected now,
							// because the replaced marker is deleted in CreateOrUpdateOneMarker.
							// Those still in data-link marker mode are rebuilt after the loop.
							linkedDataLinkCharts.AddRange(updateMarker.GetLinkedListDataLinkChart());
						}
					}
				}
				else
				{
					updateMarkerID = 0;
				}

				marker = CreateOrUpdateOneMarker(updateMarkerID, entityIdGuidDict, infos, loadEntity, shapeEntities, oldConverter);

				if ((marker != null) && IsMatchDataLinkMarkerCharts(marker))
				{
					if (tabMarker == null)
					{
						tabMarker = new NameManager();
					}

					tabMarker.Set(marker.Classification, marker.Tab);
				}
			}

			entity.Infos = infos;

			if (tabMarker != null)
			{
				UpdateDataLinkMarkerCharts(tabMarker.ClassName, tabMarker.TabName, true);
			}

			List<ValleLia.Entities.General.Chart> updateCharts = new List<ValleLia.Entities.General.Chart>();
			foreach (UInt32 id in linkedDataLinkCharts)
			{
				Chart chart = FindEntity(id) as Chart;
				if ((chart != null) && chart.IsDataLinkDrawingMarkerMode())
				{
					updateCharts.Add(chart);
				}
			}

			RebuildDataLinkCharts(updateCharts);

			FlushUpdateEntities();

			List<String> classifications = infos.GetClassificationList();
			MarkerPanel.Classifications = classifications;
			bool isSelected = false;
			// The panel selects the classification and tab of the last picked marker found in the
			// file, and falls back to classification index 0.
			if (loadEntity != null)
			{
				ValleLia.Entities.Drawing.Marker lastMarker = loadEntity as ValleLia.Entities.Drawing.Marker;
				if (lastMarker != null)
				{
					int classificationIndex = classifications.IndexOf(lastMarker.Classification);
					if (classificationIndex != -1)
					{
						MarkerManagementClassification classification = infos[classificationIndex];
						if (classification != null)
						{
							int tabIndex = classification.GetTabList().IndexOf(lastMarker.Tab);
							if (tabIndex != -1)
							{
								MarkerPanel.SelectClassificationAndTab(classificationIndex, tabIndex);
								isSelected = true;
							}
						}
					}
				}
			}

			if (!isSelected)
			{
				MarkerPanel.ClassificationSelectedIndex = 0;
			}

			GC.KeepAlive(this);

			return true;
		}

		/// <summary>
		/// A row starts a new marker when its MarkerID or GUID cell is filled, or when any of Type,
		/// Title or Contents is filled. The Condition cell is read but does not take part in the
		/// test.
		/// </summary>
		protected Boolean IsNextMarker(IWorksheet sheet, int index)
		{
			string idStr = sheet.Cells[index, sheet.Cells["MarkerID"].Column].Text;
			string guidStr = sheet.Cells[index, sheet.Cells["GUID"].Column].Text;
			if (!String.IsNullOrEmpty(idStr) || !String.IsNullOrEmpty(guidStr))
			{
				GC.KeepAlive(this);
				return true;
			}

			string type = sheet.Cells[index, sheet.Cells["Type"].Column].Text;
			string condition = sheet.Cells[index, sheet.Cells["Condition"].Column].Text;
			string title = sheet.Cells[index, sheet.Cells["Title"].Column].Text;
			string contents = sheet.Cells[index, sheet.Cells["Contents"].Column].Text;
			if (String.IsNullOrEmpty(type) && String.IsNullOrEmpty(title) && String.IsNullOrEmpty(contents))
			{
				return false;
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Writes every marker of the drawing to the sheet "Marker" of a new workbook, in the form
		/// LoadFromExcel reads: a header row whose cells carry the names LoadFromExcel looks up,
		/// then one block a marker, its first row holding the marker's own values and each row the
		/// next comment and pin. Classification and tab are not written; the import takes them.
		/// </summary>
		protected Boolean SaveToExcel(String excelFileName)
		{
			// The header cells are named, and LoadFromExcel finds its columns by these names. Each
			// name points at row 1 of column 'A' plus its index. Example: "PinX" at index 11 is
			// "=Marker!$L$1".
			string[] names = { "No", "GUID", "Type", "Condition", "Title", "Contents", "Author", "CommentDateTime",
				"CommentCondition", "Comment", "CommentGUID", "PinX", "PinY", "PinZ" };
			IWorkbook workbook = null;
			try
			{
				workbook = Factory.GetWorkbook();
				IWorksheet sheet = workbook.Worksheets[0];
				sheet.Name = "Marker";
				for (int column = 0; column < names.Length; column++)
				{
					sheet.Cells[0, column].Value = names[column];
					workbook.Names.Add(names[column], "=Marker!$" + (char)('A' + column) + "$1");
				}

				int row = 1;
				int no = 0;
				foreach (EntityKey key in GetMarkerManagementEntity().Infos.GetAllMarker())
				{
					ValleLia.Entities.Drawing.Marker marker = FindEntity(key.EntityID) as ValleLia.Entities.Drawing.Marker;
					if (marker == null)
					{
						continue;
					}
					no++;
					sheet.Cells[row, 0].Value = no;
					sheet.Cells[row, 1].Value = marker.GUID;
					sheet.Cells[row, 2].Value = marker.Type;
					sheet.Cells[row, 3].Value = MarkerComment.EnumToDisplayText(marker.Condition);
					sheet.Cells[row, 4].Value = marker.Title;
					sheet.Cells[row, 5].Value = marker.ContentText;

					List<Tuple<UInt32, Point>> pins = ((ValleLia.Drawing.Document)Document).GetPinPositionsForMarkerAddDlg(marker.ID);
					// A marker takes as many rows as its comments or pins, with at least one.
					// Example: 3 comments and 1 pin take 3 rows, with the pin on the first.
					int lines = System.Math.Max(1, System.Math.Max(marker.Comments.Count, pins.Count));
					for (int i = 0; i < lines; i++)
					{
						if (i < marker.Comments.Count)
						{
							MarkerComment comment = marker.Comments[i];
							sheet.Cells[row + i, 6].Value = comment.Author;
							sheet.Cells[row + i, 7].Value = comment.DateTime.ToString();
							sheet.Cells[row + i, 8].Value = comment.EnumToDisplayText();
							sheet.Cells[row + i, 9].Value = comment.CommentText;
							sheet.Cells[row + i, 10].Value = comment.Guid;
						}
						if (i < pins.Count)
						{
							sheet.Cells[row + i, 11].Value = pins[i].Item2.X;
							sheet.Cells[row + i, 12].Value = pins[i].Item2.Y;
							sheet.Cells[row + i, 13].Value = pins[i].Item2.Z;
						}
					}
					row += lines;
				}

				workbook.SaveAs(excelFileName, FileFormat.OpenXMLWorkbook);
				return true;
			}
			catch (Exception e)
			{
				// Any exception shows an error with its message and returns false; the workbook is
				// closed in either case.
				Application.MessageBox.ShowError(String.Format("ファイルの保存に失敗しました。({0})", e.Message));
				return false;
			}
			finally
			{
				if (workbook != null)
				{
					workbook.Close();
				}
			}
		}

		/// <summary>
		/// Reads the "Marker" sheet block by block into the given classification and tab. result
		/// decides in finally whether the entity changes are flushed or cancelled, so early returns
		/// and exceptions cancel everything imported so far.
		/// </summary>
		protected Boolean LoadFromExcel(String excelFileName, String classificationName, String tabName)
		{
			IWorkbook workbook = null;
			NameManager tabMarker = null;
			bool result = false;

			try
			{
				workbook = Factory.GetWorkbook(excelFileName);
				workbook.Worksheets["Marker"].Select();

				IWorksheet sheet = workbook.ActiveWorksheet;

				// Data starts on the row after the cell named "No", and that row must itself start
				// a marker.
				int firstRow = sheet.Cells["No"].Row + 1;
				if (!IsNextMarker(sheet, firstRow))
				{
					return false;
				}

				int maxRow = sheet.UsedRange.Row + sheet.UsedRange.RowCount;

				int i = firstRow;
				// Each block runs up to the next row that starts a marker, or to the end of the
				// used range. Example: markers starting at rows 1 and 4 with maxRow 6 give blocks
				// 1–3 and 4–5.
				while (i < maxRow)
				{
					int nextRow = maxRow;
					int k = i + 1;
					while (k < maxRow)
					{
						if (IsNextMarker(sheet, k))
						{
							nextRow = k;
							break;
						}
						k++;
					}

					ValleLia.Entities.Drawing.Marker marker = CreateOrUpdateOneMarker(sheet, classificationName, tabName, i, nextRow);
					if (marker == null)
					{
						return result;
					}

					if (IsMatchDataLinkMarkerCharts(marker))
					{
						if (tabMarker == null)
						{
							tabMarker = new Marker.NameManager();
						}

						tabMarker.Set(marker.Classification, marker.Tab);
					}

					i = nextRow;
				}

				result = true;
			}
			catch (Exception e)
			{
				Application.MessageBox.ShowError(String.Format("ファイルの読み込みに失敗しました。({0})", e.Message));
			}
			finally
			{
				if (workbook != null)
				{
					workbook.Close();
				}

				if (result)
				{
					if (tabMarker != null)
					{
						UpdateDataLinkMarkerCharts(tabMarker.ClassName, tabMarker.TabName, true);
					}
					FlushUpdateEntities();
				}
				else
				{
					CancelUpdateEntities();
				}
			}

			return result;
		}

		/// <summary>
		/// Rebuilds data-link charts in drawing-marker mode, behind a wait cursor. An empty
		/// className takes every such chart. Otherwise checkTargetOnly picks charts that target the
		/// classification/tab, and false picks charts that contain it. Returns true only if a chart
		/// was rebuilt.
		/// </summary>
		protected Boolean UpdateDataLinkMarkerCharts(String className, String tabName, Boolean checkTargetOnly)
		{
			List<Chart> chartEntities = new List<Chart>();

			foreach (Chart chart in get_Entities(typeof(Chart)))
			{
				if (!chart.IsDataLinkDrawingMarkerMode())
				{
					continue;
				}

				if (!String.IsNullOrEmpty(className))
				{
					if (checkTargetOnly)
					{
						if (!chart.IsTargetDataLinkDrawingMarker(className, tabName))
						{
							continue;
						}
					}
					else
					{
						if (!chart.ContainsDataLinkDrawingMarker(className, tabName))
						{
							continue;
						}
					}
				}

				chartEntities.Add(chart);
			}

			if (chartEntities.Count > 0)
			{
				Cursor original = ValleLia.Application.MainForm.Cursor;
				String waitPath = "WaitCursor";
				ValleLia.Application.MainForm.Cursor = Application.Cursors[waitPath];
				RebuildDataLinkCharts(chartEntities);
				ValleLia.Application.MainForm.Cursor = original;
				GC.KeepAlive(this);
				return true;
			}

			return false;
		}

		protected Boolean UpdateDataLinkMarkerCharts(String className, Boolean checkTargetOnly)
		{
			return (UpdateDataLinkMarkerCharts(className, null, checkTargetOnly));
		}

		protected Boolean UpdateDataLinkMarkerCharts()
		{
			return (UpdateDataLinkMarkerCharts(null, null, false));
		}

		/// <summary>
		/// Rebuilds only the data-link charts that target two or more of the sorted
		/// classifications; charts targeting fewer are skipped.
		/// </summary>
		protected Boolean UpdateDataLinkMarkerChartsForClassSort(List<string> classNames)
		{
			List<Chart> chartEntities = new List<Chart>();

			int changeCnt;
			foreach (Chart chart in get_Entities(typeof(Chart)))
			{
				if (!chart.IsDataLinkDrawingMarkerMode())
				{
					continue;
				}

				changeCnt = 0;
				foreach (String className in classNames)
				{
					if (chart.IsTargetDataLinkDrawingMarker(className, null))
					{
						changeCnt++;
					}
				}

				if (changeCnt >= 2)
				{
					chartEntities.Add(chart);
				}
			}

			if (chartEntities.Count > 0)
			{
				Cursor original = ValleLia.Application.MainForm.Cursor;
				String waitPath = "WaitCursor";
				ValleLia.Application.MainForm.Cursor = Application.Cursors[waitPath];
				RebuildDataLinkCharts(chartEntities);
				ValleLia.Application.MainForm.Cursor = original;
				GC.KeepAlive(this);
				return true;
			}

			return false;
		}

		/// <summary>
		/// True when any chart in data-link marker mode has a data-link setting that
		/// IsMatchMarkerEntity matches to the marker.
		/// </summary>
		protected Boolean IsMatchDataLinkMarkerCharts(ValleLia.Entities.Drawing.Marker marker)
		{
			foreach (Chart chart in get_Entities(typeof(Chart)))
			{
				if (!chart.IsDataLinkDrawingMarkerMode())
				{
					continue;
				}

				if (chart.ChartForm.DataLinkSetting != null)
				{
					if (IsMatchMarkerEntity(chart.ChartForm.DataLinkSetting, marker))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}

			GC.KeepAlive(this);

			return false;
		}

		/// <summary>
		/// Narrows a series of classification/tab pairs to what they all share. Example: (A,t1)
		/// then (A,t2) gives (A,""); a later (B,x) gives ("",""). After the classification is
		/// cleared, further calls change nothing, and an empty classification makes
		/// UpdateDataLinkMarkerCharts take every data-link chart.
		/// </summary>
		private class NameManager
		{
			private bool firstTime;
			private String className;
			private String tabName;

			public NameManager()
			{
				this.className = "";
				this.tabName = "";
				this.firstTime = true;
			}

			public String ClassName
			{
				get
				{
					return (this.className);
				}
			}

			public String TabName
			{
				get
				{
					return (this.tabName);
				}
			}

			public void Set(String className, String tabName)
			{
				if (this.firstTime)
				{
					this.firstTime = false;
					this.className = className;
					this.tabName = tabName;
					return;
				}

				if (!String.IsNullOrEmpty(this.className))
				{
					if (this.className != className)
					{
						this.className = "";
						this.tabName = "";
						return;
					}

					if (!String.IsNullOrEmpty(this.tabName) && this.tabName != tabName)
					{
						this.tabName = "";
						return;
					}
				}
			}
		}
	}
}
