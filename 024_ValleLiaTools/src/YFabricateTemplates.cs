/*
 * Manages the list of fabricate templates: numbered name and path pairs under "FabricateListup"
 * and "FabricateUnit" keys, held in a SettingsProvider and stored as
 * FabricateTemplate\Template2.xml under a user settings folder. Load builds Template2.xml from an
 * older Template.xml when Template2.xml cannot be loaded. LoadOldVersion copies the pairs from
 * older option keys, while ReadOldVersion reads them from a binary stream, extracts bundled files
 * and registers every Template*.reb file that is not yet listed. Export and Import move the whole
 * template folder through section files. The folder argument is joined without a separator, so it
 * must end with one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;

namespace ValleLia.Tools
{
	public class YFabricateTemplates
	{
		private SettingsProvider parameters;

		public SettingsProvider Parameters
		{
			get
			{
				return this.parameters;
			}
		}

		public YFabricateTemplates()
		{
			this.parameters = new SettingsProvider();
		}

		/// <summary>
		/// Tries Template2.xml, and only if that fails converts the old file and tries once more;
		/// any exception gives false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Load(string userSettingsFolder)
		{
			try
			{
				if (this.parameters.Load(userSettingsFolder + "FabricateTemplate\\Template2.xml"))
				{
					return true;
				}
				this.CreateTemplateXMLFromOld(userSettingsFolder);
				bool loaded = this.parameters.Load(userSettingsFolder + "FabricateTemplate\\Template2.xml");
				GC.KeepAlive(this);
				return loaded;
			}
			catch (Exception)
			{
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Creates the template folder when it is missing; errors are swallowed, so a failed save
		/// is not reported.
		/// </summary>
		public void Save(string userSettingsFolder)
		{
			try
			{
				if (!Directory.Exists(userSettingsFolder + "FabricateTemplate\\"))
				{
					Directory.CreateDirectory(userSettingsFolder + "FabricateTemplate\\");
				}
				this.parameters.Save(userSettingsFolder + "FabricateTemplate\\Template2.xml");
			}
			catch (Exception)
			{
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Copies each count, then the pairs numbered from 0 (TemplateName0, TemplatePath0, ...); a
		/// count of 0 or less copies no pairs but still writes the count.
		/// </summary>
		public void LoadOldVersion(SettingsProvider optionSettings)
		{
			int listupCount = 0;
			optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplateCount", ref listupCount);
			this.parameters.SetValue<int>("FabricateListup.TemplateCount", listupCount);
			int listupIndex = 0;
			if (0 < listupCount)
			{
				do
				{
					string text = "";
					optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplateName" + listupIndex.ToString(), ref text);
					string value = text;
					this.parameters.SetValue("FabricateListup.TemplateName" + listupIndex.ToString(), value);
					text = "";
					optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplatePath" + listupIndex.ToString(), ref text);
					value = text;
					this.parameters.SetValue("FabricateListup.TemplatePath" + listupIndex.ToString(), value);
					listupIndex++;
				}
				while (listupIndex < listupCount);
			}
			int unitCount = 0;
			optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplateUnitCount", ref unitCount);
			this.parameters.SetValue<int>("FabricateUnit.TemplateCount", unitCount);
			int unitIndex = 0;
			if (0 < unitCount)
			{
				do
				{
					string unitText = "";
					optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplateUnitName" + unitIndex.ToString(), ref unitText);
					string unitValue = unitText;
					this.parameters.SetValue("FabricateUnit.TemplateName" + unitIndex.ToString(), unitValue);
					unitText = "";
					optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplateUnitPath" + unitIndex.ToString(), ref unitText);
					unitValue = unitText;
					this.parameters.SetValue("FabricateUnit.TemplatePath" + unitIndex.ToString(), unitValue);
					unitIndex++;
				}
				while (unitIndex < unitCount);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The stream holds an Int32 count, then each listup entry as two length-prefixed strings
		/// (name, then path), then section files that ReadFiles extracts into folder, so the reads
		/// must stay in this order. Every Template*.reb file in folder whose file name matches no
		/// stored unit path, ignoring case, is added with a generated name. Paths are compared with
		/// bare file names, so a stored path that includes a folder never matches.
		/// </summary>
		public void ReadOldVersion(Stream stream, string folder)
		{
			BinaryReader binaryReader = new BinaryReader(stream);
			int listupCount = binaryReader.ReadInt32();
			this.parameters.SetValue<int>("FabricateListup.TemplateCount", listupCount);
			int listupIndex = 0;
			if (0 < listupCount)
			{
				do
				{
					string text = binaryReader.ReadString();
					this.parameters.SetValue("FabricateListup.TemplateName" + listupIndex.ToString(), text);
					string path = binaryReader.ReadString();
					this.parameters.SetValue("FabricateListup.TemplatePath" + listupIndex.ToString(), path);
					listupIndex++;
				}
				while (listupIndex < listupCount);
			}
			SectionFileReader.ReadFiles(stream, folder);
			List<string> list = new List<string>();
			List<string> unitPaths = new List<string>();
			int unitCount = 0;
			this.parameters.GetValue("FabricateUnit.TemplateCount", ref unitCount);
			int unitIndex = 0;
			if (0 < unitCount)
			{
				do
				{
					list.Add(this.parameters.get_String("FabricateUnit.TemplateName" + unitIndex.ToString()));
					unitPaths.Add(this.parameters.get_String("FabricateUnit.TemplatePath" + unitIndex.ToString()));
					unitIndex++;
				}
				while (unitIndex < unitCount);
			}
			string[] files = Directory.GetFiles(folder, "Template*.reb");
			int fileIndex = 0;
			if (0 < files.Length)
			{
				do
				{
					string fileName = Path.GetFileName(files[fileIndex]);
					string lowerName = fileName.ToLowerInvariant();
					bool found = false;
					using (List<string>.Enumerator enumerator = unitPaths.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							if (enumerator.Current.ToLowerInvariant() == lowerName)
							{
								found = true;
								break;
							}
						}
					}
					if (!found)
					{
						// Picks the lowest number from 1 whose formatted name is not yet in the
						// list. Names chosen earlier in this loop are already in the list, so two
						// new files never get the same name: if (1) and (2) are taken, the next
						// file gets (3).
						int suffix = 0;
						string newName;
						do
						{
							suffix++;
							newName = string.Format("テンプレート({0})", suffix);
							found = false;
							using (List<string>.Enumerator enumerator2 = list.GetEnumerator())
							{
								while (enumerator2.MoveNext())
								{
									if (enumerator2.Current == newName)
									{
										found = true;
										break;
									}
								}
							}
						}
						while (found);
						list.Add(newName);
						unitPaths.Add(fileName);
					}
					fileIndex++;
				}
				while (fileIndex < files.Length);
			}
			// Rewrites the count and every pair from index 0: the existing units come first in
			// their earlier order, then the new files.
			int count = list.Count;
			this.parameters.SetValue<int>("FabricateUnit.TemplateCount", count);
			int writeIndex = 0;
			if (0 < list.Count)
			{
				do
				{
					string name = list[writeIndex];
					this.parameters.SetValue("FabricateUnit.TemplateName" + writeIndex.ToString(), name);
					string path = unitPaths[writeIndex];
					this.parameters.SetValue("FabricateUnit.TemplatePath" + writeIndex.ToString(), path);
					writeIndex++;
				}
				while (writeIndex < list.Count);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the files of the template folder through swriter.
		/// </summary>
		public static void Export(SectionFileWriter swriter, string userSettingsFolder, SettingsProvider optionSettings)
		{
			new BinaryWriter(swriter.Stream);
			swriter.WriteFiles(userSettingsFolder + "FabricateTemplate");
		}

		/// <summary>
		/// The imported files are extracted into a separate folder first, then the existing
		/// template folder is removed and the new one put in its place. ReadOnly is cleared first
		/// on every file, because File.Delete throws on read-only files. Any failure is swallowed;
		/// a failed read leaves the existing templates in place.
		/// </summary>
		public static void Import(SectionFileReader sreader, string userSettingsFolder, SettingsProvider optionSettings)
		{
			try
			{
				string text = userSettingsFolder + "FabricateTemplate";
				string importFolder = text + "_import";
				// A _import folder left by an earlier failed import is removed before files are
				// extracted again.
				if (Directory.Exists(importFolder))
				{
					Directory.Delete(importFolder, true);
				}
				Directory.CreateDirectory(importFolder);
				sreader.ReadFiles(importFolder);
				if (Directory.Exists(text))
				{
					string xlsPattern = "Template*.xls";
					string[] files = Directory.GetFiles(userSettingsFolder + "FabricateTemplate", xlsPattern);
					foreach (string xlsFile in files)
					{
						if ((File.GetAttributes(xlsFile) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(xlsFile, File.GetAttributes(xlsFile) ^ FileAttributes.ReadOnly);
						}
						File.Delete(xlsFile);
					}
					string xlsxPattern = "Template*.xlsx";
					files = Directory.GetFiles(userSettingsFolder + "FabricateTemplate", xlsxPattern);
					string[] xlsxFiles = files;
					for (int i = 0; i < xlsxFiles.Length; i++)
					{
						string xlsxFile = xlsxFiles[i];
						if ((File.GetAttributes(xlsxFile) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(xlsxFile, File.GetAttributes(xlsxFile) ^ FileAttributes.ReadOnly);
						}
						File.Delete(xlsxFile);
					}
					foreach (string file in Directory.GetFiles(text, "*", SearchOption.AllDirectories))
					{
						File.SetAttributes(file, FileAttributes.Normal);
					}
					Directory.Delete(text, true);
				}
				Directory.Move(importFolder, text);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Runs only when Template2.xml is absent and Template.xml exists, and works on a copy so
		/// the old file is left untouched. Each listup or spiral-duct template name gets "(xls)"
		/// appended, then "(2)", "(3)" and so on while the result still equals an original name of
		/// the same kind. With names "A" and "A(xls)", "A" becomes "A(xls)(2)" and "A(xls)" becomes
		/// "A(xls)(xls)".
		/// </summary>
		private void CreateTemplateXMLFromOld(string userSettingsFolder)
		{
			string text = userSettingsFolder + "FabricateTemplate\\";
			string oldFileName = "Template.xml";
			string newFileName = "Template2.xml";
			if (File.Exists(text + newFileName))
			{
				GC.KeepAlive(this);
				return;
			}
			if (!File.Exists(text + oldFileName))
			{
				GC.KeepAlive(this);
				return;
			}
			try
			{
				// If the copy fails there is no Template2.xml, so the second load attempt in Load
				// fails too.
				File.Copy(text + oldFileName, text + newFileName);
			}
			catch (Exception)
			{
				return;
			}
			XmlDocument xmlDocument = Xml.OpenXmlDocument(text + newFileName);
			if (xmlDocument == null)
			{
				GC.KeepAlive(this);
				return;
			}
			XmlElement documentElement = xmlDocument.DocumentElement;
			// Without a "root" element that has children, the copy is kept unchanged.
			if (documentElement != null && documentElement.Name == "root" && documentElement.ChildNodes.Count != 0)
			{
				// The spiral-duct key does not start with the listup key, so each element falls
				// into at most one of the two lists.
				string listupKey = "FabricateListup.TemplateName";
				string spiralDuctKey = "FabricateListupSpiralDuct.TemplateName";
				List<string> list = new List<string>();
				List<string> spiralDuctNames = new List<string>();
				foreach (object obj in documentElement.ChildNodes)
				{
					XmlElement xmlElement = obj as XmlElement;
					if (xmlElement != null)
					{
						string attribute = xmlElement.GetAttribute("Key");
						if (!string.IsNullOrEmpty(attribute))
						{
							if (attribute.StartsWith(listupKey))
							{
								list.Add(xmlElement.InnerText);
							}
							else if (attribute.StartsWith(spiralDuctKey))
							{
								spiralDuctNames.Add(xmlElement.InnerText);
							}
						}
					}
				}
				// When the file holds no template names, the copy is left exactly as copied.
				if (list.Count == 0 && spiralDuctNames.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}
				foreach (object childNode in documentElement.ChildNodes)
				{
					XmlElement xmlElement2 = childNode as XmlElement;
					if (xmlElement2 != null)
					{
						string attribute2 = xmlElement2.GetAttribute("Key");
						if (!string.IsNullOrEmpty(attribute2))
						{
							if (attribute2.StartsWith(listupKey))
							{
								string newName = xmlElement2.InnerText + "(xls)";
								string baseName = newName;
								int suffix = 2;
								while (list.Contains(newName))
								{
									newName = baseName + "(" + suffix.ToString() + ")";
									suffix++;
								}
								xmlElement2.InnerText = newName;
							}
							else if (attribute2.StartsWith(spiralDuctKey))
							{
								string newName = xmlElement2.InnerText + "(xls)";
								string baseName = newName;
								int suffix = 2;
								while (spiralDuctNames.Contains(newName))
								{
									newName = baseName + "(" + suffix.ToString() + ")";
									suffix++;
								}
								xmlElement2.InnerText = newName;
							}
						}
					}
				}
				// If saving fails, Template2.xml stays as the unmodified copy of the old file.
				try
				{
					xmlDocument.Save(text + newFileName);
					return;
				}
				catch (Exception)
				{
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}
	}
}
