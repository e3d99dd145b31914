/*
 * Holds one review comment on a scene: its text, author, date, an identifier string, a private
 * status text and type, and an owned thumbnail bitmap. Write saves the fields through a
 * DictionaryWriter under keys built from a caller prefix, and Read restores them from the same
 * keys. The comment is also turned into a one-line panel label and exported as a BCF markup
 * Comment element whose children depend on the BCF version. Clone and Equals cover the same
 * fields, except that Equals ignores the thumbnail. The object owns its bitmap: replacing it
 * through Thumbnail or calling Dispose releases the old one.
 */
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Xml;

namespace ValleLia.Shading
{
    [Serializable]
    public class SceneComment : IDisposable
    {
        /// <summary>
        /// Compares TopicTypes by enum value and hashes to the underlying int, so Unknown hashes to
        /// 0 and Info to 3; it can serve as the comparer of a dictionary or set keyed by
        /// TopicTypes.
        /// </summary>
        [Serializable]
        public class TopicTypesComparer : IEqualityComparer<SceneComment.TopicTypes>
        {
            public virtual bool Equals(SceneComment.TopicTypes x, SceneComment.TopicTypes y)
            {
                return x == y;
            }

            public virtual int GetHashCode(SceneComment.TopicTypes obj)
            {
                return (int)obj;
            }
        }
        /// <summary>
        /// CreateBCFMarkupCommentXmlElement writes the member name, for example "Warning", as the
        /// Status text for the older BCF layout.
        /// </summary>
        public enum TopicTypes
        {
            Unknown = 0,
            Error = 1,
            Warning = 2,
            Info = 3
        }

        /// <summary>
        /// Owned bitmap, released by the Thumbnail setter when replaced and by Dispose.
        /// </summary>
        private Bitmap thumbnail;
        /// <summary>
        /// Set to a new GUID string by the constructor and copied by Clone, so a clone compares
        /// equal to its source.
        /// </summary>
        public string Guid;
        public string Comment;
        public DateTime Date;
        public string Author;
        /// <summary>
        /// Status text and type are private and change only through SetStatus, Read or Clone.
        /// </summary>
        private string TopicStatus;
        private TopicTypes TopicType;

        /// <summary>
        /// A new comment gets a fresh GUID string, Unknown type, the current local time and a fixed
        /// default status text.
        /// </summary>
        public SceneComment()
        {
            Guid = System.Guid.NewGuid().ToString();
            TopicType = TopicTypes.Unknown;
            Date = DateTime.Now;
            TopicStatus = "訂正";
        }

        /// <summary>
        /// Fixed 800 by 600 size, built anew on each read; the Thumbnail setter does not enforce
        /// it.
        /// </summary>
        public static Size ThumbnailSize
        {
            get
            {
                return new Size(800, 600);
            }
        }
        
        public Bitmap Thumbnail
        {
            get { return thumbnail; }
            // Disposes the bitmap held so far before storing the new one, so a caller must not
            // keep using a replaced bitmap; setting null just releases the current one.
            set {
                if (thumbnail != null) thumbnail.Dispose();
                thumbnail = value;
            }
        }

        /// <summary>
        /// Deep copy: scalar fields including Guid are copied, and the thumbnail is duplicated with
        /// new Bitmap(...), so disposing either object leaves the other's image intact.
        /// </summary>
        public SceneComment Clone()
        {
            // The constructor's fresh GUID is overwritten just below with this comment's Guid.
            SceneComment sceneComment = new SceneComment();
            sceneComment.Guid = Guid;
            sceneComment.Comment = Comment;
            sceneComment.Date = Date;
            sceneComment.Author = Author;
            sceneComment.TopicStatus = TopicStatus;
            sceneComment.TopicType = TopicType;

            if (thumbnail != null)
            {
                sceneComment.thumbnail = new Bitmap(thumbnail);
            }
            else
            {
                sceneComment.thumbnail = null;
            }

            return sceneComment;
        }

