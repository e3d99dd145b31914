/*
 * Builds an XML description of layouts and their viewports and saves it as info.xml in an output
 * folder. ToFilderInfo.CreateXML writes the header fields and a Layouts element, then asks each
 * ToFilderLayoutInfo for a Layout element, which in turn asks each ToFilderViewportInfo for a View
 * element. A null element at any level makes CreateXML return false before the document is saved.
 * SortFloor passes from a layout down to each of its viewports, filtering and reordering their
 * per-category floor lists against a given sequence of floor names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// ToFilder 用のビューポート情報
	/// </summary>
	public class ToFilderViewportInfo
	{
		/// <summary>
		/// Written as the three-digit No attribute of the View element, so 7 becomes "007".
		/// </summary>
		public int No;
		public string Name;
		public Point BasePoint;
		public double Height;
		public double Width;
		public Point CenterPoint;
		public double Scale;
		public double AngleAzimuth;
		public double AngleElevation;
		public double AngleRotation;
		/// <summary>
		/// Selects the ViewType text: true writes "PLAN", false writes "ELEVATION".
		/// </summary>
		public bool IsPlane;
		/// <summary>
		/// Key matched by ToFilderLayoutInfo.FindViewport; it is not written to the XML.
		/// </summary>
		public UInt32 ID;
		/// <summary>
		/// Floor names shown for each category; each list becomes the text of one Show... element
		/// and is filtered by SortFloor.
		/// </summary>
		public List<string> ShowArchitectureFloors;
		public List<string> ShowEquipmentFloors;
		public List<string> ShowPipeFloors;
		public List<string> ShowDuctFloors;
		public List<string> ShowElectricFloors;
		public List<string> ShowOtherFloors;

		/// <summary>
		/// Creates all six floor lists empty so CreateElement and SortFloor can call ToArray and
		/// Contains without null checks.
		/// </summary>
		public ToFilderViewportInfo()
		{
			this.ShowArchitectureFloors = new List<string>();
			this.ShowEquipmentFloors = new List<string>();
			this.ShowPipeFloors = new List<string>();
			this.ShowDuctFloors = new List<string>();
			this.ShowElectricFloors = new List<string>();
			this.ShowOtherFloors = new List<string>();
		}

		/// <summary>
		/// XmlElementを作る
		/// </summary>
		/// <param name="doc">XmlDocument</param>
		/// <returns>XmlElement</returns>
		public XmlElement CreateElement(System.Xml.XmlDocument doc)
		{
			// Children are appended in a fixed order: name, type, base point, size, center, scale,
			// three angles, then the six floor lists.
			System.Xml.XmlElement el = Xml.CreateTextXmlElement(doc, "View", "");
			string NoString = "No";
			el.SetAttribute(NoString, string.Format("{0:000}", this.No));

			const string ViewNameKey = "ViewName";
			el.AppendChild(Xml.CreateTextXmlElement(doc, ViewNameKey, this.Name));

			const string ViewTypeKey = "ViewType";
			string viewType;
			if (this.IsPlane)
			{
				viewType = "PLAN";
			}
			else
			{
				viewType = "ELEVATION";
			}
			el.AppendChild(Xml.CreateTextXmlElement(doc, ViewTypeKey, viewType));

			const string ViewPointKey = "ViewPoint";
			// Numbers use "0.##", which keeps at most two decimals and drops trailing zeros: X =
			// 1.5, Y = 2.0 gives "1.5,2".
			el.AppendChild(Xml.CreateTextXmlElement(doc,
				ViewPointKey, string.Format("{0:0.##},{1:0.##}", this.BasePoint.X, this.BasePoint.Y)));

			const string ViewSizeKey = "ViewSize";
			el.AppendChild(Xml.CreateTextXmlElement(doc,
				ViewSizeKey, string.Format("{0:0.##},{1:0.##}", this.Width, this.Height)));

			const string ViewCenterPointKey = "ViewCenterPoint";
			// Only CenterPoint contributes a Z value; BasePoint is written as X,Y only.
			el.AppendChild(Xml.CreateTextXmlElement(doc,
				ViewCenterPointKey, string.Format("{0:0.##},{1:0.##},{2:0.##}",
				this.CenterPoint.X, this.CenterPoint.Y, this.CenterPoint.Z)));

			const string ViewScaleKey = "ViewScale";
			el.AppendChild(Xml.CreateTextXmlElement(doc,
				ViewScaleKey, string.Format("{0:0.##}", this.Scale)));

			const string ViewAngleAzimuthKey = "ViewAngleAzimuth";
			el.AppendChild(Xml.CreateTextXmlElement(doc,
				ViewAngleAzimuthKey, string.Format("{0:0.##}", this.AngleAzimuth)));

			const string ViewAngleElevationKey = "ViewAngleElevation";
			el.AppendChild(Xml.CreateTextXmlElement(doc,
				ViewAngleElevationKey, string.Format("{0:0.##}", this.AngleElevation)));

			const string ViewAngleRotationKey = "ViewAngleRotation";
			el.AppendChild(Xml.CreateTextXmlElement(doc,
				ViewAngleRotationKey, string.Format("{0:0.##}", this.AngleRotation)));


			const string ShowArchitectureKey = "ShowArchitecture";
			XmlElement xmlShowArchitecture = Xml.CreateTextXmlElement(doc, ShowArchitectureKey,
				StringConvert.GetCsvString(this.ShowArchitectureFloors.ToArray()));
			el.AppendChild(xmlShowArchitecture);

			const string ShowEquipmentKey = "ShowEquipment";
			XmlElement xmlShowEquipment = Xml.CreateTextXmlElement(doc, ShowEquipmentKey,
			   StringConvert.GetCsvString(this.ShowEquipmentFloors.ToArray()));
			el.AppendChild(xmlShowEquipment);

			const string ShowPipeKey = "ShowPipe";
			XmlElement xmlShowPipe = Xml.CreateTextXmlElement(doc, ShowPipeKey,
				StringConvert.GetCsvString(this.ShowPipeFloors.ToArray()));
			el.AppendChild(xmlShowPipe);

			const string ShowDuctKey = "ShowDuct";
			XmlElement xmlShowDuct = Xml.CreateTextXmlElement(doc, ShowDuctKey,
				StringConvert.GetCsvString(this.ShowDuctFloors.ToArray()));
			el.AppendChild(xmlShowDuct);

			const string ShowElectricKey = "ShowElectric";
			XmlElement xmlShowElectric = Xml.CreateTextXmlElement(doc, ShowElectricKey,
			StringConvert.GetCsvString(this.ShowElectricFloors.ToArray()));
			el.AppendChild(xmlShowElectric);

			const string ShowOtherKey = "ShowOther";
			XmlElement xmlShowOther = Xml.CreateTextXmlElement(doc, ShowOtherKey,
				StringConvert.GetCsvString(this.ShowOtherFloors.ToArray()));
			el.AppendChild(xmlShowOther);

			return el;
		}

		/// <summary>
		/// 指定した配列の文字列がリストに含まれる場合は、リストにその文字列を置く
		/// </summary>
		public List<string> SortFloor(string[] floorNames, List<string> floorList)
		{
			// Output order follows floorNames rather than floorList. For example, floorNames {1F,
			// 2F, 3F} and floorList {3F, X, 1F} give {1F, 3F}. X is dropped, and a name repeated
			// in floorNames is added once per repetition.
			List<string> newList = new List<string>();

			for (int i = 0; i < floorNames.Length; i++)
			{
				string name = floorNames[i];
				if (floorList.Contains(name))
				{
					newList.Add(name);
				}
			}
			return newList;
		}

		/// <summary>
		/// リストから見つけることが出来ない文字列は削除する
		/// </summary>
		public void SortFloor(string[] floorNames)
		{
			// Each list is replaced by a new filtered list rather than changed in place, so any
			// outside reference to an old list keeps its previous contents.
			this.ShowArchitectureFloors = this.SortFloor(floorNames, this.ShowArchitectureFloors);
			this.ShowEquipmentFloors = this.SortFloor(floorNames, this.ShowEquipmentFloors);
			this.ShowPipeFloors = this.SortFloor(floorNames, this.ShowPipeFloors);
			this.ShowDuctFloors = this.SortFloor(floorNames, this.ShowDuctFloors);
			this.ShowElectricFloors = this.SortFloor(floorNames, this.ShowElectricFloors);
			this.ShowOtherFloors = this.SortFloor(floorNames, this.ShowOtherFloors);
		}
	}

	/// <summary>
	/// ToFilder 用のレイアウト情報
	/// </summary>
	public class ToFilderLayoutInfo
	{
		public int No;
		public string GroupName;
		public string Name;
		public double Height;
		public double Width;
		public double PrintScale;
		public List<ToFilderViewportInfo> Viewports;

		public ToFilderLayoutInfo()
		{
			this.Viewports = new List<ToFilderViewportInfo>();
			// Defaults to 1 so that a layout whose scale is never set writes "1/1".
			this.PrintScale = 1;
		}
		/// <summary>
		/// XmlElementを作る
		/// </summary>
		/// <param name="doc">XmlDocument</param>
		/// <returns>XmlElement</returns>
		public XmlElement CreateElement(System.Xml.XmlDocument doc)
		{
			System.Xml.XmlElement el = Xml.CreateTextXmlElement(doc, "Layout", "");
			string NoString = "No";
			el.SetAttribute(NoString, string.Format("{0:000}", this.No));

			const string LayoutGroupKey = "LayoutGroup";
			el.AppendChild(Xml.CreateTextXmlElement(doc, LayoutGroupKey, this.GroupName));

			const string LayoutNameKey = "LayoutName";
			el.AppendChild(Xml.CreateTextXmlElement(doc, LayoutNameKey, this.Name));

			const string PaperSizeKey = "PaperSize";
			el.AppendChild(Xml.CreateTextXmlElement(doc, PaperSizeKey,
				string.Format("{0:0.##},{1:0.##}", this.Width, this.Height)));

			// PrintScale holds a ratio and is written as its reciprocal after "1/". For example,
			// 0.01 becomes "1/100". A layout with no viewports still gets an empty PrintScale
			// element, so the element is always present.
			if (this.Viewports.Count > 0)
			{
				const string PrintScaleKey = "PrintScale";
				el.AppendChild(Xml.CreateTextXmlElement(doc, PrintScaleKey,
					string.Format("1/{0:0.##}", (1 / this.PrintScale))));
			}
			else
			{
				el.AppendChild(Xml.CreateTextXmlElement(doc, "PrintScale", ""));
			}

			foreach (ToFilderViewportInfo viewport in this.Viewports)
			{
				XmlElement xmlViewport = viewport.CreateElement(doc);
				// A null viewport element abandons the whole layout and returns null, which
				// CreateXML then reports as failure.
				if (xmlViewport == null)
				{
					return null;
				}

				el.AppendChild(xmlViewport);
			}

			return el;
		}

		/// <summary>
		/// 見つける
		/// </summary>
		public ToFilderViewportInfo FindViewport(UInt32 id)
		{
			// Returns the first viewport whose ID matches. If IDs repeat, later viewports with the
			// same ID are never found, and an unmatched ID returns null.
			foreach (ToFilderViewportInfo viewport in this.Viewports)
			{
				if (viewport.ID == id)
				{
					return viewport;
				}
			}
			return null;
		}

		/// <summary>
		/// 指定した配列の文字列がリストに含まれる場合は、リストにその文字列を置く
		/// </summary>
		public void SortFloor(string[] floorNames)
		{
			// Applies the same floor filter to every viewport in this layout.
			foreach (ToFilderViewportInfo info in this.Viewports)
				info.SortFloor(floorNames);
		}
	}

	/// <summary>
	/// ToFilder 用の出力情報
	/// </summary>
	public class ToFilderInfo
	{
		public const string IfcFileName = "3d-model.ifc";

		public const string XmlFileName = "info.xml";

		/// <summary>
		/// ROBファイル名Full
		/// </summary>
		public string RebFileName;

		public string OutputFolder;

		public Dictionary<UInt32, HashSet<UInt32>> OutputedEntIDs;

		public List<ToFilderLayoutInfo> Layouts;

		public ToFilderInfo()
		{
			this.OutputedEntIDs = new Dictionary<uint, HashSet<uint>>();
			this.Layouts = new List<ToFilderLayoutInfo>();
		}

		/// <summary>
		/// xml を作る
		/// </summary>
		public bool CreateXML()
		{
			// Assumes Xml.CreateXmlDocument supplies a root element. If it does not, nothing is
			// written and false is returned.
			XmlDocument doc = Xml.CreateXmlDocument();
			XmlElement xmlDocumentElement = doc.DocumentElement;
			if (xmlDocumentElement == null)
			{
				return false;
			}

			const string FileVersionKey = "FileVersion";
			xmlDocumentElement.AppendChild(Xml.CreateTextXmlElement(doc, FileVersionKey, "1.00"));

			const string RebroFolderNameKey = "RebroFolderName";
			// RebFileName is split so the folder and the bare file name are stored as separate
			// elements.
			xmlDocumentElement.AppendChild(Xml.CreateTextXmlElement(doc,
				RebroFolderNameKey, System.IO.Path.GetDirectoryName(this.RebFileName)));

			const string RebroFileNameKey = "RebroFileName";
			xmlDocumentElement.AppendChild(Xml.CreateTextXmlElement(doc,
				RebroFileNameKey, System.IO.Path.GetFileName(this.RebFileName)));

			const string LayoutsKey = "Layouts";
			// Created in the root element's namespace URI so the Layouts element matches its
			// parent.
			XmlElement xmlLayouts = doc.CreateElement(LayoutsKey, xmlDocumentElement.NamespaceURI);
			xmlDocumentElement.AppendChild(xmlLayouts);

			// All layouts are built before saving, so a failure here returns false without writing
			// any file.
			foreach (ToFilderLayoutInfo info in this.Layouts)
			{
				XmlElement infoElement = info.CreateElement(doc);
				if (infoElement == null)
				{
					return false;
				}

				xmlLayouts.AppendChild(infoElement);
			}

			// Any exception from Save, such as a missing folder, is reported as false rather than
			// thrown.
			try
			{
				doc.Save(Path.Combine(this.OutputFolder, ToFilderInfo.XmlFileName));
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// IFCのFully Qulified ファイル名を得る
		/// </summary>
		public string GetIFCFilename()
		{
			string filename = ToFilderInfo.IfcFileName;
			// Joins with a literal backslash instead of Path.Combine. An OutputFolder of "out"
			// gives "out\3d-model.ifc", and a folder that already ends in a backslash gets a
			// doubled separator.
			return this.OutputFolder + "\\" + filename;
		}

	}
}
