/*
 * Exports the parts information of facility entities to a CSV file, with an optional HTML copy, or
 * in a batch mode writes one fixed-name CSV that covers the document and its external references.
 * In interactive mode OnInitialize adds two panels, and the start button or Enter runs OutputCSV.
 * OutputCSV gathers entities for the chosen scope through GetEntities and RefineEntities, which
 * filter with OnSelectingEntity, turns each entity into DataItems with GetDataItems, and groups
 * them in a DataList by parts code. Each code group is written as a merged block followed by
 * sub-code blocks that hold only what differs from it. When toRebroToGo is set, no panels are
 * created, so every use of panel or panel2 must sit behind that flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using System.Text;
using Document = ValleLia.Drawing.Document;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Facility
{
	public class PartsInfoOutputCSV : Command
	{
		/// <summary>
		/// Selection set handed over in OnInitialize; it is cleared when the scope leaves "select"
		/// and again in OnEnd.
		/// </summary>
		private SelectEntity selectEntities;
		private PartsInfoOutputCSVPanel panel;
		private PartsInfoOutputCSVPanel2 panel2;
		/// <summary>
		/// Set only by OnInitialize when args[1] is "ToRebroToGo"; it switches the entity filter,
		/// the collected fields and the CSV header format.
		/// </summary>
		private bool toRebroToGo;

		public PartsInfoOutputCSV()
		{
		}

		/// <summary>
		/// Ends the command after OutputCSV whether the output was written, cancelled or failed.
		/// </summary>
		public void OnButtonStart_Click(object sender, EventArgs e)
		{
			this.OutputCSV();
			this.CommandEnd();
		}

		/// <summary>
		/// In the whole-drawing and current-view scopes the selection is cleared, so earlier picks
		/// neither count toward IsEnableEnter nor change the scope.
		/// </summary>
		public void OnRadioButton_Changed(object sender, EventArgs e)
		{
			if (this.panel.IsSelect)
			{
				this.OperationMessage = "機器器具･ユーザー部材を選択し､[開始する]ボタンを押します。選択した要素の部材情報を保存します";
			}
			else if (this.panel.IsAll)
			{
				this.selectEntities.Clear();
				this.OperationMessage = "[開始する]ボタンを押して､図面全体の機器器具･ユーザー部材の部材情報を保存します";
			}
			else
			{
				this.selectEntities.Clear();
				this.OperationMessage = "[開始する]ボタンを押して､カレントビューの機器器具･ユーザー部材の部材情報を保存します";
			}
		}

		/// <summary>
		/// Outside select scope Enter is always allowed; in select scope at least one entity must
		/// be in selectEntities.Count.
		/// </summary>
		private bool IsEnableEnter()
		{
			if (!this.panel.IsSelect) return true;
			if (this.selectEntities.Count > 0) return true;
			return false;
		}

		/// <summary>
		/// Returns early with no file when no entity passes the filter, when the file dialog is
		/// cancelled, or when grouping leaves nothing to write.
		/// </summary>
		private void OutputCSV()
		{
			DbEntities dbEntities = this.GetEntities();
			if (dbEntities.Count <= 0)
			{
				MessageBox.ShowError("機器器具、ユーザー部材がありませんでした。", "部材情報の保存");
				return;
			}
			// ファイル名取得
			string fileName = this.GetFileName();
			if (string.IsNullOrEmpty(fileName)) return;
			// データの取得
			var dataList = this.GetDataList(dbEntities);
			// GetDataList can drop every entity that has no parts code (unless IsSaveNullCode), so
			// an empty sorted list means nothing is left to write.
			if (dataList.GetSortList().Length ==  0)
			{
				MessageBox.ShowError("機器番号を設定している機器器具が見つかりませんでした。", "部材情報の保存");
				return;
			}
			try
			{
				StreamWriter csv = null;
				// The Shift_JIS choice also turns on GetRepText's fraction replacement for every
				// name and value written below.
				if (panel2.IsSJis)
				{
					csv = new StreamWriter(fileName, false, Encoding.GetEncoding("Shift_JIS"));
				}
				else
				{
					csv = new StreamWriter(fileName, false, Encoding.UTF8);
				}
				var items = dataList.GetSortList();
				for (int i = 0; i < items.Length; i++)
				{
					var item = items[i];
					this.WriteCSV(true, csv, item.Items);
					foreach (var subItem in item.SubItems)
					{
						// A code whose only variant has no sub code is fully described by its
						// merged block, so no sub-code block is written for it.
						if (item.SubItems.Count == 1 && string.IsNullOrEmpty(subItem.SubCode)) break;
						// The sub block keeps only the name/value pairs that differ from the
						// merged block; for example, merged {W=10,H=""} and variant {W=10,H=6}
						// give {H=6}.
						var subItem2 = subItem.GetNoneSameItem(item.Items);
						this.WriteCSV(false, csv, subItem2);
					}
				}
				csv.Close();
				csv = null;
			}
			catch (Exception err)
			{
				MessageBox.ShowError("CSVファイルの保存に失敗しました。" + "\n" + err.Message, "部材情報の保存");
				return;
			}
			try
			{
				if (panel2.IsHtmlOutout)
				{
					// Drops the last four characters, so "a.csv" becomes "a.html"; GetFileName
					// builds the same name for its overwrite check.
					fileName = fileName.Substring(0, fileName.Length - 4) + ".html";
					var html = new StreamWriter(fileName, false, Encoding.UTF8);
					html.WriteLine("<!DOCTYPE HTML PUBLIC '-//W3C//DTD HTML 4.01 Transitional//EN' 'http://www.w3.org/TR/html4/loose.dtd'>");
					html.WriteLine("<html>");
					html.WriteLine("<head>");
					html.WriteLine(" <meta http-equiv='Content-Type' content='text/html; charset=utf-8'>");
					html.WriteLine(" <title>" + "部材情報 " + DateTime.Today.ToString("yyMMdd") + "</title>");
					html.WriteLine("</head>");
					html.WriteLine("<body>");
					html.WriteLine( "部材情報 " + DateTime.Today.ToString("yyyy年MM月dd日"));
					html.WriteLine("<table border='0' cellpadding='10' cellspacing='0'>");
					html.WriteLine(" <tr>");
					html.WriteLine("  <td>");
					var items = dataList.GetSortList();
					for (int i = 0; i < items.Length; i++)
					{
						var item = items[i];
						this.WriteHtml(true, html, item.Items);
						foreach (var subItem in item.SubItems)
						{
							if (item.SubItems.Count == 1 && string.IsNullOrEmpty(subItem.SubCode)) break;
							var subItem2 = subItem.GetNoneSameItem(item.Items);
							this.WriteHtml(false, html, subItem2);
						}
					}
					html.WriteLine("  </td>");
					html.WriteLine(" </tr>");
					html.WriteLine("</table>");
					html.WriteLine("</body>");
					html.WriteLine("</html>");
					html.Close();
					html = null;
				}
			}
			catch (Exception err)
			{
				MessageBox.ShowError("HTMLファイルの保存に失敗しました。" + "\n" + err.Message, "部材情報の保存");
				return;
			}
			// fileName names the HTML file if one was written and the CSV otherwise; either one is
			// passed to OpenExplorer.
			if (panel2.IsOpenDir)
			{
				Application.Tools.OpenExplorer(fileName);
			}
		}

		/// <summary>
		/// Batch output. The entity tree map keys 0 to host-document ids and other keys to external
		/// database ids; a null map means every entity is taken.
		/// </summary>
		private void OutputRebroToGoCSV()
		{
			var entityIds = this.GetEntityIDsFromEntityTree();
			DbEntities dbEntities = new DbEntities();
			if (entityIds != null)
			{
				if (entityIds.ContainsKey(0))
				{
					foreach (uint id in entityIds[0])
					{
						dbEntities.Add(this.FindEntity(id));
					}
				}
			}
			else
			{
				dbEntities = this.FindEntities();
			}
			DbEntities orgEntities = this.RefineEntities(dbEntities);
			// Fixed file name inside PartsInfoDir; two header lines come before the per-entity
			// records.
			string fileName = ((Document)this.Document).ToRebroToGoInfo.PartsInfoDir + "部材情報.csv";
			try
			{
				StreamWriter csv = new StreamWriter(fileName, false, Encoding.UTF8);
				csv.WriteLine("\"FileType\"=\"PartsInfo\"");
				csv.WriteLine("\"FileVersion\"=\"1.00\"");
				var dataList = this.GetDataListRebroToGo(orgEntities);
				foreach (var item in dataList)
				{
					this.WriteCSV(true, csv, item);
				}
				foreach (ExternalReferenceDatabases.Item exDatabase in this.ExternalReferenceDatabases)
				{
					DbEntities exEntities = new DbEntities();
					if (entityIds != null)
					{
						int exID = (int)exDatabase.Database.ExternalID;
						if (entityIds.ContainsKey((uint)exID))
						{
							foreach (uint id in entityIds[(uint)exID])
							{
								exEntities.Add(base.FindEntity((uint)exID, id));
							}
						}
					}
					else
					{
						exEntities = exDatabase.Database.FindEntities();
					}
					DbEntities refEntities = this.RefineEntities(exEntities);
					foreach (var item in this.GetDataListRebroToGo(refEntities))
					{
						this.WriteCSV(true, csv, item);
					}
				}
				csv.Close();
				csv = null;
			}
			catch (Exception)
			{
				// Batch mode has no panels, so any failure is reported through BatchError instead
				// of a message box.
				this.BatchError = -108;
			}
		}

		/// <summary>
		/// When the current-view scope is chosen and there is no current viewport, dbEntities stays
		/// null, RefineEntities returns an empty set, and OutputCSV reports that nothing was found.
		/// </summary>
		private DbEntities GetEntities()
		{
			DbEntities dbEntities = null;
			if (this.toRebroToGo || this.panel.IsAll)
			{
				dbEntities = this.FindEntities();
			}
			else
			{
				if (this.panel.IsSelect)
				{
					dbEntities = this.selectEntities.GetEntities();
				}
				else
				{
					if (this.CurrentViewport != null)
					{
						dbEntities = this.FindViewportEntities(this.CurrentViewport);
					}
				}
			}
			return this.RefineEntities(dbEntities);
		}

		/// <summary>
		/// Never returns null: null input gives an empty set, and every entity is passed through
		/// the same OnSelectingEntity filter that is used for interactive picking.
		/// </summary>
		private DbEntities RefineEntities(DbEntities dbEntities)
		{
			var orgEntities = new DbEntities();
			if (dbEntities != null)
			{
				foreach (DbEntity entity in dbEntities.Values)
				{
					if (!this.OnSelectingEntity(entity)) continue;
					orgEntities.Add(entity);
				}
			}
			return orgEntities;
		}

		/// <summary> ファイル名取得 </summary>
		private string GetFileName()
		{
			SaveFileDialog dlg = new SaveFileDialog();
			// Parameter key for the last-used directory; it seeds InitialDirectory and is written
			// back only after the user confirms.
			string dirName = "CmdPanel.Facility.PartsInfoOutputCSV.DirName";
			dlg.InitialDirectory = Application.Parameters.GetDirectory(dirName);
			dlg.Filter = "CSV（カンマ区切り）(*.csv)|*.csv";
			dlg.RestoreDirectory = true;
			dlg.DefaultExt = "csv";
			dlg.FileName = "部材情報（" + this.DocumentName + "）- " + DateTime.Today.ToString("yyMMdd");
			dlg.FileName = ValleLia.Math.StringConvert.GetUniqueFileName(dlg.InitialDirectory, dlg.FileName, dlg.DefaultExt);
			if (ModalDialog.Show(dlg) == DialogResult.OK)
			{
				// The derived HTML name is checked here; answering anything but Yes returns "",
				// which OutputCSV treats as a cancel.
				if (this.panel2.IsHtmlOutout)
				{
					string htmlName = dlg.FileName.Substring(0, dlg.FileName.Length - 4) + ".html";
					if (File.Exists(htmlName))
					{
						string name = Path.GetFileName(htmlName);
						string title = "保存";
						if (MessageBox.ShowWarningYesNo(string.Format("ファイル{0}は既に存在します。\n置き換えますか？", name), title) != DialogResult.Yes)
						{
							return "";
						}
					}
				}
				Application.Parameters.set_String(dirName, Path.GetDirectoryName(dlg.FileName));
				return dlg.FileName;
			}
			return "";
		}

		/// <summary>
		/// Skips anything that is not a FacilityEntity, and skips entities with an empty PartsCode
		/// unless the panel asks to save them.
		/// </summary>
		private DataList GetDataList(DbEntities dbEntities)
		{
			DataList dataList = new DataList();
			foreach (DbEntity entity in dbEntities.Values)
			{
				FacilityEntity fEntity = entity as FacilityEntity;
				if (fEntity != null)
				{
					if (!this.panel.IsSaveNullCode && string.IsNullOrEmpty(fEntity.PartsCode)) continue;
					var dataItems = this.GetDataItems(fEntity);
					dataList.AddItems(dataItems);
				}
			}
			return dataList;
		}

		/// <summary>
		/// Batch variant: no code filter and no grouping, one DataItems per entity in enumeration
		/// order.
		/// </summary>
		private List<DataItems> GetDataListRebroToGo(DbEntities dbEntities)
		{
			List<DataItems> ret = new List<DataItems>();
			foreach (DbEntity entity in dbEntities.Values)
			{
				FacilityEntity fEntity = entity as FacilityEntity;
				if (fEntity != null)
				{
					var dataItems = this.GetDataItems(fEntity);
					ret.Add(dataItems);
				}
			}
			return ret;
		}

		/// <summary>
		/// Collects the 部材情報 category properties as name/value pairs. In interactive mode the code
		/// and sub-code properties are skipped because they go into the block header. Stem code and
		/// insertion-length properties are always skipped. A property with a unit is named
		/// "ParameterName[unit]", for example "Width[mm]".
		/// </summary>
		private DataItems GetDataItems(FacilityEntity fEntity)
		{
			DataItems items = new DataItems();
			items.Code = fEntity.PartsCode;
			items.SubCode = fEntity.PartsSubCode;
			if (toRebroToGo)
			{
				items.RebroToGoGUID = fEntity.RebroToGoGUID;
			}
			var infos = Application.PropertyInfos.GetInfos(fEntity.GetPropertyIDs(), false);
			for (int i = 0; i < infos.Length; i++)
			{
				PropertyInfo info = infos[i];
				if (info == null) continue;
				if (info.Category != "部材情報") continue;
				if (!toRebroToGo)
				{
					if (info.ID == "Parts.PartsCode") continue;
					if (info.ID == "Parts.PartsSubCode") continue;
					if (info.Name == "機器番号") continue;
					if (info.Name == "枝番号") continue;
				}
				if (info.ID == "Parts.PartsStemCode") continue;
				if (this.IsInsertLengthPropertyID(info.ID)) continue;
				var name = info.Name;
				string unit = fEntity.GetParameterUnit(info.ParameterName);
				if (!string.IsNullOrEmpty(unit))
				{
					name = info.ParameterName + "[" + unit + "]";
				}
				var value = fEntity.GetPropertyText(info);
				items.AddItem(name, value);
			}
			// Debug switch adds IFC情報 category properties after the parts properties.
			if (Application.Debug && Application.get_Debug("PartsInfoOutputCSV"))
			{
				for (int i = 0; i < infos.Length; i++)
				{
					PropertyInfo info = infos[i];
					if (info == null) continue;
					if (info.Category != "IFC情報") continue;
					var name = info.Name;
					var value = fEntity.GetPropertyText(info);
					items.AddItem(name, value);
				}
			}
			var links = fEntity.GetHyperLinks();
			// HyperLink is never null from here on; with no links it is an empty list.
			items.HyperLink = new DataItems();
			if (links != null)
			{
				foreach (HyperLink link in links)
				{
					items.HyperLink.AddItem(link.Name, link.Path);
				}
			}
			return items;
		}

		/// <summary>
		/// Writes one block: a header line, one line per item, two lines per hyperlink, then a
		/// blank separator line. The batch header carries the GUID; the interactive header carries
		/// the code or sub code plus the UnionCount.
		/// </summary>
		private void WriteCSV(bool setCode, StreamWriter writer, DataItems items)
		{
			string header;
			if (toRebroToGo)
			{
				header = ValleLia.Math.StringConvert.GetCsvString("GUID", items.RebroToGoGUID);
			}
			else
			{
				if (setCode)
				{
					header = ValleLia.Math.StringConvert.GetCsvString("機器番号", GetRepText(items.Code), items.UnionCount.ToString());
				}
				else
				{
					header = ValleLia.Math.StringConvert.GetCsvString("枝番号", GetRepText(items.SubCode), items.UnionCount.ToString());
				}
			}
			writer.WriteLine(header);
			foreach (DataItem item in items)
			{
				string line = ValleLia.Math.StringConvert.GetCsvString(GetRepText(item.Name), GetRepText(item.Value));
				writer.WriteLine(line);
			}
			DataItems links = items.HyperLink;
			if (links != null)
			{
				foreach (DataItem item in links)
				{
					string name, value;
					name = ValleLia.Math.StringConvert.GetCsvString("ハイパーリンクの名称", GetRepText(item.Name));
					writer.WriteLine(name);
					value = ValleLia.Math.StringConvert.GetCsvString("ハイパーリンクのアドレス", GetRepText(item.Value));
					writer.WriteLine(value);
				}
			}
			writer.WriteLine("");
		}

		/// <summary>
		/// Only in interactive Shift_JIS output, replaces fraction characters with ASCII text, for
		/// example "25½" becomes "25_1/2"; null or empty values pass through unchanged.
		/// </summary>
		private string GetRepText(string value)
		{
			if (!this.toRebroToGo && !string.IsNullOrEmpty(value) && this.panel2.IsSJis)
			{
				value = value.Replace("½", "_1/2");
				value = value.Replace("¾", "_3/4");
				value = value.Replace("¼", "_1/4");
				value = value.Replace("⅜", "_3/8");
				value = value.Replace("⅛", "_1/8");
			}
			return value;
		}

		/// <summary>
		/// Writes one table per block; the third cell spans the header row plus one row per item
		/// (rowspan Count+1) and shows "×UnionCount". Hyperlink rows fall outside that span.
		/// </summary>
		private void WriteHtml(bool setCode, StreamWriter writer, DataItems items)
		{
			writer.WriteLine(" <table border='1' cellpadding='10' cellspacing='0' width='100%'>");
			writer.WriteLine("  <tr>");
			if (setCode)
			{
				writer.WriteLine("   <td bgcolor='#AAAAAA'>" + "機器番号" + "</td>");
				writer.WriteLine("   <td>" + this.GetEncode(items.Code) + "&nbsp;</td>");
			}
			else
			{
				writer.WriteLine("   <td bgcolor='#AAAAAA'>" + "枝番号" + "</td>");
				writer.WriteLine("   <td>" + this.GetEncode(items.SubCode) + "&nbsp;</td>");
			}
			writer.WriteLine("   <td rowspan='" + (items.Count + 1) + "' valign='top'>×" + items.UnionCount + "&nbsp;</td>");
			writer.WriteLine("  </tr>");
			foreach (DataItem item in items)
			{
				writer.WriteLine("  <tr>");
				writer.WriteLine("   <td bgcolor='#EEEEEE'>" + this.GetEncode(item.Name) + "&nbsp;</td>");
				writer.WriteLine("   <td>" + this.GetEncode(item.Value) + "&nbsp;</td>");
				writer.WriteLine("  </tr>");
			}
			DataItems links = items.HyperLink;
			if (links != null)
			{
				foreach (DataItem link in links)
				{
					writer.WriteLine("  <tr>");
					writer.WriteLine("   <td bgcolor='#EEEEEE'>" + this.GetEncode("ハイパーリンクの名称") + "&nbsp;</td>");
					writer.WriteLine("   <td>" + this.GetEncode(link.Name) + "&nbsp;</td>");
					writer.WriteLine("  </tr>");
					writer.WriteLine("  <tr>");
					writer.WriteLine("   <td bgcolor='#EEEEEE'>" + this.GetEncode("ハイパーリンクのアドレス") + "&nbsp;</td>");
					writer.WriteLine("   <td>" + this.GetEncode(link.Value) + "&nbsp;</td>");
					writer.WriteLine("  </tr>");
				}
			}
			writer.WriteLine(" </table>");
			writer.WriteLine(" <BR><BR><BR>");
			writer.WriteLine("");
		}

		/// <summary>
		/// Null or empty input gives "", so callers can always append "&amp;nbsp;" and the cell
		/// still renders.
		/// </summary>
		private string GetEncode(string str)
		{
			if (string.IsNullOrEmpty(str)) return "";
			return System.Web.HttpUtility.HtmlEncode(str);
		}

		/// <summary>
		/// Matches insertion-length property ids. It strips "Parts." (6 characters) and, for
		/// "ParameterWithUnit_" (18 characters), keeps the text up to the last '['. It then accepts
		/// "差込み代" alone or followed by one circled number; for example,
		/// "Parts.ParameterWithUnit_差込み代②[mm]" gives "差込み代②", which returns true.
		/// </summary>
		private bool IsInsertLengthPropertyID(string id)
		{
			if (string.IsNullOrEmpty(id)) return false;
			if (!id.StartsWith("Parts.")) return false;
			string name = id.Substring(6);
			if (name.StartsWith("ParameterWithUnit_"))
			{
				var count = name.LastIndexOf('[');
				if (count >= 0)
				{
					name = name.Substring(18, count - 18);
				}
			}
			if (name.Length > 3 && name.Length < 6)
			{
				if (!name.StartsWith("差込み代")) return false;
				if (name.Length == 4) return true;
				if ("①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳".IndexOf(name[4]) >= 0) return true;
				return false;
			}
			return false;
		}

		/// <summary>
		/// Runs before OnStart; in batch mode the panels are never created and the button and radio
		/// handlers are never attached.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntities = selectEntity;
			if (args.Length > 1 && args[1] == "ToRebroToGo")
			{
				this.toRebroToGo = true;
			}
			if (!this.toRebroToGo)
			{
				this.panel = new PartsInfoOutputCSVPanel();
				this.panel.OnButtonStart_Click += this.OnButtonStart_Click;
				this.panel.OnRadioButton_Changed += this.OnRadioButton_Changed;
				this.AddPanel(this.panel, 20);
				this.panel2 = new PartsInfoOutputCSVPanel2();
				this.AddPanel(this.panel2, 20);
			}
			return true;
		}

		/// <summary>
		/// Batch mode writes its file and ends at once. Otherwise a selection made before the
		/// command started switches to select scope, and the radio handler is called by hand to set
		/// the guide message.
		/// </summary>
		public override void OnStart()
		{
			if (this.toRebroToGo)
			{
				this.OutputRebroToGoCSV();
				this.CommandEnd();
				return;
			}
			this.selectEntities.ClearExternal();
			if (this.selectEntities.Count > 0)
			{
				this.panel.IsSelect = true;
			}
			this.SelectItem = this.selectEntities;
			this.OnSelectChangedEntity();
			this.OnRadioButton_Changed(null, null);
		}

		public override void OnEnd()
		{
			if (this.selectEntities != null) this.selectEntities.Clear();
		}

		public override void OnEnter()
		{
			if (this.IsEnableEnter())
			{
				this.OnButtonStart_Click(null, null);
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = this.IsEnableEnter();
		}

		/// <summary>
		/// Undoes while there are flushed changes; with none left, Back ends the command.
		/// </summary>
		public override void OnBack()
		{
			if (this.FlushCount > 0)
			{
				this.Undo();
			}
			else
			{
				this.CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// Batch mode accepts machine-category entities and entities named VAV or CAV. Interactive
		/// mode accepts parts entities whose code is enabled, or everything under the debug switch.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			if (this.toRebroToGo)
			{
				if (entity.EntityCategoryType == EntityInfo.CategoryTypes.Machine) return true;
				if (entity.EntityName == "VAV" || entity.EntityName == "CAV") return true;
				return false;
			}
			PartsEntity pEntity = entity as PartsEntity;
			if (pEntity != null && pEntity.EnablePartsCode) return true;
			if (Application.Debug && Application.get_Debug("PartsInfoOutputCSV")) return true;
			return false;
		}

		/// <summary>
		/// Any selection, host or external, forces select scope, and the start button is then
		/// re-enabled from IsEnableEnter.
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			if (!this.panel.IsSelect)
			{
				if (this.selectEntities.Count + this.selectEntities.ExternalCount > 0)
				{
					this.panel.IsSelect = true;
				}
			}
			this.panel.SetButtonEnable(this.IsEnableEnter());
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		#region -----------------------------------------------------

		public class DataItem
		{
			public string Name;
			public string Value;
		}

		/// <summary>
		/// Pairs in insertion order plus header data. UnionCount starts at 1 and counts the
		/// entities merged into this entry.
		/// </summary>
		[System.Reflection.DefaultMemberAttribute("Item")]
		public class DataItems : List<DataItem>
		{
			public string Code;
			public string SubCode;
			public int UnionCount;
			public DataItems HyperLink;
			public string RebroToGoGUID;

			public DataItems()
			{
				this.UnionCount = 1;
				this.Code = "";
			}

			/// <summary>
			/// Keeps what two entries have in common: names whose values differ are blanked, and
			/// names missing from the other side are removed. For example, {W=10,H=5} merged with
			/// {W=10,H=6,D=3} gives {W=10,H=""}. Hyperlinks are merged the same way only when both
			/// sides have them.
			/// </summary>
			public void UnionItem(DataItems items)
			{
				foreach (DataItem item1 in items)
				{
					foreach (DataItem item2 in this)
					{
						if (item2.Name != item1.Name) continue;
						if (item2.Value == item1.Value) break;
						item2.Value = "";
						break;
					}
				}
				for (int i = this.Count - 1; i >= 0; i--)
				{
					var item1 = this[i];
					bool found = false;
					foreach (DataItem item2 in items)
					{
						if (item1.Name != item2.Name) continue;
						found = true;
						break;
					}
					if (!found) this.RemoveAt(i);
				}
				var links1 = this.HyperLink;
				if (links1 != null)
				{
					var links2 = items.HyperLink;
					if (links2 != null)
					{
						links1.UnionItem(links2);
					}
				}
			}

			public void AddItem(string name, string value)
			{
				DataItem item = new DataItem();
				item.Name = name;
				item.Value = value;
				this.Add(item);
			}

			/// <summary>
			/// True when both hold the same number of pairs and each pair here has a match by name
			/// and value in items, in any order; hyperlinks are not compared.
			/// </summary>
			public bool EqualsItem(DataItems items)
			{
				if (this.Count != items.Count) return false;
				for (int i = 0; i < this.Count; i++)
				{
					bool found = false;
					for (int j = 0; j < items.Count; j++)
					{
						if (this[i].Name != items[j].Name) continue;
						if (this[i].Value != items[j].Value) continue;
						found = true;
						break;
					}
					if (!found) return false;
				}
				return true;
			}

			/// <summary>
			/// Returns a copy without the pairs that appear in items with the same name and value;
			/// this instance is not changed. Hyperlinks are reduced the same way when both sides
			/// have them.
			/// </summary>
			public DataItems GetNoneSameItem(DataItems items)
			{
				var ret = this.Clone();
				for (int n = ret.Count - 1; n >= 0; n--)
				{
					for (int i = 0; i < items.Count; i++)
					{
						if (ret[n].Name != items[i].Name) continue;
						if (ret[n].Value != items[i].Value) continue;
						ret.RemoveAt(n);
						break;
					}
				}
				var links1 = ret.HyperLink;
				if (links1 != null)
				{
					var links2 = items.HyperLink;
					if (links2 != null)
					{
						ret.HyperLink = links1.GetNoneSameItem(links2);
					}
				}
				return ret;
			}

			/// <summary>
			/// Deep copy of every pair and of any hyperlinks, so later blanking in UnionItem cannot
			/// change the caller's entries.
			/// </summary>
			public DataItems Clone()
			{
				var items = new DataItems();
				items.Code = this.Code;
				items.SubCode = this.SubCode;
				items.UnionCount = this.UnionCount;
				items.RebroToGoGUID = this.RebroToGoGUID;
				if (this.HyperLink != null)
				{
					items.HyperLink = new DataItems();
					foreach (var item1 in this.HyperLink)
					{
						var item2 = new DataItem();
						item2.Name = item1.Name;
						item2.Value = item1.Value;
						items.HyperLink.Add(item2);
					}
				}
				foreach (var item1 in this)
				{
					var item2 = new DataItem();
					item2.Name = item1.Name;
					item2.Value = item1.Value;
					items.Add(item2);
				}
				return items;
			}
		}

		/// <summary>
		/// Items is the merged view of every entity that shares one code; SubItems holds the
		/// distinct variants, each with its own count.
		/// </summary>
		public class DataItemSet
		{
			public DataItems Items;
			public List<DataItems> SubItems;

			public DataItemSet()
			{
				this.Items = new DataItems();
				this.SubItems = new List<DataItems>();
			}

			/// <summary>
			/// Insertion sort by SubCode with string.Compare; an equal code goes after existing
			/// ones, and entries with no sub code follow in arrival order.
			/// </summary>
			public void SortSubItems()
			{
				var sortList = new List<DataItems>();
				var nonieList = new List<DataItems>();
				foreach (DataItems item in this.SubItems)
				{
					if (string.IsNullOrEmpty(item.SubCode))
					{
						nonieList.Add(item);
					}
					else
					{
						bool inserted = false;
						for (int j = 0; j < sortList.Count; j++)
						{
							if (string.Compare(item.SubCode, sortList[j].SubCode) < 0)
							{
								sortList.Insert(j, item);
								inserted = true;
								break;
							}
						}
						if (!inserted) sortList.Add(item);
					}
				}
				sortList.AddRange(nonieList);
				this.SubItems = sortList;
			}
		}

		/// <summary>
		/// Keyed by parts code; entries with an empty code live in nullList instead, grouped only
		/// by identical content and never given SubItems.
		/// </summary>
		[System.Reflection.DefaultMemberAttribute("Item")]
		public class DataList : Dictionary<string, DataItemSet>
		{
			private List<DataItemSet> nullList;

			public DataList()
			{
				this.nullList = new List<DataItemSet>();
			}


			/// <summary>
			/// A coded entity bumps its group count and merges into Items, then joins a variant
			/// with the same SubCode and identical pairs or starts a new one. For example, two
			/// identical entities with code "A" and sub "1" give Items.UnionCount 2 and one variant
			/// with UnionCount 2.
			/// </summary>
			public void AddItems(DataItems items)
			{
				DataItemSet itemSet = null;
				if (string.IsNullOrEmpty(items.Code))
				{
					foreach (var item1 in this.nullList)
					{
						if (item1.Items.EqualsItem(items))
						{
							item1.Items.UnionCount++;
							return;
						}
					}
					itemSet = new DataItemSet();
					itemSet.Items = items.Clone();
					this.nullList.Add(itemSet);
					return;
				}
				itemSet = null;
				if (this.TryGetValue(items.Code, out itemSet))
				{
					itemSet.Items.UnionCount++;
					itemSet.Items.UnionItem(items.Clone());
				}
				else
				{
					itemSet = new DataItemSet();
					itemSet.Items = items.Clone();
					this.Add(items.Code, itemSet);
				}
				foreach (var item in itemSet.SubItems)
				{
					if (item.SubCode == items.SubCode)
					{
						if (item.EqualsItem(items))
						{
							item.UnionCount++;
							return;
						}
					}
				}
				itemSet.SubItems.Add(items.Clone());
			}

			/// <summary>
			/// Insertion sort of the coded groups by Code, sorting each group's variants on the
			/// way; the empty-code groups are appended last. Every call rebuilds the list, so
			/// repeated calls return the same order.
			/// </summary>
			public DataItemSet[] GetSortList()
			{
				var sortList = new List<DataItemSet>();
				foreach (DataItemSet itemSet in this.Values)
				{
					bool inserted = false;
					for (int i = 0; i < sortList.Count; i++)
					{
						if (string.Compare(itemSet.Items.Code, sortList[i].Items.Code) < 0)
						{
							sortList.Insert(i, itemSet);
							inserted = true;
							break;
						}
					}
					if (!inserted) sortList.Add(itemSet);
					itemSet.SortSubItems();
				}
				sortList.AddRange(this.nullList);
				return sortList.ToArray();
			}
		}
		#endregion
	}
}
