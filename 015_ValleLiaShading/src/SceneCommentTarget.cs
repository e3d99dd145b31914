/*
 * Keeps the targets of a scene comment, each an external ID paired with an entity ID. Targets are
 * added from visualization XML: the IfcGuid attribute of each accepted component goes to a
 * caller-supplied callback, and every pair it returns becomes a target. Read and Write store the
 * list as flat key/value entries under a key prefix, as a count followed by one prefixed entry
 * group per target. Clone copies each target, and Equals compares two lists without regard to
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using ValleLia.Math;
using ValleLia.Drawing;

namespace ValleLia.Shading
{
	[Serializable]
	public class SceneCommentTarget
	{
		public UInt32 ExternalID;
		public UInt32 EntityID;

		public SceneCommentTarget(UInt32 externalID, UInt32 entityID)
		{
			this.ExternalID = externalID;
			this.EntityID = entityID;
		}
		public SceneCommentTarget()
		{
		}

		/// <summary>
		/// Copies both IDs into a new object, so the copy can change without affecting this one.
		/// </summary>
		public SceneCommentTarget Clone()
		{
			SceneCommentTarget target = new SceneCommentTarget();

			target.ExternalID = this.ExternalID;
			target.EntityID = this.EntityID;

			return (target);
		}

		/// <summary>
		/// Each ID is stored under the prefix plus its field name, so key "t." reads "t.ExternalID"
		/// and "t.EntityID"; the ref arguments let the reader set the fields directly.
		/// </summary>
		public void Read(ValleLia.Tools.DictionaryReader reader, string key)
		{
			reader.ReadUInt32(key + "ExternalID", ref this.ExternalID);
			reader.ReadUInt32(key + "EntityID", ref this.EntityID);
		}

		/// <summary>
		/// Uses the same entry names as Read, so the two must change together.
		/// </summary>
		public void Write(ValleLia.Tools.DictionaryWriter writer, string key)
		{
			UInt32 ents = this.ExternalID;
			writer.WriteUInt32(key + "ExternalID", ents);

			UInt32 pos = this.EntityID;
			writer.WriteUInt32(key + "EntityID", pos);
		}
	}


	[Serializable]
	public class SceneCommentTargets : List<SceneCommentTarget>
	{
		public bool Contains(UInt32 externalID, UInt32 entityID)
		{
			foreach (SceneCommentTarget target in this)
			{
				if (target.ExternalID == externalID && target.EntityID == entityID)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Removes only the first target that matches both IDs, so any duplicate pairs stay in the
		/// list.
		/// </summary>
		public void Remove(UInt32 externalID, UInt32 entityID)
		{
			for (int i = 0; i < this.Count; i++)
			{
				SceneCommentTarget target = this[i];
				if (target.ExternalID == externalID && target.EntityID == entityID)
				{
					this.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Each target is cloned, so the new list shares no target objects with this one.
		/// </summary>
		public SceneCommentTargets Clone()
		{
			SceneCommentTargets retVal = new SceneCommentTargets();
			foreach (SceneCommentTarget target in this)
			{
				retVal.Add(target.Clone());
			}
			return (retVal);
		}


		/// <summary>
		/// Uses the first Components element found anywhere under visInfo, and loads targets from
		/// every Component inside each of its Selection children, matching tag names
		/// case-insensitively. Targets are appended to the existing ones. The method returns true
		/// whenever a Components element exists, even if nothing was added, and false for null
		/// arguments or when no Components element is found.
		/// </summary>
		public bool SetBCFComponentsFromXmlElement(XmlElement visInfo, GetEntityIDCallback callback)
		{
			if (visInfo != null && callback != null)
			{
				XmlNodeList nodeList = visInfo.GetElementsByTagName("Components");
				if (nodeList != null && nodeList.Count > 0)
				{
					System.Xml.XmlNode components = nodeList[0];
					foreach (System.Xml.XmlNode component in components.ChildNodes)
					{
						XmlElement element = component as XmlElement;
						if (element == null)
						{ continue; }

						const String tag_Selection = "Selection";
						if (String.Compare(element.Name, tag_Selection, true) == 0)
						{
							foreach (System.Xml.XmlNode node in element.ChildNodes)
							{
								XmlElement node_element = node as XmlElement;
								if (node_element != null)
								{
									const String tag_Component = "Component";
									if (String.Compare(node_element.Name, tag_Component, true) == 0)
									{
										this.LoadCommentTargetsFromBCFXml(node_element, callback);
									}
								}
							}
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike the Selection-based variant, this reads Component elements directly under the
		/// first Components element and filters each one by its attributes before loading it.
		/// </summary>
		public bool SetBCFComponentsFromXmlElementBcf20(XmlElement visInfo, GetEntityIDCallback callback)
		{
			if (visInfo != null && callback != null)
			{
				XmlNodeList nodeList = visInfo.GetElementsByTagName("Components");
				if (nodeList != null && nodeList.Count > 0)
				{
					System.Xml.XmlNode components = nodeList[0];
					foreach (System.Xml.XmlNode component in components.ChildNodes)
					{
						XmlElement element = component as XmlElement;
						if (element == null)
						{ continue; }

						const String tag_Component = "Component";
						if (String.Compare(element.Name, tag_Component, true) == 0)
						{
							// Visible="false" excludes a component at once. A Selected attribute
							// includes it only if some Selected value is "true" in any case. A
							// component with neither attribute is loaded. For example,
							// Selected="TRUE" is loaded, Selected="no" is skipped, and
							// Visible="false" skips the component even after Selected="true".
							bool haveVisible = false;
							bool visible = false;
							foreach (XmlAttribute attr in element.Attributes)
							{
								const String tag_Visible = "Visible";
								if (String.Compare(attr.Name, tag_Visible, true) == 0)
								{
									const String val_Visible_False = "false";
									if (String.Compare(attr.Value, val_Visible_False, true) == 0)
									{
										haveVisible = true;
										visible = false;
										break;
									}
								}

								const String tag_Selected = "Selected";
								if (String.Compare(attr.Name, tag_Selected, true) == 0)
								{
									haveVisible = true;

									const String val_Selected_True = "true";
									visible |= (String.Compare(attr.Value, val_Selected_True, true) == 0);
								}
							}
							if (haveVisible && !visible)
							{
								continue;
							}

							this.LoadCommentTargetsFromBCFXml(element, callback);
						}
					}
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Counts must match and every target of sorce must appear somewhere in this list. Order is
		/// ignored, and a repeated pair is only checked for presence, not counted.
		/// </summary>
		public bool Equals(SceneCommentTargets sorce)
		{
			if (this.Count != sorce.Count)
			{
				return false;
			}
			foreach (SceneCommentTarget target in sorce)
			{
				if (this.Contains(target.ExternalID, target.EntityID) == false)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Each IfcGuid attribute value, matched case-insensitively, goes to the callback. Every
		/// pair in the result becomes a target, with the key as external ID and the value as entity
		/// ID. There is no duplicate check, so two IfcGuid attributes that resolve to the same
		/// pairs add them twice.
		/// </summary>
		private void LoadCommentTargetsFromBCFXml(XmlElement element, GetEntityIDCallback callback)
		{
			foreach (XmlAttribute attr in element.Attributes)
			{
				const String tag_IfcGuid = "IfcGuid";
				if (String.Compare(attr.Name, tag_IfcGuid, true) == 0)
				{
					foreach (ValleLia.Tools.UInt32PairList.Item item in callback(attr.Value).ToEnternalEntityPairs().List)
					{
						SceneCommentTarget target = new SceneCommentTarget();
						target.ExternalID = item.Key;
						target.EntityID = item.Value;
						this.Add(target);
					}
				}
			}
		}

		/// <summary>
		/// Replaces the current contents, then reads TargetCount and that many targets, each under
		/// key + "SceneCommentTarget." + index + ".". For example, key "c." and index 0 give
		/// "c.SceneCommentTarget.0.ExternalID". A count of zero or less leaves the list empty.
		/// </summary>
		public void Read(ValleLia.Tools.DictionaryReader reader, String key)
		{
			this.Clear();


			Int32 count = 0;
			reader.ReadInt32(key + "TargetCount", ref count);
			for (int pos = 0; pos < count; ++pos)
			{
				SceneCommentTarget target = new SceneCommentTarget();
				target.Read(reader, key + "SceneCommentTarget." + pos + ".");
				this.Add(target);
			}
		}

		/// <summary>
		/// Writes indices from 0 under the same names Read expects.
		/// </summary>
		public void Write(ValleLia.Tools.DictionaryWriter writer, String key)
		{
			writer.WriteInt32(key + "TargetCount", this.Count);
			for (int i = 0; i < this.Count; i++)
			{
				ValleLia.Shading.SceneCommentTarget target = this[i];
				target.Write(writer, key + "SceneCommentTarget." + i + ".");
			}
		}
	}
}
