/*
 * Wraps System.Xml DOM tasks that the other classes share: opening a document with any load error
 * turned into null, and building an empty document with a single root element, optionally in a
 * fixed default namespace. It also creates or reads small elements for text, dates and
 * three-coordinate points. The element builders take the namespace of the document's root so new
 * elements match it, and the point writer and reader use the same X, Y and Z child names and the
 * invariant culture.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools {
	/// <summary>
	/// DOMのヘルパークラス.
	/// </summary>
	public class Xml {
		/// <summary>
		/// ストリームからXMLドキュメントを開く.
		/// </summary>
		/// <param name="stream">ストリーム</param>
		public static XmlDocument OpenXmlDocument(System.IO.Stream stream) {
			XmlDocument doc = new XmlDocument();
			try {
				// Any exception, such as malformed XML or an unreadable stream, yields null, so
				// callers learn only that loading failed, not why.
				doc.Load(stream);
			} catch (Exception) {
				return null;
			}
			return doc;
		}

		/// <summary>
		/// XMLドキュメントを開く.
		/// </summary>
		/// <param name="filename">ファイル名</param>
		public static XmlDocument OpenXmlDocument(String filename) {
			XmlDocument doc = new XmlDocument();
			try {
				// The same rule holds for a file name: a missing file and bad XML both return
				// null.
				doc.Load(filename);
			} catch (Exception) {
				return null;
			}
			return doc;
		}

		/// <summary>
		/// 新しいXMLドキュメントを生成する.
		/// <para>root要素がひとつだけ作成される(XMLの最低限の要件).</para>
		/// </summary>
		/// <param name="includeSchema">スキーマを含むかどうか</param>
		/// <returns>XmlDocument</returns>
		public static XmlDocument CreateXmlDocument(bool includeSchema) {
			// With the namespace, the root declares it as the default namespace, so elements
			// created with the root's NamespaceURI are written without a prefix; without it the
			// root has no namespace.
			String nsSchema = (includeSchema == true)
				? " xmlns=\"urn:schemas-taldevia-systems-com:default.root\" "
				: "";
			String xmlString =
				"<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n"
				+ "<root" + nsSchema + ">\n"
				+ "</root>";
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xmlString);
			return doc;
		}

		/// <summary>
		/// 新しいXMLドキュメントを生成する.
		/// <para>root要素がひとつだけ作成される(XMLの最低限の要件).</para>
		/// </summary>
		/// <returns>XmlDocument</returns>
		public static XmlDocument CreateXmlDocument() {
			// The parameterless form always includes the namespace; CEQPurposeList.Save builds its
			// document this way.
			return CreateXmlDocument(true);
		}

		/// <summary>
		/// スキーマインスタンス形式のXMLドキュメント.
		/// </summary>
		/// <param name="tagName">ルート要素タグ</param>
		/// <param name="schemaLocation">スキーマの場所( xsi:noNamespaceSchemaLocation なので名前空間なしで記述)</param>
		/// <returns>XmlDocument 失敗したら、null</returns>
		public static XmlDocument CreateXMLSchemaInstanceDocument(string tagName, string schemaLocation) {
			// Returns null if either argument is null or empty; both are placed into the markup as
			// they are, so tagName must be a valid element name and schemaLocation must hold
			// nothing that needs XML escaping, or LoadXml throws.
			if (!string.IsNullOrEmpty(tagName) && !string.IsNullOrEmpty(schemaLocation)) {
				const string formatRootStart = "<{0} xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"{1}\">";
				const string formatRootEnd = "</{0}>";
				List<string> lines = new List<string>();
				lines.Add("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
				lines.Add(string.Format(formatRootStart, tagName, schemaLocation));
				lines.Add(string.Format(formatRootEnd, tagName));
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(string.Join("\n", lines.ToArray()));
				return doc;
			}
			return null;
		}

		/// <summary>
		/// XmlDocument の要素(DateTimeOffset)を生成する.
		/// </summary>
		/// <param name="doc">XmlDocument</param>
		/// <param name="tagName">タグ名</param>
		/// <param name="date">日時</param>
		/// <returns>XmlElement 失敗したらnull</returns>
		public static XmlElement CreateISO8601DateXmlElement(XmlDocument doc, string tagName, DateTimeOffset date) {
			if (doc != null && !string.IsNullOrEmpty(tagName)) {
				XmlElement elem;
				string namespaceURI = null;
				// A document without a root gives a null namespace URI, so the element has no
				// namespace.
				if (doc.DocumentElement != null) {
					namespaceURI = doc.DocumentElement.NamespaceURI;
				}
				elem = doc.CreateElement(tagName, namespaceURI);
				// The invariant culture keeps digits and separators fixed whatever the machine's
				// locale.
				elem.InnerText = date.ToString("yyyy-MM-ddTHH:mm:sszzzz", System.Globalization.CultureInfo.InvariantCulture);
				return elem;
			}
			return null;
		}

		/// <summary>
		/// XmlDocument の要素を生成する.
		/// </summary>
		/// <param name="doc">XmlDocument</param>
		/// <param name="tagName">タグ名</param>
		/// <param name="value">値</param>
		/// <returns>XmlElement 失敗したらnull</returns>
		public static XmlElement CreateTextXmlElement(XmlDocument doc, string tagName, string value) {
			if (doc != null && !string.IsNullOrEmpty(tagName)) {
				XmlElement elem;
				string namespaceURI = null;
				if (doc.DocumentElement != null) {
					namespaceURI = doc.DocumentElement.NamespaceURI;
				}
				elem = doc.CreateElement(tagName, namespaceURI);
				// A null or empty value leaves the element with no text, e.g. <X />, instead of an
				// empty text node.
				if (!string.IsNullOrEmpty(value)) {
					elem.InnerText = value;
				}
				return elem;
			}
			return null;
		}

		/// <summary>
		/// XmlDocument の要素(PointF)を生成する.
		/// </summary>
		/// <param name="doc">XmlDocument</param>
		/// <param name="tagName">タグ名</param>
		/// <param name="point">位置</param>
		/// <returns>XmlElement 失敗したらnull</returns>
		public static XmlElement CreatePointFXmlElement(XmlDocument doc, string tagName, PointF point) {
			if (doc != null && !string.IsNullOrEmpty(tagName)) {
				XmlElement parentElem;
				string namespaceURI = null;
				if (doc.DocumentElement != null) {
					namespaceURI = doc.DocumentElement.NamespaceURI;
				}
				XmlElement child;
				const string xTag = "X";
				const string yTag = "Y";
				const string zTag = "Z";
				// The point element gets X, Y and Z children in that order, each holding one
				// coordinate as text.
				parentElem = doc.CreateElement(tagName, namespaceURI);
				// The invariant culture is used, so every locale writes "1.5" and the reader, which
				// parses with the invariant culture as well, loads it the same on any machine.
				child = CreateTextXmlElement(doc, xTag, point.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
				if (child == null) {
					return null;
				}
				parentElem.AppendChild(child);
				child = CreateTextXmlElement(doc, yTag, point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
				if (child == null) {
					return null;
				}
				parentElem.AppendChild(child);
				child = CreateTextXmlElement(doc, zTag, point.Z.ToString(System.Globalization.CultureInfo.InvariantCulture));
				if (child == null) {
					return null;
				}
				parentElem.AppendChild(child);
				return parentElem;
			}
			return null;
		}

		/// <summary>
		/// XmlElementから、PointFの値を得る.
		/// </summary>
		/// <param name="xmlNodes">XmlNodeList</param>
		/// <param name="point">PointF</param>
		/// <returns>取得できたら true.</returns>
		public static bool TryGetPointFFromXmlElement(XmlNodeList xmlNodes, ref PointF point) {
			if (xmlNodes == null) {
				return false;
			}
			// The point is reset before reading, so any coordinate not found keeps the value from
			// PointF.Empty; if xmlNodes is null, point is left as passed in.
			point = PointF.Empty;
			foreach (XmlNode node in xmlNodes) {
				bool getFlag = false;
				float value = 0f;
				// Only the first text child that parses as a float counts; a node with no text
				// that parses is skipped entirely.
				foreach (XmlNode child in node.ChildNodes) {
					if (child.NodeType != XmlNodeType.Text) {
						continue;
					}
					if (float.TryParse(child.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) {
						getFlag = true;
						break;
					}
				}
				if (getFlag == false) {
					continue;
				}
				const string xTag = "X";
				const string yTag = "Y";
				const string zTag = "Z";
				// Names are compared ignoring case, so <x> and <X> both set X; other names are
				// ignored, and a later duplicate overwrites an earlier one.
				if (string.Compare(node.Name, xTag, true) == 0) {
					point.X = value;
				} else if (string.Compare(node.Name, yTag, true) == 0) {
					point.Y = value;
				} else if (string.Compare(node.Name, zTag, true) == 0) {
					point.Z = value;
				}
			}
			// Returns true for any non-null list, even when no coordinate was found; e.g.
			// <X>1.5</X><Y>abc</Y> sets X to 1.5 and leaves Y at the value from PointF.Empty.
			return true;
		}
	}
}