        /// <summary>
        /// Returns false at the first mismatch: Guid is compared ignoring case, the strings and the
        /// enum exactly, and Date by its tick value; the thumbnail is not compared.
        /// </summary>
        public bool Equals(SceneComment source)
        {
            if (string.Compare(Guid, source.Guid, true) != 0)
            {
                // Keeps this instance reachable up to this point; the same call precedes each
                // return in this class.
                GC.KeepAlive(this);
                return false;
            }
            if (Comment != source.Comment)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (Date != source.Date)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (Author != source.Author)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (TopicStatus != source.TopicStatus)
            {
                GC.KeepAlive(this);
                return false;
            }
            return TopicType == source.TopicType;
        }

        /// <summary>
        /// Builds the label "comment(MM/dd author)", dropping the author when it is empty. Example:
        /// Comment "Check\r\nwall" and Author "A1" give "Check wall(MM/dd A1)" with MM/dd taken
        /// from Date; a null Comment gives just "(MM/dd A1)".
        /// </summary>
        public string GetShadingScenePanelText(bool crlfToSpace)
        {
            List<string> tempList = new List<string>();
            // In a custom format string "/" is replaced by the current culture's date separator.
            tempList.Add(Date.ToString("MM/dd"));
            if (!string.IsNullOrEmpty(Author))
            {
                tempList.Add(Author);
            }

            string text = Comment;
            if (text != null && crlfToSpace)
            {
                // CRLF is replaced first so a Windows line break becomes one space rather than
                // two.
                text = text.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
            }

            string retValue = string.Format("{0}({1})", text, string.Join(" ", tempList));
            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// The parameterless overload always flattens line breaks to spaces.
        /// </summary>
        public string GetShadingScenePanelText()
        {
            return GetShadingScenePanelText(true);
        }

        /// <summary>
        /// Builds a detached Comment element that the caller must append. Returns null when doc is
        /// null, topicGuid is empty, or any Xml helper fails to create a child. Children go in the
        /// order VerbalStatus and Status when the version test holds, then Date, Author and
        /// Comment, then Topic or Viewpoint.
        /// </summary>
        public XmlElement CreateBCFMarkupCommentXmlElement(XmlDocument doc, string topicGuid, string viewpointGuid, BCFVersion bcfVer)
        {
            if (doc != null && !string.IsNullOrEmpty(topicGuid))
            {
                string namespaceURI = null;
                // Uses the namespace of the root element so the new elements match it; without a
                // root they get no namespace.
                if (doc.DocumentElement != null)
                {
                    namespaceURI = doc.DocumentElement.NamespaceURI;
                }

                XmlElement commentElement = doc.CreateElement("Comment", namespaceURI);
                commentElement.SetAttribute("Guid", Guid);

                // VerbalStatus and Status are written only when bcfVer.IsLower("2.0", true) holds.
                if (bcfVer.IsLower("2.0", true))
                {
                    //VerbalStatus
                    string verbalStatus = TopicStatus;
                    // An empty Comment replaces the stored status with a second fixed status text.
                    if (string.IsNullOrEmpty(Comment))
                    {
                        verbalStatus = "情報";
                    }
                    XmlElement verbalStatusElement = Xml.CreateTextXmlElement(doc, "VerbalStatus", verbalStatus);
                    if (verbalStatusElement == null)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                    commentElement.AppendChild(verbalStatusElement);

                    //Status
                    string strStatus = "Status";
                    XmlElement statusElement = Xml.CreateTextXmlElement(doc, strStatus, TopicType.ToString());
                    if (statusElement == null)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                    commentElement.AppendChild(statusElement);
                }

                // The cast to DateTimeOffset uses the local offset unless Date's Kind is UTC.
                XmlElement dateElement = Xml.CreateISO8601DateXmlElement(doc, "Date", (DateTimeOffset)Date);
                if (dateElement == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                commentElement.AppendChild(dateElement);

                XmlElement authorElement = Xml.CreateTextXmlElement(doc, "Author", Author);
                if (authorElement == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                commentElement.AppendChild(authorElement);

                XmlElement commentElementChild = Xml.CreateTextXmlElement(doc, "Comment", Comment);
                if (commentElementChild == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                commentElement.AppendChild(commentElementChild);

                // The Topic back-reference is written under the same version test as the status
                // children.
                if (bcfVer.IsLower("2.0", true))
                {
                    XmlElement topicGuidElement = doc.CreateElement("Topic", namespaceURI);
                    topicGuidElement.SetAttribute("Guid", topicGuid);
                    commentElement.AppendChild(topicGuidElement);
                }

                // A Viewpoint reference needs both bcfVer.IsHigher("2.0", true) and a non-empty
                // viewpointGuid.
                if (bcfVer.IsHigher("2.0", true) && !string.IsNullOrEmpty(viewpointGuid))
                {
                    XmlElement viewpointElement = doc.CreateElement("Viewpoint", namespaceURI);
                    viewpointElement.SetAttribute("Guid", viewpointGuid);
                    commentElement.AppendChild(viewpointElement);
                }

                GC.KeepAlive(this);
                return commentElement;
            }
            GC.KeepAlive(this);
            return null;
        }

        public void SetStatus(string status, TopicTypes type)
        {
            TopicStatus = status;
            TopicType = type;
        }

        /// <summary>
        /// Reads each field from key plus a fixed suffix, so the suffixes must match the ones Write
        /// uses. The thumbnail is taken only when the stored object is a Bitmap; otherwise the
        /// current one stays.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            string key2 = key + "Thumbnail";
            object value = null;
            reader.ReadObject(key2, ref value);
            Bitmap bitmap = value as Bitmap;
            if (bitmap != null)
            {
                thumbnail = bitmap;
            }
            reader.ReadString(key + "GUID", ref Guid);

            reader.ReadString(key + "Comment", ref Comment);
            
            string key3 = key + "DateTime";
            long value2 = 0L;
            reader.ReadInt64(key3, ref value2);
            // FromBinary reverses Write's ToBinary and keeps the DateTimeKind; a local time comes
            // back in the current local time zone.
            DateTime date = DateTime.FromBinary(value2);
            Date = date;

            reader.ReadString(key + "Author", ref Author);

            reader.ReadString(key + "TopicStatus", ref TopicStatus);

            reader.ReadEnum<TopicTypes>(key + "TopicType", ref TopicType);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Stores each field under key plus a suffix: for key "C0" the entries are "C0Thumbnail",
        /// "C0GUID", "C0Comment", "C0DateTime", "C0Author", "C0TopicStatus" and "C0TopicType". The
        /// thumbnail entry is written even when it is null.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            Bitmap value = thumbnail;
            string key2 = key + "Thumbnail";
            writer.WriteObject(key2, (object)value);

            string value2 = Guid;
            string key3 = key + "GUID";
            writer.WriteString(key3, value2);

            string value3 = Comment;
            string key4 = key + "Comment";
            writer.WriteString(key4, value3);

            string key5 = key + "DateTime";
            // ToBinary packs ticks and Kind into one long so Read can rebuild the same DateTime.
            long value4 = Date.ToBinary();
            writer.WriteInt64(key5, value4);

            string value5 = Author;
            string key6 = key + "Author";
            writer.WriteString(key6, value5);

            string value6 = TopicStatus;
            string key7 = key + "TopicStatus";
            writer.WriteString(key7, value6);

            TopicTypes value7 = TopicType;
            string key8 = key + "TopicType";
            writer.WriteEnum<TopicTypes>(key8, value7);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Disposes the owned thumbnail, if any.
        /// </summary>
        private void ReleaseThumbnail()
        {
            Bitmap bitmap = thumbnail;
            if (bitmap != null)
            {
                bitmap.Dispose();
            }
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            ReleaseThumbnail();
        }

        /// <summary>
        /// Releases the thumbnail through Dispose(bool) and tells the GC that this instance needs
        /// no finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
