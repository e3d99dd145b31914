/*
 * Wraps one XmlDocument describing a light fixture and exposes selected element texts as typed
 * properties addressed by XPath. All getters go through GetXmlInnerText, which returns null when
 * no document is loaded or the node is absent. Numeric getters hand that null or text to
 * StringConvert. Setters go through SetXmlInnerText and CreateNode: they add a missing child
 * element under an existing parent, but do nothing when the parent itself is absent. A document
 * must first be supplied by LoadXml or LoadFromString. The two larger methods walk nested XML to
 * fill a UtilizationFactor table or an EmergencyLightingItemList.
 */
using ValleLia.Math;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
	public class LightDistributionData
	{
		/// <summary>
		/// Stays null until LoadXml or LoadFromString runs. Clone dereferences it directly, so
		/// cloning needs a loaded document.
		/// </summary>
		private XmlDocument document_ = null;
		/// <summary>
		/// Not stored in the XML; it travels with the object only through Clone and into the
		/// emergency lighting table.
		/// </summary>
		private bool standardData_ = false;

		public LightDistributionData()
		{
		}

		public XmlDocument Document
		{
			get
			{
				return document_;
			}
		}

		public string H_Name
		{
			get
			{
				// SelectSingleNode with a leading // returns the first matching element anywhere
				// in the document, in document order.
				string result = GetXmlInnerText("//DECISION/H_NAME");
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// If no DECISION element exists, the value is silently dropped.
				SetXmlInnerText("//DECISION", "H_NAME", value);
				GC.KeepAlive(this);
			}
		}
		public string Name1
		{
			get
			{
				string result = GetXmlInnerText("//DECISION/NAME1");
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				SetXmlInnerText("//DECISION", "NAME1", value);
				GC.KeepAlive(this);
			}
		}
		public string Name2
		{
			get
			{
				return GetXmlInnerText("//FIRST/NAME2");
			}
		}
		public string Name3
		{
			get
			{
				return GetXmlInnerText("//FIRST/NAME3");
			}
		}

		public double All_Lmp_Flux1
		{
			get
			{
				double result = StringConvert.ToDouble(GetXmlInnerText("//EXPANSE/ALL_LMP_FLUX1"));
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				SetXmlInnerText("//EXPANSE", "ALL_LMP_FLUX1", value.ToString());
				GC.KeepAlive(this);
			}
		}
		public int All_Lmp_N1
		{
			get
			{
				int result = StringConvert.ToInt32(GetXmlInnerText("//EXPANSE/ALL_LMP_N1"));
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				SetXmlInnerText("//EXPANSE", "ALL_LMP_N1", value.ToString());
				GC.KeepAlive(this);
			}
		}
		public double All_Maint
		{
			get
			{
				double result = StringConvert.ToDouble(GetXmlInnerText("//EXPANSE/ALL_MAINT"));
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				SetXmlInnerText("//EXPANSE", "ALL_MAINT", value.ToString());
				GC.KeepAlive(this);
			}
		}

		public double Lamp_Color
		{
			get
			{
				// Only the first LAMP under the first LAMPS path is read and written; further
				// lamps are ignored.
				double result = StringConvert.ToDouble(GetXmlInnerText("//DECISION/LAMPS/LAMP/LAMP_COLOR"));
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				SetXmlInnerText("//DECISION/LAMPS/LAMP", "LAMP_COLOR", value.ToString());
				GC.KeepAlive(this);
			}
		}

		public double SizeX
		{
			get
			{
				// The X, Y and Z sizes map to SIZE_D, SIZE_W and SIZE_H respectively, and only
				// their MIN child is used.
				double result = StringConvert.ToDouble(GetXmlInnerText("//FIRST/SUNPO/SIZE_D/MIN"));
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				SetXmlInnerText("//FIRST/SUNPO/SIZE_D", "MIN", value.ToString());
				GC.KeepAlive(this);
			}
		}
		public double SizeY
		{
			get
			{
				double result = StringConvert.ToDouble(GetXmlInnerText("//FIRST/SUNPO/SIZE_W/MIN"));
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				SetXmlInnerText("//FIRST/SUNPO/SIZE_W", "MIN", value.ToString());
				GC.KeepAlive(this);
			}
		}
		public double SizeZ
		{
			get
			{
				double result = StringConvert.ToDouble(GetXmlInnerText("//FIRST/SUNPO/SIZE_H/MIN"));
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				SetXmlInnerText("//FIRST/SUNPO/SIZE_H", "MIN", value.ToString());
				GC.KeepAlive(this);
			}
		}

		public double All_Wat
		{
			get
			{
				double result = StringConvert.ToDouble(GetXmlInnerText("//EXPANSE/ALL_WAT"));
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				SetXmlInnerText("//EXPANSE", "ALL_WAT", value.ToString());
				GC.KeepAlive(this);
			}
		}
		public double All_kWat
		{
			get
			{
				// Read-only and derived from ALL_WAT: the watts are divided by 1000 and passed to
				// Calc.RoundUp with 0 as the second argument, for example 1500 W gives 1.5 before
				// rounding.
				double result = Calc.RoundUp(All_Wat / 1000, 0);
				GC.KeepAlive(this);
				return result;
			}
		}

		public string UniqueKey
		{
			get
			{
				// The key is UNIQUE/NAME1 followed by START_METHOD and then VOL_DIVI, so NAME1
				// "A", START_METHOD "B" and VOL_DIVI "C" give "ABC". Empty parts are skipped.
				string S1 = GetXmlInnerText("//UNIQUE/NAME1");
				string S2;
				string S3 = GetXmlInnerText("//UNIQUE/START_METHOD");
				S2 = GetXmlInnerText("//UNIQUE/VOL_DIVI");

				// Without UNIQUE/NAME1 the key falls back to DECISION/NAME1 alone, which may
				// itself be null.
				if (string.IsNullOrEmpty(S1))
				{
					GC.KeepAlive(this);
					return GetXmlInnerText("//DECISION/NAME1");
				}
				if (!string.IsNullOrEmpty(S3))
				{
					S1 += S3;
				}
				if (!string.IsNullOrEmpty(S2))
				{
					S1 += S2;
				}
				GC.KeepAlive(this);
				return S1;
			}
		}

		public DateTime LastDate
		{
			get
			{
				string S = GetXmlInnerText("//LAST_DATE");
				if (!string.IsNullOrEmpty(S))
				{
					// DateTime.Parse uses the current culture and throws FormatException on text
					// it cannot read.
					DateTime result = DateTime.Parse(S);
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				// A missing or empty LAST_DATE counts as the oldest possible date in the
				// collection's newer-than comparisons.
				return DateTime.MinValue;
			}
		}

		public bool StandardData
		{
			get
			{
				return standardData_;
			}
			set
			{
				standardData_ = value;
			}
		}

		public bool EmergencyLighting
		{
			get
			{
				// Passing null only tests whether a HIJO_HAITI element exists; no table is filled.
				return GetEmergencyLightingData(null);
			}
		}

		public string IfcData
		{
			get
			{
				return GetXmlInnerText("//FIRST/IFC_DATA/IFC");
			}
		}
		public string IfcFilename
		{
			get
			{
				return GetXmlInnerText("//FIRST/IFC_DATA/FILE");
			}
		}
		public string DxfData
		{
			get
			{
				return GetXmlInnerText("//FIRST/SHAPE_DATA/DXF");
			}
		}
		public string DxfFilename
		{
			get
			{
				return GetXmlInnerText("//FIRST/SHAPE_DATA/FILE");
			}
		}
		public string JpgData
		{
			get
			{
				// Only the photo entry whose NO attribute is '1' is used. For the file name, only
				// a FILE element with no attributes matches.
				return GetXmlInnerText("//FIRST/GAZO/PHOTO_DATA[@NO='1']/jpg");
			}
		}
		public string JpgFilename
		{
			get
			{
				return GetXmlInnerText("//FIRST/GAZO/PHOTO_DATA[@NO='1']/FILE[not(@*)]");
			}
		}

		public string UserPartsSheetID
		{
			get
			{
				string S = GetXmlInnerText("//DECISION/NAME1");
				string result = "LORVOLIN_EL_" + StringConvert.ConvertFileName(S);
				GC.KeepAlive(this);
				return result;
			}
		}

		public LightDistributionData Clone()
		{
			LightDistributionData dat = new LightDistributionData();
			// XmlNode.Clone is a deep copy, so edits to the clone do not touch this document.
			dat.document_ = (XmlDocument)document_.Clone();
			dat.standardData_ = standardData_;
			return dat;
		}

		public bool LoadXml(string path)
		{
			// The field is overwritten with whatever is returned, so a null result also discards
			// any previously loaded document.
			document_ = Xml.OpenXmlDocument(path);
			GC.KeepAlive(this);
			return (document_ != null);
		}

		public bool SaveXml(string path)
		{
			XmlDocument doc = document_;
			if (doc == null)
			{
				return false;
			}
			// Save can throw on I/O errors; false is returned only when no document is loaded.
			doc.Save(path);
			GC.KeepAlive(this);
			return true;
		}

		public void LoadFromString(string String)
		{
			XmlDocument xDoc = new XmlDocument();
			// The new empty document is assigned before parsing. If LoadXml throws on malformed
			// text, the instance keeps that empty document, not the earlier one.
			document_ = xDoc;
			xDoc.LoadXml(String);
			GC.KeepAlive(this);
		}


		//
		// 照明器具データ(照度分布データ)から 空間の相関区分を探して器具の照明率を抜き出す
		//
		public UtilizationFactor GetUtilizationFactor()
		{
			// Only the first LIGHT element is read. Each CEIL/WALL/FLOOR nesting carries a REFREC
			// attribute, and the three reflectances together choose a column via
			// GetReflectanceRatioNo. Each ROOM child's INDEX chooses a row via GetRoomIndexNo, and
			// its UTIL text fills that cell. A missing REFREC attribute or a missing INDEX or UTIL
			// child throws NullReferenceException.
			if (document_ == null)
			{
				return null;
			}
			XmlNodeList nodes = document_.SelectNodes("//LIGHT");
			if (nodes == null || nodes.Count == 0)
			{
				GC.KeepAlive(this);
				return null;
			}

			UtilizationFactor res = new UtilizationFactor();

			// 天井面の相関区分リスト(照度分布データです)
			XmlNode light = nodes[0];
			if (light == null)
			{
				GC.KeepAlive(this);
				return null;
			}

			//CEILノードの中のチェック
			foreach (XmlNode node in light.ChildNodes)
			{
				if (node.Name != "CEIL") continue;
				double ceilReflRatio = StringConvert.ToDouble(node.Attributes["REFREC"].InnerText);

				// 天井面の相関区分
				foreach (XmlNode nodeCeil in node.ChildNodes)
				{
					if (nodeCeil.Name != "WALL") continue;
					double wallReflRatio = StringConvert.ToDouble(nodeCeil.Attributes["REFREC"].InnerText);

					// 壁面の相関区分
					foreach (XmlNode nodeWall in nodeCeil.ChildNodes)
					{
						if (nodeWall.Name != "FLOOR") continue;
						double floorReflRatio = StringConvert.ToDouble(nodeWall.Attributes["REFREC"].InnerText);

						// 床面の相関区分
						int floorIndex = UtilizationFactor.GetReflectanceRatioNo(ceilReflRatio, wallReflRatio, floorReflRatio);
						// Reflectance combinations the table does not know map to a negative
						// column and are skipped with all their rooms.
						if (floorIndex < 0)
						{
							continue;
						}

						//ROOM記憶値のチェック
						foreach (XmlNode nodeFloor in nodeWall.ChildNodes)
						{
							if (nodeFloor.Name != "ROOM") continue;

							double roomIndex = StringConvert.ToDouble(nodeFloor["INDEX"].InnerText);
							int roomNo = res.GetRoomIndexNo(roomIndex);
							if (roomNo < 0)
							{
								continue;
							}

							double value = StringConvert.ToDouble(nodeFloor["UTIL"].InnerText);
							// A duplicate combination of room and reflectance overwrites the
							// earlier value. Cells with no matching XML keep whatever the
							// UtilizationFactor constructor gave them.
							res[roomNo, floorIndex] = value;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return res;
		}

		public void SetUtilizationFactor(UtilizationFactor value)
		{
			XmlDocument doc = document_;
			if (doc == null)
			{
				return;
			}
			// The walk mirrors GetUtilizationFactor, but it only rewrites UTIL texts of ROOM nodes
			// already present; no nodes are ever added. The value must be non-null once a LIGHT
			// element exists.
			UtilizationFactor check = value;
			XmlNodeList nodes = doc.SelectNodes("//LIGHT");
			if (nodes == null || nodes.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// 天井面の相関区分リスト(照度分布データです)
			XmlNode light = nodes[0];
			if (light == null)
			{
				GC.KeepAlive(this);
				return;
			}

			//CEILノードの中のチェック
			foreach (XmlNode node in light.ChildNodes)
			{
				if (node.Name != "CEIL") continue;
				double ceilReflRatio = StringConvert.ToDouble(node.Attributes["REFREC"].InnerText);

				// 天井面の相関区分
				foreach (XmlNode nodeCeil in node.ChildNodes)
				{
					if (nodeCeil.Name != "WALL") continue;
					double wallReflRatio = StringConvert.ToDouble(nodeCeil.Attributes["REFREC"].InnerText);

					// 壁面の相関区分
					foreach (XmlNode nodeWall in nodeCeil.ChildNodes)
					{
						if (nodeWall.Name != "FLOOR") continue;
						double floorReflRatio = StringConvert.ToDouble(nodeWall.Attributes["REFREC"].InnerText);

						// 床面の相関区分
						int floorIndex = UtilizationFactor.GetReflectanceRatioNo(ceilReflRatio, wallReflRatio, floorReflRatio);
						if (floorIndex < 0)
						{
							continue;
						}

						//ROOM記憶値のチェック
						foreach (XmlNode nodeFloor in nodeWall.ChildNodes)
						{
							if (nodeFloor.Name != "ROOM") continue;

							double roomIndex = StringConvert.ToDouble(nodeFloor["INDEX"].InnerText);
							int roomNo = check.GetRoomIndexNo(roomIndex);
							if (roomNo < 0)
							{
								continue;
							}
							double wurtzel = check[roomNo, floorIndex];

							// Written with double.ToString, which follows the current culture.
							nodeFloor["UTIL"].InnerText = wurtzel.ToString();
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		//
		// 一覧データが持つUniqueKeyからファイル名を作る
		//
		public static string GetFileName(string uniqueKey)
		{
			// The extension is appended before conversion, so ".xml" also passes through
			// ConvertFileName.
			return StringConvert.ConvertFileName(uniqueKey + ".xml");
		}

		//
		// 一覧データが持つファイル名を作る
		//
		public string GetFileName()
		{
			// A null UniqueKey concatenates as empty, giving a name built from ".xml" alone.
			string res = StringConvert.ConvertFileName(UniqueKey + ".xml");
			GC.KeepAlive(this);
			return res;
		}


		//
		// 照明器具データXMLノード 非常灯設置情報 から必要なデータだけ抜き出したもの
		//
		public bool GetEmergencyLightingData(EmergencyLightingItemList table)
		{
			if (table != null)
			{
				// The table is cleared before the document is checked, so a false return still
				// leaves it empty.
				table.Clear();
				table.StandardData = standardData_;
			}

			//名称や設置高さの単位あたりで器具が変わる場合は表示を個別に追加する
			EmergencyLightingItem item;
			string lName;
			XmlAttribute att;
			bool abend;
			bool existsSingle;

			//器具情報ノード一覧の取得
			XmlDocument doc = document_;
			if (doc == null)
			{
				return false;
			}
			XmlNodeList list = doc.SelectNodes("//HIJO_HAITI");
			if (list == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			// 器具情報ノード
			XmlNode node = list[0];
			if (node == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			//器具情報ノード子要素
			XmlNodeList childnodelist = node.ChildNodes;
			if (childnodelist == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			// With no table to fill, success means only that a HIJO_HAITI element was found.
			if (table == null)
			{
				return true;
			}

			//設置高さごとの必要照度
			table.Illuminance = 1.0f;
			XmlNodeList eminList = document_.SelectNodes("//EMIN");
			if (eminList != null)
			{
				XmlNode eminNode = eminList[0];
				float wurtzel;
				if (eminNode != null &&
					float.TryParse(eminNode.InnerText, out wurtzel))
				{
					table.Illuminance = wurtzel;
				}
			}

			//設置情報の取り出し
			existsSingle = false;
			foreach (XmlNode child in childnodelist)
			{
				//設置情報は要素なので要素で判別
				if (child.NodeType != XmlNodeType.Element) continue;

				//データ読み
				abend = false;
				item = new EmergencyLightingItem();
				IEnumerator ie = child.Attributes.GetEnumerator();
				while (ie.MoveNext())
				{
					att = (XmlAttribute)ie.Current;
					// Attribute names are upper-cased, so matching ignores case. Both HEIGHT and
					// HIGHT spellings are accepted.
					lName = att.Name.ToUpper();
					if (lName == "NO")
					{
						//通し番号
						item.No = att.Value;
					}
					else if (lName == "TYPE")
					{
						//名称
						string value = att.Value;
						item.Type = value;
						if (string.IsNullOrEmpty(value))
						{
							// An empty TYPE or an unparsable height rejects the whole element, and
							// the break skips its remaining attributes. A TYPE attribute that is
							// absent is not rejected.
							abend = true;
							break;
						}
					}
					else if (lName == "HEIGHT" || lName == "HIGHT")
					{
						//設置高さ
						float wurtzel;
						if (!float.TryParse(att.Value, out wurtzel))
						{
							abend = true;
							break;
						}
						item.Height = wurtzel;
					}
					else if (lName == "UNIT")
					{
						//単位
						item.Unit = att.Value;
					}
				}
				if (abend)
				{
					continue;
				}

				//設置個数
				double dbuf = 0.0;
				// The element's text is parsed into Distance. Text that does not parse marks the
				// item Unset with a distance of 0 instead of rejecting it.
				if (!double.TryParse(child.InnerText, out dbuf))
				{
					item.Unset = true;
					item.Distance = 0.0;
				}
				else
				{
					item.Distance = dbuf;
				}
				if (item.GetPlacementMethod() == EmergencyLightingItem.Method.Single)
				{
					existsSingle = true;
				}

				//自分を表に放り込む
				table.Add(item);
			}
			// This flag is true if at least one accepted item uses the Single placement method.
			table.ExistsSingleData = existsSingle;

			//表を整理する
			table.Sort();
			GC.KeepAlive(this);
			return true;
		}

		//
		// 指定のノード配下の最初の innerText を返す
		//
		private string GetXmlInnerText(string name)
		{
			XmlDocument doc = document_;
			if (doc == null)
			{
				return null;
			}
			// InnerText concatenates all descendant text, so an element with children returns
			// their joined text.
			XmlNode node = doc.SelectSingleNode(name);
			if (node == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			string result = node.InnerText;
			GC.KeepAlive(this);
			return result;
		}

		//
		// 指定のノード配下の名前のついたノードに値を設定する
		// ノードがなかったら作ってから値を設定する
		//
		private void SetXmlInnerText(string parentXPath, string name, string value)
		{
			XmlDocument doc = document_;
			if (doc != null)
			{
				XmlNode node = CreateNode(parentXPath, name);
				if (node != null)
				{
					node.InnerText = value;
					GC.KeepAlive(this);
				}
			}
		}

		//
		// 指定のノード配下の名前のついたノードを探し、なかったら作る
		//
		private XmlNode CreateNode(string parentXPath, string name)
		{
			XmlDocument doc = document_;
			if (doc == null)
			{
				return null;
			}
			XmlNode parent = doc.SelectSingleNode(parentXPath);
			if (parent == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			// Only a direct child of the first matching parent is searched. A missing one is
			// created empty and appended as the parent's last child.
			XmlNode node = parent.SelectSingleNode("./" + name);
			if (node != null)
			{
				GC.KeepAlive(this);
				return node;
			}
			XmlElement element = document_.CreateElement(name);
			parent.AppendChild(element);
			GC.KeepAlive(this);
			return element;
		}
	}
}
