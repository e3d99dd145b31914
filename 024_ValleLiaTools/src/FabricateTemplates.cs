/*
 * Keeps fabrication template settings in a SettingsProvider saved as
 * FabricateTemplate\Template2.xml under a user settings folder. Load reads that file; when it
 * cannot, it first builds the file from an older Template.xml by renaming template entries, then
 * tries again. LoadOldVersion and ReadOldVersion fill the same listup and unit template keys,
 * either from older option settings or from a binary stream. Export and Import move the whole
 * template folder through section files, and Import swaps the folder only after the imported files
 * have been read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace ValleLia.Tools
{
	public class FabricateTemplates
	{
		/// <summary>
		/// Holds a count key such as FabricateListup.TemplateCount, plus TemplateNameN and
		/// TemplatePathN pairs for N from 0 to the count minus one.
		/// </summary>
		private SettingsProvider _parameters;

		public SettingsProvider Parameters
		{
			get
			{
				return this._parameters;
			}
		}

		public FabricateTemplates()
		{
			this._parameters = new SettingsProvider();
		}

		/// <summary>
		/// Returns true once Template2.xml loads. A failed first load triggers migration from the
		/// old file and one retry, and any exception yields false. userSettingsFolder must end with
		/// a separator, because paths are built by plain concatenation.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Load(string userSettingsFolder)
		{
			bool loaded;
			try
			{
				if (this._parameters.Load(string.Concat(userSettingsFolder, "FabricateTemplate\\Template2.xml")))
				{
					return true;
				}
				this.CreateTemplateXMLFromOld(userSettingsFolder);
				loaded = this._parameters.Load(string.Concat(userSettingsFolder, "FabricateTemplate\\Template2.xml"));
			}
			catch (Exception)
			{
				return false;
			}
			return loaded;
		}

		/// <summary>
		/// Creates the template folder when needed. Any failure, including a failed save, is
		/// swallowed and nothing is reported.
		/// </summary>
		public void Save(string userSettingsFolder)
		{
			try
			{
				if (!Directory.Exists(string.Concat(userSettingsFolder, "FabricateTemplate\\")))
				{
					Directory.CreateDirectory(string.Concat(userSettingsFolder, "FabricateTemplate\\"));
				}
				this._parameters.Save(string.Concat(userSettingsFolder, "FabricateTemplate\\Template2.xml"));
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Copies the template lists from the old option keys to the new keys. Listup entries and
		/// unit entries are each stored as a count followed by numbered name and path values.
		/// </summary>
		public void LoadOldVersion(SettingsProvider optionSettings)
		{
			int i;
			int listupCount = 0;
			optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplateCount", ref listupCount);
			this._parameters.SetValue<int>("FabricateListup.TemplateCount", listupCount);
			for (i = 0; i < listupCount; i++)
			{
				string str = "";
				optionSettings.GetValue(string.Concat("StaticSettings.Drawing.FabricateListupDialog.TemplateName", i), ref str);
				this._parameters.SetValue(string.Concat("FabricateListup.TemplateName", i), str);
				string str1 = "";
				optionSettings.GetValue(string.Concat("StaticSettings.Drawing.FabricateListupDialog.TemplatePath", i), ref str1);
				this._parameters.SetValue(string.Concat("FabricateListup.TemplatePath", i), str1);
			}
			int unitCount = 0;
			optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplateUnitCount", ref unitCount);
			this._parameters.SetValue<int>("FabricateUnit.TemplateCount", unitCount);
			for (i = 0; i < unitCount; i++)
			{
				string str2 = "";
				optionSettings.GetValue(string.Concat("StaticSettings.Drawing.FabricateListupDialog.TemplateUnitName", i), ref str2);
				this._parameters.SetValue(string.Concat("FabricateUnit.TemplateName", i), str2);
				string str3 = "";
				optionSettings.GetValue(string.Concat("StaticSettings.Drawing.FabricateListupDialog.TemplateUnitPath", i), ref str3);
				this._parameters.SetValue(string.Concat("FabricateUnit.TemplatePath", i), str3);
			}
		}

		public void ReadOldVersion(Stream stream, string folder)
		{
			BinaryReader reader = new BinaryReader(stream);
			// Layout read here: an Int32 count, then for each entry a length-prefixed name string
			// and a path string, as BinaryReader.ReadString expects.
			int listupCount = reader.ReadInt32();
			this._parameters.SetValue<int>("FabricateListup.TemplateCount", listupCount);
			for (int i = 0; i < listupCount; i++)
			{
				string listupName = reader.ReadString();
				this._parameters.SetValue(string.Concat("FabricateListup.TemplateName", i), listupName);
				string listupPath = reader.ReadString();
				this._parameters.SetValue(string.Concat("FabricateListup.TemplatePath", i), listupPath);
			}
			// The remaining stream content is handed to SectionFileReader together with the target
			// folder.
			SectionFileReader.ReadFiles(stream, folder);

			List<string> names = new List<string>();
			List<string> paths = new List<string>();
			int unitCount = 0;
			// The existing unit list is loaded first, so templates already registered keep their
			// names and order.
			this._parameters.GetValue("FabricateUnit.TemplateCount", ref unitCount);
			for (int i = 0; i < unitCount; i++)
			{
				names.Add(this._parameters.get_String(string.Concat("FabricateUnit.TemplateName", i)));
				paths.Add(this._parameters.get_String(string.Concat("FabricateUnit.TemplatePath", i)));
			}

			// Each Template*.reb file in the folder that is not yet listed is added as a new unit
			// template.
			string[] files = Directory.GetFiles(folder, "Template*.reb");
			for (int i = 0; i < files.Length; i++)
			{
				string fileName = Path.GetFileName(files[i]);
				string lowerName = fileName.ToLowerInvariant();
				bool registered = false;
				foreach (string path in paths)
				{
					// Stored paths are compared case-insensitively against the bare file name, so
					// a stored path that includes a folder part never matches.
					if (path.ToLowerInvariant() == lowerName)
					{
						registered = true;
					}
				}
				if (registered)
				{
					continue;
				}
				string templateName;
				int number = 0;
				bool exists;
				// Picks the lowest free number. For example, if names already holds the numbers 1
				// and 2, the loop stops at 3.
				do
				{
					number++;
					templateName = string.Format("模板({0})", number);
					exists = names.Contains(templateName);
				}
				while (exists);
				names.Add(templateName);
				paths.Add(fileName);
			}

			// Rewrites the whole unit list: old entries come first and new files are appended with
			// the indexes that follow them.
			this._parameters.SetValue<int>("FabricateUnit.TemplateCount", names.Count);
			for (int i = 0; i < names.Count; i++)
			{
				this._parameters.SetValue(string.Concat("FabricateUnit.TemplateName", i), names[i]);
				this._parameters.SetValue(string.Concat("FabricateUnit.TemplatePath", i), paths[i]);
			}
		}

		/// <summary>
		/// Writes every file of the FabricateTemplate folder into the section file; optionSettings
		/// is not used.
		/// </summary>
		public static void Export(SectionFileWriter swriter, string userSettingsFolder, SettingsProvider optionSettings)
		{
			new BinaryWriter(swriter.Stream);
			swriter.WriteFiles(string.Concat(userSettingsFolder, "FabricateTemplate"));
		}

		/// <summary>
		/// Any exception is swallowed, and the method returns without reporting it.
		/// </summary>
		public static void Import(SectionFileReader sreader, string userSettingsFolder, SettingsProvider optionSettings)
		{
			int i;
			try
			{
				string str = string.Concat(userSettingsFolder, "FabricateTemplate");
				string str3 = string.Concat(str, "_import");
				if (Directory.Exists(str3))
				{
					Directory.Delete(str3, true);
				}
				// The import is read into a separate folder first so the current templates stay
				// in place when reading fails.
				Directory.CreateDirectory(str3);
				sreader.ReadFiles(str3);
				// The old folder is removed only after the import has been read, and then the
				// import folder is renamed into its place.
				if (Directory.Exists(str))
				{
					string[] files = Directory.GetFiles(string.Concat(userSettingsFolder, "FabricateTemplate"), "Template*.xls");
					for (i = 0; i < (int)files.Length; i++)
					{
						string str1 = files[i];
						// The read-only bit is cleared first because File.Delete throws on
						// read-only files. XOR removes the bit because it is known to be set here.
						if ((File.GetAttributes(str1) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(str1, File.GetAttributes(str1) ^ FileAttributes.ReadOnly);
						}
						File.Delete(str1);
					}
					files = Directory.GetFiles(string.Concat(userSettingsFolder, "FabricateTemplate"), "Template*.xlsx");
					for (i = 0; i < (int)files.Length; i++)
					{
						string str2 = files[i];
						if ((File.GetAttributes(str2) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(str2, File.GetAttributes(str2) ^ FileAttributes.ReadOnly);
						}
						File.Delete(str2);
					}
					// Every remaining file is reset to Normal so that read-only files do not stop
					// the recursive Directory.Delete.
					foreach (string str4 in Directory.GetFiles(str, "*", SearchOption.AllDirectories))
					{
						File.SetAttributes(str4, FileAttributes.Normal);
					}
					Directory.Delete(str, true);
				}
				Directory.Move(str3, str);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Runs its work only when Template2.xml is missing and Template.xml exists. The old file
		/// is copied, not moved, and template names in the copy get an "(xls)" suffix.
		/// </summary>
		private void CreateTemplateXMLFromOld(string userSettingsFolder)
		{
			string item;
			string str = "Template.xml";
			string str1 = "Template2.xml";
			string str2 = string.Concat(userSettingsFolder, "FabricateTemplate\\");
			if (!File.Exists(string.Concat(str2, str1)) && File.Exists(string.Concat(str2, str)))
			{
				try
				{
					File.Copy(string.Concat(str2, str), string.Concat(str2, str1));
				}
				catch (Exception)
				{
					return;
				}
				// If the document cannot be opened, or its root is not a non-empty "root" element,
				// the copy stays as it was.
				XmlDocument xmlDocument = Xml.OpenXmlDocument(string.Concat(str2, str1));
				if (xmlDocument != null)
				{
					XmlElement documentElement = xmlDocument.DocumentElement;
					if (documentElement != null && !(documentElement.Name != "root") && documentElement.ChildNodes.Count != 0)
					{
						string str3 = "FabricateListup.TemplateName";
						string str4 = "FabricateListupSpiralDuct.TemplateName";
						System.Collections.Generic.List<string> strs = new System.Collections.Generic.List<string>();
						System.Collections.Generic.List<string> strs1 = new System.Collections.Generic.List<string>();
						// The first pass collects the original names of listup and spiral-duct
						// templates, each kind in its own list, so the second pass can detect
						// clashes.
						foreach (object childNode in documentElement.ChildNodes)
						{
							string attribute;
							XmlElement xmlElement = null;
							if (!(childNode is XmlElement))
							{
								continue;
							}
							xmlElement = (XmlElement)childNode;
							attribute = xmlElement.GetAttribute("Key");
							if (string.IsNullOrEmpty(attribute))
							{
								continue;
							}
							// The "FabricateListup.TemplateName" prefix does not match spiral-duct
							// keys, because those continue with "SpiralDuct" instead of a dot.
							if (attribute.StartsWith(str3))
							{
								strs.Add(xmlElement.InnerText);
							}
							else if (attribute.StartsWith(str4))
							{
								strs1.Add(xmlElement.InnerText);
							}
						}
						if (strs.Count != 0 || strs1.Count != 0)
						{
							foreach (object obj in documentElement.ChildNodes)
							{
								string str5;
								XmlElement xmlElement1 = null;
								if (!(obj is XmlElement))
								{
									continue;
								}
								xmlElement1 = (XmlElement)obj;
								str5 = xmlElement1.GetAttribute("Key");
								if (string.IsNullOrEmpty(str5))
								{
									continue;
								}
								if (str5.StartsWith(str3))
								{
									// Example: with names "A" and "A(xls)" present, "A" becomes
									// "A(xls)" and, because that clashes, "A(xls)(2)". Only
									// original names are checked, not names renamed earlier in
									// this pass.
									item = string.Concat(xmlElement1.InnerText, "(xls)");
									string str6 = item;
									int suffix = 2;
									while (strs.Contains(item))
									{
										item = string.Concat(string.Concat(str6, "("), suffix, ")");
										suffix++;
									}
									xmlElement1.InnerText = item;
								}
								else if (str5.StartsWith(str4))
								{
									item = string.Concat(xmlElement1.InnerText, "(xls)");
									string str7 = item;
									int suffix = 2;
									while (strs1.Contains(item))
									{
										item = string.Concat(string.Concat(str7, "("), suffix, ")");
										suffix++;
									}
									xmlElement1.InnerText = item;
								}
							}
							// A failed save is ignored, and the copied file then keeps the
							// original names.
							try
							{
								xmlDocument.Save(string.Concat(str2, str1));
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
		}
	}
}
