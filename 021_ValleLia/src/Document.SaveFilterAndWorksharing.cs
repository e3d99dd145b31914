/*
 * Handles saving and worksharing for Document. It sorts command strings, chooses save-dialog
 * extensions and a filter index, and keeps a per-document worksharing copy on disk.
 * StartTemporaryWorksharing picks a unique timestamped .tmpWS path and moves a saved file to the
 * matching .rebWS path. AppendTemporaryWorksharing hands the .tmpWS path to the database.
 * SaveWorksharing writes the drawing, releases locks and calls RestartTemporaryWorksharing to
 * replace both files, and EndTemporaryWorksharing deletes them along with three side folders. The
 * remaining handlers copy check-mode and viewport dialog results back into the document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace ValleLia
{
	public partial class Document : Databases.Document
	{
		/// <summary>
		/// Takes a command split into parts, with cmd[1] as the group and cmd[2] as the name. It
		/// returns false for the Drawing group and for the listed Facility, General and Common
		/// commands, and true for anything else. The branches after Drawing read cmd[2], so cmd
		/// needs at least three entries there. cmd[3] is read only when present: {x, "General", y,
		/// "Marker"} gives false whatever y is, and cmd[0] is never read.
		/// </summary>
		private bool IsInvalidCommandForViewer(string[] cmd)
		{
			if (cmd[1] == "Drawing")
			{
				bool result = false;
				// GC.KeepAlive(this) only keeps the instance reachable up to this point and does
				// not affect the result; the same call recurs throughout these files.
				GC.KeepAlive(this);
				return result;
			}
			if (cmd[1] == "Facility")
			{
				if (cmd[2] == "RebroToGoRouteInfo" || cmd[2] == "PartsInfoOutputCSV")
				{
					bool result = false;
					GC.KeepAlive(this);
					return result;
				}
			}
			else if (cmd[1] == "General")
			{
				if (4 <= cmd.Length && cmd[3] == "Marker")
				{
					bool result = false;
					GC.KeepAlive(this);
					return result;
				}
				if (cmd[2] == "TextEdit" || cmd[2] == "TextResize")
				{
					bool result = false;
					GC.KeepAlive(this);
					return result;
				}
			}
			else if (cmd[1] == "Common" && (cmd[2] == "Move" || cmd[2] == "Rotate" || cmd[2] == "ModifyOnAxis" || cmd[2] == "ModifyNearPoint" || cmd[2] == "ModifyPoint" || cmd[2] == "AddPoint" || cmd[2] == "DeletePoint" || cmd[2] == "ModifyAngle" || cmd[2] == "Delete"))
			{
				bool result = false;
				GC.KeepAlive(this);
				return result;
			}
			return true;
		}

		/// <summary>
		/// Returns the one-based position of search in filterOrderList, or 1 for a null list, an
		/// empty search or no match. search is lowercased but list entries are compared as stored,
		/// so only lowercase entries can match: list {"reb", "dxf"} with search "DXF" finds index 1
		/// and returns 2.
		/// </summary>
		private int GetFilterIndexForSaveAs(List<string> filterOrderList, string search)
		{
			int result;
			if (filterOrderList != null && !string.IsNullOrEmpty(search))
			{
				int index = filterOrderList.IndexOf(search.ToLowerInvariant());
				GC.KeepAlive(this);
				if (0 <= index)
				{
					result = index + 1;
				}
				else
				{
					result = 1;
				}
			}
			else
			{
				GC.KeepAlive(this);
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Returns an extension without its period. "areb" is chosen only when the academic option
		/// is on and the name is empty or its extension starts with ".areb" in any case. Every
		/// other case yields "reb".
		/// </summary>
		private static string GetTemporaryFileExt(string tempFileName)
		{
			if (Application.Info.AcademicOption)
			{
				if (string.IsNullOrEmpty(tempFileName))
				{
					return "areb";
				}
				if (Path.GetExtension(tempFileName).ToLowerInvariant().StartsWith(".areb"))
				{
					return "areb";
				}
			}
			return "reb";
		}

		/// <summary>
		/// Expects the extension with its leading period and compares it in lowercase; null or
		/// empty gives false. With the academic option only ".areb" passes. Otherwise ".areb" is
		/// refused and a fixed set passes, with ".rebrolinktorevit" and ".rvt" needing the Revit
		/// add-in flag and ".rebrolinktovizit" needing evaluationEnabled.
		/// </summary>
		private bool IsPermitSaveFileExtension(string extension, bool evaluationEnabled)
		{
			if (string.IsNullOrEmpty(extension))
			{
				GC.KeepAlive(this);
				return false;
			}
			extension = extension.ToLowerInvariant();
			if (Application.Info.AcademicOption)
			{
				if (extension == ".areb")
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			else
			{
				if (extension == ".dxf")
				{
					GC.KeepAlive(this);
					return true;
				}
				if (extension == ".dwg")
				{
					GC.KeepAlive(this);
					return true;
				}
				if (extension == ".jww")
				{
					GC.KeepAlive(this);
					return true;
				}
				if (extension == ".ceq")
				{
					GC.KeepAlive(this);
					return true;
				}
				if (extension == ".reb")
				{
					GC.KeepAlive(this);
					return true;
				}
				if (extension == ".stl")
				{
					GC.KeepAlive(this);
					return true;
				}
				if (extension == ".pdf")
				{
					GC.KeepAlive(this);
					return true;
				}
				if (Application.Info.RevitAddin && extension == ".rebrolinktorevit")
				{
					GC.KeepAlive(this);
					return true;
				}
				if (Application.Info.RevitAddin && extension == ".rvt")
				{
					GC.KeepAlive(this);
					return true;
				}
				if (evaluationEnabled && extension == ".rebrolinktovizit")
				{
					GC.KeepAlive(this);
					return true;
				}
				if (extension == ".ifc" || extension == ".ifczip")
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Moves the file at tempFileName into a fresh worksharing pair under the temporary
		/// directory and records both paths in documentInfo. TemporaryError is cleared so
		/// AppendTemporaryWorksharing uses the new file.
		/// </summary>
		private void StartTemporaryWorksharing(string tempFileName)
		{
			DateTime now = DateTime.Now;
			int sequence = 0;
			documentInfo.TemporaryFileName = null;
			string extensionWithoutPeriodSeparator = "rebWS";
			string baseName;
			if (documentInfo.TemporaryFileName == null)
			{
				// Names are 19 digits: four for the year, two each for month through second, three
				// for milliseconds and two for sequence. now is read once, so only sequence
				// changes between tries, and the loop ends at the first base for which neither
				// base.tmpWS nor base.rebWS exists. Past 99, d2 just prints more digits.
				do
				{
					baseName = Application.Directories.Temporary;
					baseName += string.Format("{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2}{6:d3}{7:d2}", new object[]
					{
						now.Year,
						now.Month,
						now.Day,
						now.Hour,
						now.Minute,
						now.Second,
						now.Millisecond,
						sequence
					});
					sequence++;
					string temporaryFileName = baseName + ".tmpWS";
					if (!File.Exists(temporaryFileName) && !File.Exists(baseName + "." + extensionWithoutPeriodSeparator))
					{
						documentInfo.TemporaryFileName = temporaryFileName;
					}
				}
				while (documentInfo.TemporaryFileName == null);
			}
			documentInfo.TemporaryError = false;
			int length = documentInfo.TemporaryFileName.Length;
			// Remove(length - 5, 5) drops the five characters "tmpWS" and keeps the period, so
			// base.tmpWS becomes base.rebWS.
			documentInfo.OriginalFileName = documentInfo.TemporaryFileName.Remove(length - 5, 5) + extensionWithoutPeriodSeparator;
			File.Move(tempFileName, documentInfo.OriginalFileName);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Runs after each save. It deletes the current .tmpWS and .rebWS files, then moves the
		/// newly saved temp file into the .rebWS path derived from the unchanged TemporaryFileName,
		/// so both names stay the same for the session. TemporaryFileName must be set, because its
		/// Length is read.
		/// </summary>
		private void RestartTemporaryWorksharing(string tempFileName)
		{
			documentInfo.TemporaryError = false;
			File.Delete(documentInfo.TemporaryFileName);
			if (!string.IsNullOrEmpty(documentInfo.OriginalFileName))
			{
				File.Delete(documentInfo.OriginalFileName);
			}
			string extensionWithoutPeriodSeparator = "rebWS";
			int length = documentInfo.TemporaryFileName.Length;
			documentInfo.OriginalFileName = documentInfo.TemporaryFileName.Remove(length - 5, 5) + extensionWithoutPeriodSeparator;
			File.Move(tempFileName, documentInfo.OriginalFileName);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Does nothing while stopAppendTemporaryWorksharing is set or no worksharing file exists.
		/// After the first failure TemporaryError stays true, so later calls run
		/// ClearAppendTemporary instead of retrying. The error box therefore appears once, until
		/// Start or Restart clears the flag.
		/// </summary>
		private void AppendTemporaryWorksharing()
		{
			if (!stopAppendTemporaryWorksharing)
			{
				if (documentInfo.TemporaryFileName == null)
				{
					GC.KeepAlive(this);
					return;
				}
				if (documentInfo.TemporaryError)
				{
					database.ClearAppendTemporary();
				}
				else
				{
					try
					{
						database.AppendTemporary(documentInfo.TemporaryFileName);
					}
					catch (Exception ex)
					{
						documentInfo.TemporaryError = true;
						string message = "ワークシェアリング中にメモリ不足またはシステムエラーが発生したため、ワークシェアリングができません。";
						message += ex.Message;
						Application.MessageBox.ShowError(message, "ワークシェアリング");
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Removes the worksharing files and the three folders, then forgets both file names. Any
		/// path that is null or empty is skipped.
		/// </summary>
		private void EndTemporaryWorksharing()
		{
			if (!string.IsNullOrEmpty(documentInfo.TemporaryFileName) && File.Exists(documentInfo.TemporaryFileName))
			{
				File.Delete(documentInfo.TemporaryFileName);
			}
			if (!string.IsNullOrEmpty(documentInfo.OriginalFileName))
			{
				// Deleting the .rebWS file is tried up to ten times, with a 500 ms sleep after
				// each failure. If all ten fail, the File.Delete below runs outside any try, so
				// its exception reaches the caller.
				bool retry = true;
				for (int i = 0; i < 10; i++)
				{
					if (!retry)
					{
						break;
					}
					retry = false;
					try
					{
						if (File.Exists(documentInfo.OriginalFileName))
						{
							File.Delete(documentInfo.OriginalFileName);
						}
					}
					catch (Exception)
					{
						Thread.Sleep(500);
						retry = true;
					}
				}
				if (retry)
				{
					File.Delete(documentInfo.OriginalFileName);
				}
			}
			if (!string.IsNullOrEmpty(documentInfo.EmbeddedFilesFolderPath) && Directory.Exists(documentInfo.EmbeddedFilesFolderPath))
			{
				// The recursive flag removes each folder together with everything inside it.
				Directory.Delete(documentInfo.EmbeddedFilesFolderPath, true);
			}
			if (!string.IsNullOrEmpty(documentInfo.PdfFilesFolderPath) && Directory.Exists(documentInfo.PdfFilesFolderPath))
			{
				Directory.Delete(documentInfo.PdfFilesFolderPath, true);
			}
			if (!string.IsNullOrEmpty(documentInfo.EmbeddedImageInfoFilesFolderPath) && Directory.Exists(documentInfo.EmbeddedImageInfoFilesFolderPath))
			{
				Directory.Delete(documentInfo.EmbeddedImageInfoFilesFolderPath, true);
			}
			documentInfo.TemporaryFileName = null;
			documentInfo.OriginalFileName = null;
		}

		/// <summary>
		/// Saves into a temp file, copies it over documentInfo.FileName, then turns that temp file
		/// into the new worksharing copy. It returns false before anything is written when
		/// CheckSavedDocument returns true or the target cannot be opened.
		/// </summary>
		private bool SaveWorksharing(bool closing)
		{
			if (!DeleteNotUsed())
			{
				return false;
			}
			if (worksharing.CheckSavedDocument())
			{
				Application.MessageBox.ShowError("別PCによって更新されています。保存するには再読み込みを行う必要があります。");
				GC.KeepAlive(this);
				return false;
			}
			string fileName = documentInfo.FileName;
			FileStream fileStream = null;
			try
			{
				// FileMode.Create truncates an existing file, and FileShare.None keeps others from
				// opening it until it is closed. Opening it first means a target that cannot be
				// opened stops the save before Lockable is changed.
				fileStream = new FileInfo(fileName).Open(FileMode.Create, FileAccess.Write, FileShare.None);
			}
			catch (Exception ex)
			{
				Application.MessageBox.ShowError(string.Format("保存ファイル({0})の作成ができません。\n({1})", fileName, ex.Message));
				bool result = false;
				GC.KeepAlive(this);
				return result;
			}
			// Locking stays off for the whole save and is turned back on only after UnLockBySave
			// has run.
			worksharing.Lockable = false;
			FileStream tempStream = CreateSaveTempStream();
			string tempFileName = tempStream.Name;
			FileStream source = null;
			try
			{
				database.Save(tempStream, fileName, null);
				// The temp stream is closed before the size check and before it is reopened for
				// reading. The second Close in finally does nothing on a stream that is already
				// closed.
				tempStream.Close();
				CheckFileSizeZero(tempFileName);
				source = new FileStream(tempFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				Application.Tools.FileCopy(source, fileStream, "保存", false, 90, 100);
			}
			finally
			{
				tempStream.Close();
				source?.Close();
				fileStream.Close();
			}
			// Gives the temp file the target's write time before the two are passed to
			// FileCopyCheck, so the .rebWS copy made from it carries the saved file's time.
			DateTime lastWriteTime = File.GetLastWriteTime(fileName);
			File.SetLastWriteTime(tempFileName, lastWriteTime);
			CheckFileSizeZero(fileName);
			Application.Tools.FileCopyCheck(tempFileName, fileName);
			lastAutoBackupTime = DateTime.Now;
			OnCommand("Cmd.Drawing.ReflectLastWriteDateTime");
			// Purge runs before locks are released for the remaining entity IDs.
			// RestartTemporaryWorksharing moves tempFileName away, so it has to follow every step
			// that reads that file.
			database.Purge(true);
			worksharing.UnLockBySave(database.GetEntityIDs());
			worksharing.Lockable = true;
			RestartTemporaryWorksharing(tempFileName);
			UpdateTitle();
			Application.RecentFiles.Add(fileName);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Records the (ExternalID, ID) pair for circuit-number RouteInfomationText,
		/// BlinkPartitionText and MachineNumberLinked entities and ignores every other entity. The
		/// Contains check keeps a pair from being added twice.
		/// </summary>
		private void SetTargetLinkEntityForClassification(Tools.UInt32CollectionDictionary idsForUpdate, Databases.DbEntity dbEntity)
		{
			Entities.Facility.RouteInfomationText routeInfomationText = dbEntity as Entities.Facility.RouteInfomationText;
			Entities.Facility.BlinkPartitionText blinkPartitionText = dbEntity as Entities.Facility.BlinkPartitionText;
			Entities.Facility.MachineNumberLinked machineNumberLinked = dbEntity as Entities.Facility.MachineNumberLinked;
			if ((routeInfomationText != null && routeInfomationText.IsCircuitNumberText()) || blinkPartitionText != null || machineNumberLinked != null)
			{
				uint externalID = dbEntity.ExternalID;
				uint id = dbEntity.ID;
				if (!idsForUpdate.Contains(externalID, id))
				{
					idsForUpdate.Add(externalID, id);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns true unconditionally, so SaveWorksharing always gets past this step.
		/// </summary>
		private bool DeleteNotUsed()
		{
			return true;
		}

		/// <summary>
		/// Reads Count, then the keys "CaltaNoBimReferenceColorDialog.0.Reference" through index
		/// Count-1, and returns true at the first true entry. A missing or zero Count gives false.
		/// </summary>
		private bool EnabledCaltaNoBIMSetting()
		{
			string prefix = "CaltaNoBimReferenceColorDialog.";
			int count = Settings.GetInt32(prefix + "Count", 0);
			for (int i = 0; i < count; i++)
			{
				if (Settings.GetBoolean(prefix + i + ".Reference", false))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		private void DropDownCheckModeDialog_OnClosed(object sender, EventArgs e)
		{
			Forms.DropDownCheckModeDialog dropDownCheckModeDialog = sender as Forms.DropDownCheckModeDialog;
			// Settings are saved and entities redrawn only when the dialog reports changes.
			if (dropDownCheckModeDialog != null && dropDownCheckModeDialog.IsDirty)
			{
				SaveCheckModeSettings(dropDownCheckModeDialog.Setting);
				UpdateDrawEntityForCheckModeSettings();
			}
		}

		private void DropDownCheckModeDialog_ButtomClicked(object sender, EventArgs e)
		{
			Forms.DropDownCheckModeDialog dropDownCheckModeDialog = sender as Forms.DropDownCheckModeDialog;
			if (dropDownCheckModeDialog != null)
			{
				// Fills the dialog with color data chosen by its CheckMode. CustomPropertyExternal
				// uses the external property names the dialog loaded, CaltaNoBIMNubmerNotMatched
				// uses its own settings, and any other mode gets GetColorSettings.
				if (dropDownCheckModeDialog.CheckMode == Tools.CheckModeSetting.CheckModeTypes.CustomPropertyExternal)
				{
					dropDownCheckModeDialog.SetCustomPropertyColorDatas(GetExternalPropertyColorSettings(dropDownCheckModeDialog.LoadedExternalPropertyNames));
				}
				else if (dropDownCheckModeDialog.CheckMode == Tools.CheckModeSetting.CheckModeTypes.CaltaNoBIMNubmerNotMatched)
				{
					dropDownCheckModeDialog.SetCaltaNoBIMColorSettings(GetCheckCaltaNoBIMColorSettings());
				}
				else
				{
					dropDownCheckModeDialog.SetCustomPropertyColorDatas(GetColorSettings());
				}
			}
			GC.KeepAlive(this);
		}

		private void DropDownCheckModeDialog_ZoneSettingUpdated(object sender, EventArgs e)
		{
			Forms.DropDownCheckModeDialog dropDownCheckModeDialog = sender as Forms.DropDownCheckModeDialog;
			if (dropDownCheckModeDialog != null)
			{
				// Pushes Database.ZoneSettingWithExternal back into the dialog each time it
				// reports a zone update.
				Tools.ZoneSetting zoneSettingWithExternal = Database.ZoneSettingWithExternal;
				dropDownCheckModeDialog.SetZoneSetting(zoneSettingWithExternal);
			}
			GC.KeepAlive(this);
		}

		private void DropDownCheckModeDialog_LegendButtonClicked(object sender, EventArgs e)
		{
			OnCommand("Cmd.Drawing.CheckModeLegendCreate");
		}

		/// <summary>
		/// Copies point settings from the dialog onto the current viewport and does nothing when
		/// there is no current viewport.
		/// </summary>
		private void DropDownSelectPointViewportSettingDialog_Closed(object sender, EventArgs e)
		{
			Forms.SelectPointViewportSettingDialog selectPointViewportSettingDialog = sender as Forms.SelectPointViewportSettingDialog;
			if (selectPointViewportSettingDialog != null)
			{
				Drawing.Viewport currentViewport = database.CurrentViewport;
				if (currentViewport == null)
				{
					GC.KeepAlive(this);
					return;
				}
				bool changed = false;
				// PointReviseOnPaper is copied only when the dialog enables it. The base angle is
				// copied only when enabled and different, and only then is its history saved.
				if (selectPointViewportSettingDialog.EnabledPointReviseOnPaper && currentViewport.PointReviseOnPaper != selectPointViewportSettingDialog.PointReviseOnPaper)
				{
					currentViewport.PointReviseOnPaper = selectPointViewportSettingDialog.PointReviseOnPaper;
					changed = true;
				}
				if (currentViewport.EnabledPointReviseBaseAngle != selectPointViewportSettingDialog.EnabledPointReviseBaseAngle)
				{
					currentViewport.EnabledPointReviseBaseAngle = selectPointViewportSettingDialog.EnabledPointReviseBaseAngle;
					changed = true;
				}
				if (selectPointViewportSettingDialog.EnabledPointReviseBaseAngle && currentViewport.PointReviseBaseAngle != selectPointViewportSettingDialog.PointReviseBaseAngle)
				{
					currentViewport.PointReviseBaseAngle = selectPointViewportSettingDialog.PointReviseBaseAngle;
					selectPointViewportSettingDialog.SaveBaseAngleHistory();
					changed = true;
				}
				// The redraw and the active command's plane notification happen only when at least
				// one value actually changed.
				if (changed)
				{
					SetRedrawWindow(currentViewport.LayoutID);
					activeCommand.OnDrawingPlaneChanged(currentViewport.ID);
				}
				// Starting a base-angle pick by line or by points does not depend on changed; any
				// other designation starts nothing.
				if (selectPointViewportSettingDialog.NeedsBaseAngleDesignation == Forms.SelectPointViewportSettingDialog.NeedsBaseAngleDesignationType.Line)
				{
					activeCommand.StartSpuitViewportBaseAngleByLine(currentViewport);
				}
				else if (selectPointViewportSettingDialog.NeedsBaseAngleDesignation == Forms.SelectPointViewportSettingDialog.NeedsBaseAngleDesignationType.Points)
				{
					activeCommand.StartSpuitViewportBaseAngleByPoints(currentViewport);
				}
				GC.KeepAlive(this);
			}
		}
	}
}
