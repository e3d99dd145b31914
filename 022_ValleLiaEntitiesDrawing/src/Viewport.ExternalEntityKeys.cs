/*
 * Keeps a viewport's references to entities in linked external drawings consistent with those
 * drawings. UpdateMeInLinkExternal prunes stale keys from four collections (hidden keys, shown
 * keys, double/single line status and base line settings), and ReplaceExternalEntityIDs remaps
 * entity IDs belonging to one external drawing. Both return false without touching anything when
 * the viewport is itself external or links nothing relevant. A nested serializable settings class
 * converts itself into the drawing library's viewport-name print data.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Drawing.Text;

namespace ValleLia.Entities.Drawing
{
	public partial class Viewport : SystemEntity, ILinkExternalEntity
	{

		/// <summary>
		/// Prunes every external entity key whose reference is gone or whose entity is missing,
		/// returning true once all four collections have been processed.
		/// </summary>
		public virtual bool UpdateMeInLinkExternal()
		{

			if ( IsExternal == true )
			{
				return false;
			}

			if ( IsLinkingExternalEntity() == true )
			{
				;
			}
			else
			{
				return false;
			}
			// Caches each external ID's reference status for this call, so one external is queried
			// at most once across all four sections.
			Dictionary<uint, ExternalReferenceStatus>		statusTable = new Dictionary<uint, ExternalReferenceStatus>();


			#region ビューポート非表示リンク外部エンティティキーの処理
			{
				EntityKeySet			pKeySet = HideExternalEntityIDs;
				// Iterating over an array snapshot lets Remove run on the set during the loop.
				EntityKey[]			pKeyArray = HideExternalEntityIDs.ToArray();
				for (int i=0; i < pKeyArray.Length; i++)
				{
					EntityKey			pKey = pKeyArray[i];
					ExternalReferenceStatus	pStatus;

					if ( statusTable.TryGetValue(pKey.ExternalID, out pStatus) == true )
					{
						;
					}
					else
					{
						pStatus = GetExternalReferenceStatus(pKey.ExternalID);
						statusTable[pKey.ExternalID] = pStatus;
					}

					// A key is kept only while its external is Referring and FindEntity still
					// finds the entity; a status of None drops it, and any other status leaves it
					// untouched. Example: keys (5,10), (5,11), (7,3), with external 5 Referring
					// but entity 11 missing and external 7 None, leave only (5,10).
					if ( pStatus == ExternalReferenceStatus.Referring )
					{

						if ( FindEntity(pKey.ExternalID, pKey.EntityID) == null )
						{
							pKeySet.Remove(pKey);
						}
						else
						{
							;
						}
					}

					else if ( pStatus == ExternalReferenceStatus.None )
					{
						pKeySet.Remove(pKey);
					}

					else
					{
						;
					}
				}
				// The pruned set is assigned back through the property, so its setter receives the
				// result.
				HideExternalEntityIDs = pKeySet;
			}
			#endregion ビューポート非表示リンク外部エンティティキーの処理

			#region ビューポート表示リンク外部エンティティキーの処理
			{
				EntityKeySet			pKeySet = ShowExternalEntityIDs;
				EntityKey[]			pKeyArray = pKeySet.ToArray();
				for (int i=0; i < pKeyArray.Length; i++)
				{
					EntityKey			pKey = pKeyArray[i];
					ExternalReferenceStatus	pStatus;

					if ( statusTable.TryGetValue(pKey.ExternalID, out pStatus) == true )
					{
						;
					}
					else
					{
						pStatus = GetExternalReferenceStatus(pKey.ExternalID);
						statusTable[pKey.ExternalID] = pStatus;
					}

					if ( pStatus == ExternalReferenceStatus.Referring )
					{

						if ( FindEntity(pKey.ExternalID, pKey.EntityID) == null )
						{
							pKeySet.Remove(pKey);
						}
						else
						{
							;
						}
					}

					else if ( pStatus == ExternalReferenceStatus.None )
					{
						pKeySet.Remove(pKey);
					}

					else
					{
						;
					}
				}
				ShowExternalEntityIDs = pKeySet;
			}
			#endregion ビューポート表示リンク外部エンティティキーの処理

			#region ビューポートダブル・シングルライン社状態外部エンティティキーの処理
			{
				ExternalDoubleSingleStatus	pStatuses = ExternalDoubleSingleStatus;
				// The status table is keyed by EntityKey, and its keys are snapshotted so entries
				// can be removed while looping.
				EntityKey[]			pKeyArray = pStatuses.Keys.ToArray();
				for (int i=0; i < pKeyArray.Length; i++)
				{
					EntityKey			pKey = pKeyArray[i];
					ExternalReferenceStatus	pStatus;

					if ( statusTable.TryGetValue(pKey.ExternalID, out pStatus) == true )
					{
						;
					}
					else
					{
						pStatus = GetExternalReferenceStatus(pKey.ExternalID);
						statusTable[pKey.ExternalID] = pStatus;
					}

					if ( pStatus == ExternalReferenceStatus.Referring )
					{

						if ( FindEntity(pKey.ExternalID, pKey.EntityID) == null )
						{
							pStatuses.Remove(pKey);
						}
						else
						{
							;
						}
					}

					else if ( pStatus == ExternalReferenceStatus.None )
					{
						pStatuses.Remove(pKey);
					}

					else
					{
						;
					}
				}
				ExternalDoubleSingleStatus = pStatuses;
			}
			#endregion ビューポートダブル・シングルライン社状態外部エンティティキーの処理

			#region ビューポート基準線の外部エンティティキーの処理
			{
				ExternalArchiBaseLineSettings	pSettings = ExternalArchiBaseLineSettings;
				// Base line settings expose their keys through GetKeyArray and are pruned by the
				// same status rules.
				EntityKey[]			pKeyArray = pSettings.GetKeyArray();
				for (int i=0; i < pKeyArray.Length; i++)
				{
					EntityKey			pKey = pKeyArray[i];
					ExternalReferenceStatus	pStatus;

					if ( statusTable.TryGetValue(pKey.ExternalID, out pStatus) == true )
					{
						;
					}
					else
					{
						pStatus = GetExternalReferenceStatus(pKey.ExternalID);
						statusTable[pKey.ExternalID] = pStatus;
					}

					if ( pStatus == ExternalReferenceStatus.Referring )
					{

						if ( FindEntity(pKey.ExternalID, pKey.EntityID) == null )
						{
							pSettings.Remove(pKey);
						}
						else
						{
							;
						}
					}

					else if ( pStatus == ExternalReferenceStatus.None )
					{
						pSettings.Remove(pKey);
					}

					else
					{
						;
					}
				}
				ExternalArchiBaseLineSettings = pSettings;
			}
			#endregion ビューポート基準線の外部エンティティキーの処理

			return true;
		}
		/// <summary>
		/// Rebuilds the key sets for one external drawing from the old-to-new entity ID map. Keys
		/// of other externals are copied unchanged, while mapped keys take their new ID and
		/// unmapped keys of this external are dropped. Example: externalID 5 and map {10→20} turn
		/// (5,10), (5,11), (7,3) into (5,20), (7,3).
		/// </summary>
		public virtual bool ReplaceExternalEntityIDs(uint externalID, UInt32Dictionary replaceIDs)
		{

			if ( IsExternal == true )
			{
				return false;
			}
			// Unlike the update method, this check is limited to the given external ID.
			if ( IsLinkingExternalEntity(externalID) == true )
			{
				;
			}
			else
			{
				return false;
			}

			#region ビューポート非表示リンク外部エンティティキーの置換
			{
				// A fresh set is filled instead of editing in place, so replacement IDs cannot
				// collide with old keys still being read.
				EntityKeySet		replaceHideExternalEntityIDs = new EntityKeySet();
				EntityKey[]		pKeyArray = HideExternalEntityIDs.ToArray();
				for (int i=0; i < pKeyArray.Length; i++)
				{
					EntityKey		pKey = pKeyArray[i];
					if ( pKey.ExternalID == externalID )
					{
						if ( replaceIDs.TryGetValue(pKey.EntityID, out uint newEntityID) == true )
						{
							replaceHideExternalEntityIDs.Add(pKey.ExternalID, newEntityID);
						}
						else
						{
							;
						}
					}
					else
					{
						replaceHideExternalEntityIDs.Add(pKey.ExternalID, pKey.EntityID);
					}
				}
				HideExternalEntityIDs = replaceHideExternalEntityIDs;
			}
			#endregion ビューポート非表示リンク外部エンティティキーの置換

			#region ビューポート表示リンク外部エンティティキーの置換
			{
				EntityKeySet		replaceShowExternalEntityIDs = new EntityKeySet();
				EntityKey[]		pKeyArray = ShowExternalEntityIDs.ToArray();
				for (int i=0; i < pKeyArray.Length; i++)
				{
					EntityKey		pKey = pKeyArray[i];
					if ( pKey.ExternalID == externalID )
					{
						if ( replaceIDs.TryGetValue(pKey.EntityID, out uint newEntityID) == true )
						{
							replaceShowExternalEntityIDs.Add(pKey.ExternalID, newEntityID);
						}
						else
						{
							;
						}
					}
					else
					{
						replaceShowExternalEntityIDs.Add(pKey.ExternalID, pKey.EntityID);
					}
				}
				ShowExternalEntityIDs = replaceShowExternalEntityIDs;
			}
			#endregion ビューポート表示リンク外部エンティティキーの置換

			#region ビューポートダブル・シングルライン外部エンティティキーの置換
			{
				ExternalDoubleSingleStatus	pStatuses = ExternalDoubleSingleStatus;
				// The status collection remaps its own keys, and the result is assigned back
				// through the property.
				pStatuses.ReplaceExternalEntityIDs(externalID, replaceIDs);
				ExternalDoubleSingleStatus = pStatuses;
			}
			#endregion ビューポートダブル・シングルライン外部エンティティキーの置換

			#region ビューポート基準線外部エンティティキーの置換
			{
				ExternalArchiBaseLineSettings	pSettings = ExternalArchiBaseLineSettings;
				pSettings.ReplaceExternalEntityIDs(externalID, replaceIDs);
				ExternalArchiBaseLineSettings = pSettings;
			}
			#endregion ビューポート基準線外部エンティティキーの置換

			return true;
		}


		/// <summary>
		/// Serializable settings for printing a viewport's name, whose fields mirror
		/// ValleLia.Drawing.PrintViewportNameData field by field.
		/// </summary>
		[Serializable]
		public class PrintViewportNameData
		{
			public bool			Enable;
			public ViewportNamePrintType PrintType;
			public ValleLia.Drawing.Text.Alignment	Position;
			public short			Color;
			public string			FontName;
			public double			Size;
			public double			FontRatio;
			public bool			Bold;
			public bool			Italic;
			public ValleLia.Primitives.Text.DecorationType	Decoration;
			public double			Margin;
			public ValleLia.Drawing.PrintViewportNameData Convert()
			{
				ValleLia.Drawing.PrintViewportNameData pData = new ValleLia.Drawing.PrintViewportNameData();
				pData.Enable = Enable;
				// The enum is converted by member name rather than by numeric value; a failed
				// parse leaves the target field at its default value.
				Enum.TryParse((ViewportNamePrintType)PrintType + "", out pData.PrintType);
				pData.Position = Position;
				pData.Color = Color;
				pData.FontName = FontName;
				pData.Size = Size;
				pData.FontRatio = FontRatio;
				pData.Bold = Bold;
				pData.Italic = Italic;
				Enum.TryParse((ValleLia.Primitives.Text.DecorationType)Decoration + "", out pData.Decoration);
				pData.Margin = Margin;
				return pData;
			}
		}

		/// <summary>
		/// Selects whether the printed label includes the scale along with the viewport name.
		/// </summary>
		public enum ViewportNamePrintType
		{
			ViewportNameAndScale,
			ViewportName
		}

		/// <summary>
		/// Nine anchor positions in a 3×3 grid; the Position field above uses
		/// ValleLia.Drawing.Text.Alignment, not this nested enum.
		/// </summary>
		public enum Alignment
		{
			LeftBottom,
			Bottom,
			RightBottom,
			Left,
			Center,
			Right,
			LeftTop,
			Top,
			RightTop
		}
	}

}
