/*
 * Wraps a text primitive as an editable annotation entity: most visual properties read or write
 * the primitive, or a Setting value taken from it, then assign it back. Setters compare with the
 * current value first and call Backup() only when something will change. StringFormat is the main
 * data path: it splits a format into five parallel columns, rebuilds "TextLink" linkage items from
 * entity IDs found in it, and derives the displayed String from the data-index column. AutoResize,
 * StandardScale and AutoResizeOfOffset rescale sizes and offsets by the drawing surface or
 * viewport TransformScale, so switching modes keeps the visible result. Lead-line, sub-string and
 * decoration state is kept in fields of this part of the class.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
namespace ValleLia.Entities.Facility
{
	using Alignment = ValleLia.Drawing.Text.Alignment;
	using Setting = ValleLia.Drawing.Text.Setting;

	[Serializable]
	public partial class RouteInfomationText : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard, IBaseFloorName, ILinkExternalEntity, IAddPoint, IDeletePoint
	{
		public const string EntityIDKey = "{#EntityID/#}";

		/// <summary>
		/// Three, matching the three sub-string field groups below (subString, subString2,
		/// subString3).
		/// </summary>
		public const int CircuitNumberSubStringCount = 3;

		/// <summary>
		/// Created in the constructor with Scaling turned on; nearly every visual property
		/// delegates to it.
		/// </summary>
		private Primitives.Text primitive;

		/// <summary>
		/// Format text with its link columns, as rebuilt by the StringFormat setter; the displayed
		/// String is derived from it.
		/// </summary>
		private string stringFormat;

		/// <summary>
		/// Snapshot of BaseAlignment, taken only while BaseAlignmentManualed is true.
		/// </summary>
		private Alignment alignment;

		private bool IsModified;

		private bool isHide;

		private uint externalLinkID;

		private uint linkID;

		private double pipeRadius;

		private string originFormat;

		private List<uint> externalLeadLineEntIDs;

		private List<uint> leadLineEntIDs;

		private double arrowLength;

		private bool positionLink;

		private BaseAngleModeType baseAngleMode;

		private DuctLeadType ductLead;

		private const double lineMargin = 0.3;

		/// <summary>
		/// Per-ID overrides of originFormat, read by get_OriginFormat; null until something fills
		/// it.
		/// </summary>
		private Dictionary<uint, string> originFormats;

		private bool textPositionLocked;

		private Point movedLeadLineVector;

		/// <summary>
		/// Not serialized, so it is false again after deserialization. While true, StringFormat
		/// keeps the existing TextLink items and maps tokens back to their names instead of
		/// recreating them.
		/// </summary>
		[NonSerialized]
		private bool stopLinkUpdate;

		/// <summary>
		/// Not serialized, so it resets to false when the entity is deserialized.
		/// </summary>
		[NonSerialized]
		private bool skipLeadLinePrimitive;

		private bool reversePosition;

		private string entityTypeName;

		private bool tentative;

		private Point leadLineOffset;

		/// <summary>
		/// Null or empty means the lead line has no polyline; Polyline tests exactly this.
		/// </summary>
		private PointArray leadLinePoints;

		private double offsetAngle;

		private bool alignmentManualed;

		private bool useConnectCenter;

		private bool autoAdjustment;

		private Dictionary<uint, List<LinkageItem>> externalLinkageItemDict;

		private bool isAutoExtendedDecoration;

		private ExtendedDecorationType extendedDecoration;

		private double extendedDecorationSizeW;

		private double extendedDecorationSizeH;

		private double extendedDecorationSpace;

		private double subStringSize;

		private double subStringOffsetX;

		private double subStringOffsetY;

		private string subStringFormat;

		private Point subStringOffsetAllView;

		private Dictionary<uint, Point> subStringOffsets;

		private double subString2Size;

		private double subString2OffsetX;

		private double subString2OffsetY;

		private string subString2Format;

		private Point subString2OffsetAllView;

		private Dictionary<uint, Point> subString2Offsets;

		private double subString3Size;

		private double subString3OffsetX;

		private double subString3OffsetY;

		private string subString3Format;

		private Point subString3OffsetAllView;

		private Dictionary<uint, Point> subString3Offsets;

		private string baseFloorName;

		private bool noSortOrder;

		/// <summary>
		/// Stored negated so that the default false means "linked"; IsLinkedFloorViewState exposes
		/// the inverted value.
		/// </summary>
		private bool isNotLinkedFloorViewState;

		private ExtendedDecorationTypeForBlinkPartition extendedDecorationForBlinkPartition;

		private bool AutoResize
		{
			// Reports whether the primitive's text setting scales. GC.KeepAlive, used throughout,
			// keeps this entity reachable until the primitive access before it has finished.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Scaling;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// Toggling compensates the text metrics so the visible size stays the same.
				// Example with TransformScale 2: enabling turns Size 5 into 10, disabling turns it
				// back into 5. A scale of 1 needs no change, and 0 is skipped to avoid dividing by
				// zero.
				if (AutoResize == value)
				{
					return;
				}
				Backup();
				Setting setting = primitive.Setting;
				setting.Scaling = value;
				primitive.Setting = setting;
				if (OwnerDrawingSurface != null)
				{
					double transformScale = OwnerDrawingSurface.TransformScale;
					if (transformScale != 1.0 && transformScale != 0.0)
					{
						if (value)
						{
							// Each of these setters compares and calls Backup on its own; the
							// Backup above has already captured the state before any of them runs.
							Size *= transformScale;
							CharVacancy *= transformScale;
							LineVacancy *= transformScale;
							HorizontalMargin *= transformScale;
							VerticalMargin *= transformScale;
						}
						else
						{
							Size /= transformScale;
							CharVacancy /= transformScale;
							LineVacancy /= transformScale;
							HorizontalMargin /= transformScale;
							VerticalMargin /= transformScale;
						}
					}
				}
			}
		}

		public virtual Point Vector
		{
			get
			{
				return primitive.Vector;
			}
			set
			{
				if (Vector == value)
				{
					return;
				}
				Backup();
				primitive.Vector = value;
			}
		}

		private Point MovedLeadLineVector
		{
			get
			{
				return movedLeadLineVector;
			}
			set
			{
				if (movedLeadLineVector == value)
				{
					return;
				}
				Backup();
				movedLeadLineVector = value;
			}
		}

		public virtual Point Normal
		{
			get
			{
				return primitive.Normal;
			}
			set
			{
				if (Normal == value)
				{
					return;
				}
				Backup();
				primitive.Normal = value;
			}
		}

		public virtual Point YVector
		{
			get
			{
				Point yVector = primitive.YVector;
				GC.KeepAlive(this);
				return yVector;
			}
		}

		public override bool CheckFloorRange
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// False unless the entity follows the linked floor view and its base link resolves
				// to an Entity; otherwise it takes that entity's answer.
				if (!IsLinkedFloorViewState)
				{
					return false;
				}
				Entity entity = GetBaseLinkEntity() as Entity;
				if (entity == null)
				{
					return false;
				}
				bool checkFloorRange = entity.CheckFloorRange;
				GC.KeepAlive(this);
				return checkFloorRange;
			}
		}

		/// <summary>
		/// The pen and color properties forward to the primitive and back up only on a real change.
		/// </summary>
		public override short PenColor
		{
			get
			{
				return primitive.PenColor;
			}
			set
			{
				if (PenColor != value)
				{
					Backup();
					primitive.PenColor = value;
				}
			}
		}

		public override short PenWidth
		{
			get
			{
				return primitive.PenWidth;
			}
			set
			{
				if (PenWidth != value)
				{
					Backup();
					primitive.PenWidth = value;
				}
			}
		}

		public override short PenPattern
		{
			get
			{
				return primitive.PenPattern;
			}
			set
			{
				if (PenPattern != value)
				{
					Backup();
					primitive.PenPattern = value;
				}
			}
		}

		public override uint CGColor
		{
			get
			{
				return primitive.CGColor;
			}
			set
			{
				if (CGColor != value)
				{
					Backup();
					primitive.CGColor = value;
				}
			}
		}

		public bool IsLinkedFloorViewState
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return !isNotLinkedFloorViewState;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (IsLinkedFloorViewState != value)
				{
					Backup();
					isNotLinkedFloorViewState = !value;
				}
			}
		}

		public RouteInfomationText()
		{
			// The setting is read, changed and assigned back, the same read-modify-write that
			// every Setting-based property uses. Starting with Scaling on makes StandardScale
			// report the primitive's value instead of the fixed 1.0.
			Primitives.Text primitive = (this.primitive = new Primitives.Text());
			Setting setting = primitive.Setting;
			setting.Scaling = true;
			this.primitive.Setting = setting;
			stringFormat = "";
			alignment = Alignment.Center;
			externalLinkID = 0u;
			linkID = 0u;
			pipeRadius = 0.0;
			externalLeadLineEntIDs = null;
			leadLineEntIDs = null;
			leadLinePoints = null;
			arrowLength = 0.0;
			positionLink = false;
			originFormats = null;
			entityTypeName = "Facility.RouteInfomationText.RouteInfomationText";
			extendedDecoration = ExtendedDecorationType.None;
			extendedDecorationForBlinkPartition = ExtendedDecorationTypeForBlinkPartition.None;
			// Defaults: a 6 by 6 extended decoration with 0.5 spacing, and each of the three
			// sub-strings at size 3 with offset (1, 2).
			extendedDecorationSizeW = 6.0;
			extendedDecorationSizeH = 6.0;
			extendedDecorationSpace = 0.5;
			subStringSize = 3.0;
			subStringOffsetX = 1.0;
			subStringOffsetY = 2.0;
			subStringOffsetAllView = Point.Empty;
			subStringOffsets = null;
			subString2Size = 3.0;
			subString2OffsetX = 1.0;
			subString2OffsetY = 2.0;
			subString2OffsetAllView = Point.Empty;
			subString2Offsets = null;
			subString3Size = 3.0;
			subString3OffsetX = 1.0;
			subString3OffsetY = 2.0;
			subString3OffsetAllView = Point.Empty;
			subString3Offsets = null;
			noSortOrder = false;
		}

		public virtual Primitives.Text.DrawingType TextType
		{
			get
			{
				return primitive.TypeOfText;
			}
			set
			{
				// Switching to Stroke resets Normal to Z and Vector to X, then reapplies the old
				// in-plane angle. The angle is read before the reset because Vector is
				// overwritten.
				if (TextType != value)
				{
					Backup();
					primitive.TypeOfText = value;
					if (primitive.TypeOfText == Primitives.Text.DrawingType.Stroke)
					{
						double ang = primitive.Vector.AngleXY();
						primitive.Normal = Point.ZVector;
						primitive.Vector = Point.XVector;
						primitive.Normal.RotateZ(ang);
						primitive.Vector.RotateZ(ang);
					}
				}
			}
		}

		public virtual bool ScaleModePaper
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Paper mode is encoded as StandardScale 0.
				return StandardScale == 0.0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (ScaleModePaper == value)
				{
					return;
				}
				Backup();
				Viewport currentViewport = base.CurrentViewport;
				// Leaving paper mode takes the inverse of the viewport scale, so a TransformScale
				// of 0.01 gives StandardScale 100; without a viewport it falls back to 1.
				if (value)
				{
					StandardScale = 0.0;
				}
				else if (currentViewport != null)
				{
					StandardScale = 1.0 / currentViewport.TransformScale;
				}
				else
				{
					StandardScale = 1.0;
				}
			}
		}

		public virtual double StandardScale
		{
			get
			{
				Setting setting = primitive.Setting;
				// With scaling off the text has no standard scale, so 1.0 is reported.
				if (!setting.Scaling)
				{
					GC.KeepAlive(this);
					return 1.0;
				}
				double standardScale = primitive.StandardScale;
				GC.KeepAlive(this);
				return standardScale;
			}
			set
			{
				Setting setting = primitive.Setting;
				// Returns early only when scaling is already on and the value is unchanged.
				// Turning scaling on is always processed.
				if (setting.Scaling && primitive.StandardScale == value)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				Viewport currentViewport = base.CurrentViewport;
				setting = primitive.Setting;
				// Scaling was off: it is turned on, and the sizes are converted from their
				// unscaled form. For a nonzero value the mark and decoration sizes are scaled by
				// 1/(TransformScale*value) and the text setting by 1/value. With TransformScale
				// 0.5 and value 2 the mark factor is 1 and the text factor is 0.5.
				if (!setting.Scaling)
				{
					setting = primitive.Setting;
					setting.Scaling = true;
					primitive.Setting = setting;
					if (value == 0.0 && currentViewport != null)
					{
						setting = primitive.Setting;
						setting.Scale(currentViewport.TransformScale);
						primitive.Setting = setting;
					}
					else if (value != 0.0 && currentViewport != null)
					{
						double markScale = 1.0 / (currentViewport.TransformScale * value);
						ValleLia.Drawing.EdgeMark.Size markSize = primitive.MarkSize;
						markSize.Scale((float)markScale);
						primitive.MarkSize = markSize;
						Primitives.Text text = primitive;
						text.DecorationSize *= markScale;
						setting = primitive.Setting;
						setting.Scale(1.0 / value);
						primitive.Setting = setting;
					}
				}
				else if (StandardScale != 0.0 && currentViewport != null)
				{
					double textScale;
					if (value == 0.0)
					{
						textScale = currentViewport.TransformScale * StandardScale;
					}
					else
					{
						textScale = StandardScale / value;
					}
					setting = primitive.Setting;
					setting.Scale(textScale);
					primitive.Setting = setting;
					ValleLia.Drawing.EdgeMark.Size markSize2 = primitive.MarkSize;
					markSize2.Scale((float)textScale);
					primitive.MarkSize = markSize2;
					Primitives.Text text2 = primitive;
					text2.DecorationSize *= textScale;
				}
				// Stored last, so the comparisons above read the old scale.
				primitive.StandardScale = value;
				GC.KeepAlive(this);
			}
		}

		public bool Lateral
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Vertical;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (Lateral != value)
				{
					Backup();
					Setting setting = primitive.Setting;
					setting.Vertical = value;
					primitive.Setting = setting;
				}
			}
		}

		public Alignment Placement
		{
			get
			{
				Setting setting = primitive.Setting;
				// RightBottom is reported as Right. Because the setter compares against this
				// reported value, assigning Right while RightBottom is stored does nothing.
				if (setting.Fitting == Alignment.RightBottom)
				{
					GC.KeepAlive(this);
					return Alignment.Right;
				}
				setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Fitting;
			}
			set
			{
				if (Placement != value)
				{
					Backup();
					Setting setting = primitive.Setting;
					setting.Fitting = value;
					primitive.Setting = setting;
					// The format is regenerated because it depends on placement.
					CreateStringFormat();
				}
			}
		}

		public virtual string String
		{
			get
			{
				// Read-only here; it is written by the StringFormat, BaseAlignment and
				// BaseAlignmentManualed setters.
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.String;
			}
		}

		public virtual string StringFormat
		{
			get
			{
				return stringFormat;
			}
			set
			{
				if (StringFormat == value)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				StringCollection stringCollection = new StringCollection();
				StringCollection stringCollection2 = new StringCollection();
				StringCollection stringCollection3 = new StringCollection();
				StringCollection stringCollection4 = new StringCollection();
				StringCollection stringCollection5 = new StringCollection();
				// Splits the format into five parallel columns, one entry per token: link name,
				// entity-ID text, number, repeat ID and data index. Index i refers to the same
				// token in every column.
				StringConvert.DivStringFormat(value, stringCollection, stringCollection2, stringCollection3, stringCollection4, stringCollection5);
				if (!stopLinkUpdate)
				{
					// Walks backwards so that deleting an item never shifts an index that has not
					// been visited yet.
					for (int linkIndex = CountLinkageItem() - 1; linkIndex >= 0; linkIndex--)
					{
						LinkageItem linkageItem = GetLinkageItem(linkIndex);
						if (linkageItem != null && linkageItem.Name.StartsWith("TextLink"))
						{
							DeleteLinkageItem(linkageItem.Name);
						}
					}
				}
				int linkNo = 0;
				int i = 0;
				// The first token goes through the same steps before the loop that the loop then
				// applies to the others.
				if (0 < stringCollection.Count)
				{
					uint pMasterID = 0u;
					uint pEntityID = 0u;
					DbEntity dbEntity = null;
					// An empty or unparsable ID text leaves dbEntity null, so the token gets no
					// link.
					if (!string.IsNullOrEmpty(stringCollection2[i]) && TryParseEntityIDString(stringCollection2[i], ref pMasterID, ref pEntityID))
					{
						dbEntity = FindEntity(pMasterID, pEntityID);
					}
					// On a normal update, each token that resolves to a non-external entity gets a
					// new sequential link name, such as the 0th, 1st, and so on. linkNo advances
					// only for linked tokens, so unlinked tokens leave no gaps.
					if (!stopLinkUpdate)
					{
						if (dbEntity != null && !dbEntity.IsExternal)
						{
							string text = PrmName.get_TextLinks(linkNo);
							stringCollection[i] = text;
							AddLinkageItem(text, dbEntity, null, null);
							linkNo++;
						}
					}
					else if (pMasterID == 0)
					{
						// With link updates stopped, a token without a master ID takes the name of
						// an existing TextLink item with the same ID. The scan runs backwards and
						// later writes win, so matches at indices 3 and 1 resolve to the name at
						// index 1.
						for (int firstLookupIndex = CountLinkageItem() - 1; firstLookupIndex >= 0; firstLookupIndex--)
						{
							LinkageItem linkageItem2 = GetLinkageItem(firstLookupIndex);
							if (linkageItem2 != null && linkageItem2.Name.StartsWith("TextLink") && linkageItem2.ID == pEntityID)
							{
								stringCollection[i] = linkageItem2.Name;
							}
						}
					}
					string linkName = stringCollection[i];
					string entityIDText;
					string pNumber;
					string pRepeatID;
					string pDataIndex;
					if (linkName != null)
					{
						entityIDText = stringCollection2[i];
						pNumber = stringCollection3[i];
						pRepeatID = stringCollection4[i];
						pDataIndex = stringCollection5[i];
						// All five columns are passed by reference, but only the data index is
						// written back.
						if (IsChangeLinkageValue(ref linkName, ref entityIDText, ref pNumber, ref pRepeatID, ref pDataIndex))
						{
							stringCollection5[i] = pDataIndex;
						}
					}
					i++;
					while (i < stringCollection.Count)
					{
						// The IDs are reset for each token so that a failed parse never reuses the
						// previous token's IDs.
						dbEntity = null;
						pEntityID = 0u;
						pMasterID = 0u;
						if (!string.IsNullOrEmpty(stringCollection2[i]) && TryParseEntityIDString(stringCollection2[i], ref pMasterID, ref pEntityID))
						{
							dbEntity = FindEntity(pMasterID, pEntityID);
						}
						if (!stopLinkUpdate)
						{
							if (dbEntity != null && !dbEntity.IsExternal)
							{
								string newLinkName = PrmName.get_TextLinks(linkNo);
								stringCollection[i] = newLinkName;
								AddLinkageItem(newLinkName, dbEntity, null, null);
								linkNo++;
							}
						}
						else if (pMasterID == 0)
						{
							for (int lookupIndex = CountLinkageItem() - 1; lookupIndex >= 0; lookupIndex--)
							{
								LinkageItem linkageItem3 = GetLinkageItem(lookupIndex);
								if (linkageItem3 != null && linkageItem3.Name.StartsWith("TextLink") && linkageItem3.ID == pEntityID)
								{
									stringCollection[i] = linkageItem3.Name;
								}
							}
						}
						linkName = stringCollection[i];
						// A token with no link name is skipped, and its columns stay as split.
						if (linkName == null)
						{
							i++;
							continue;
						}
						entityIDText = stringCollection2[i];
						pNumber = stringCollection3[i];
						pRepeatID = stringCollection4[i];
						pDataIndex = stringCollection5[i];
						if (IsChangeLinkageValue(ref linkName, ref entityIDText, ref pNumber, ref pRepeatID, ref pDataIndex))
						{
							stringCollection5[i] = pDataIndex;
						}
						i++;
					}
				}
				// The stored format keeps all five columns. The displayed text is joined only from
				// the data-index column and then passed through ReviceString.
				stringFormat = StringConvert.JoinStringFormat(stringCollection, stringCollection2, stringCollection3, stringCollection4, stringCollection5);
				Setting setting = primitive.Setting;
				setting.String = ReviceString(StringConvert.JoinStringFormat(stringCollection5));
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		public virtual Alignment BaseAlignment
		{
			get
			{
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Position;
			}
			set
			{
				// The setting variable is reused after its first assignment, so the second write
				// keeps the new Position while adding the refreshed display text.
				if (BaseAlignment != value)
				{
					Backup();
					Setting setting = primitive.Setting;
					setting.Position = value;
					primitive.Setting = setting;
					if (BaseAlignmentManualed)
					{
						alignment = value;
					}
					setting.String = GetDisplayText();
					primitive.Setting = setting;
					GC.KeepAlive(this);
				}
			}
		}

		public bool BaseAlignmentManualed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return alignmentManualed;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// Turning manual mode on snapshots the current BaseAlignment into alignment.
				// Either way the display text is rebuilt, because GetDisplayText may depend on the
				// mode.
				if (BaseAlignmentManualed != value)
				{
					Backup();
					alignmentManualed = value;
					if (BaseAlignmentManualed)
					{
						alignment = BaseAlignment;
					}
					Setting setting = primitive.Setting;
					setting.String = GetDisplayText();
					primitive.Setting = setting;
					GC.KeepAlive(this);
				}
			}
		}

		public bool AutoAdjustment
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return autoAdjustment;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (AutoAdjustment != value)
				{
					Backup();
					autoAdjustment = value;
				}
			}
		}

		public virtual string FontName
		{
			get
			{
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.FamilyName;
			}
			set
			{
				if (FontName == value)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				Setting setting = primitive.Setting;
				setting.FamilyName = value;
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		public virtual bool Italic
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Italic;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (Italic != value)
				{
					Backup();
					Setting setting = primitive.Setting;
					setting.Italic = value;
					primitive.Setting = setting;
					GC.KeepAlive(this);
				}
			}
		}

		public virtual bool Bold
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Bold;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (Bold != value)
				{
					Backup();
					Setting setting = primitive.Setting;
					setting.Bold = value;
					primitive.Setting = setting;
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Size, CharVacancy, LineVacancy and both margins are the metrics that AutoResize rescales
		/// when it is toggled.
		/// </summary>
		public virtual double Size
		{
			get
			{
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Size;
			}
			set
			{
				if (Size != value)
				{
					Backup();
					Setting setting = primitive.Setting;
					setting.Size = value;
					primitive.Setting = setting;
					GC.KeepAlive(this);
				}
			}
		}

		public virtual double FontRatio
		{
			get
			{
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Magnification;
			}
			set
			{
				if (FontRatio != value)
				{
					Backup();
					Setting setting = primitive.Setting;
					setting.Magnification = value;
					primitive.Setting = setting;
					GC.KeepAlive(this);
				}
			}
		}

		public virtual double CharVacancy
		{
			get
			{
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Space;
			}
			set
			{
				if (CharVacancy != value)
				{
					Backup();
					Setting setting = primitive.Setting;
					setting.Space = value;
					primitive.Setting = setting;
					GC.KeepAlive(this);
				}
			}
		}

		public virtual double LineVacancy
		{
			get
			{
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.LineSpace;
			}
			set
			{
				if (LineVacancy != value)
				{
					Backup();
					Setting setting = primitive.Setting;
					setting.LineSpace = value;
					primitive.Setting = setting;
					GC.KeepAlive(this);
				}
			}
		}

		public virtual double HorizontalMargin
		{
			get
			{
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.LeftRightMargin;
			}
			set
			{
				if (HorizontalMargin != value)
				{
					Backup();
					Setting setting = primitive.Setting;
					setting.LeftRightMargin = value;
					primitive.Setting = setting;
					GC.KeepAlive(this);
				}
			}
		}

		public virtual double VerticalMargin
		{
			get
			{
				Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.TopBottomMargin;
			}
			set
			{
				if (VerticalMargin != value)
				{
					Backup();
					Setting setting = primitive.Setting;
					setting.TopBottomMargin = value;
					primitive.Setting = setting;
					GC.KeepAlive(this);
				}
			}
		}

		public virtual double Angle
		{
			get
			{
				// Derived from the XY angle of Vector, not stored separately.
				double result = primitive.Vector.AngleXY();
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				if (Angle != value)
				{
					Backup();
					// Stroke text is set absolutely from the X axis and leaves Normal alone. Other
					// types rotate both Vector and Normal by the difference, so moving from 30 to
					// 90 rotates by 60.
					if (TextType == Primitives.Text.DrawingType.Stroke)
					{
						Point vector = Point.XVector;
						vector.RotateZ(value);
						primitive.Vector = vector;
					}
					else
					{
						double deltaAngle = value - Angle;
						primitive.Vector.RotateZ(deltaAngle);
						primitive.Normal.RotateZ(deltaAngle);
					}
					GC.KeepAlive(this);
				}
			}
		}

		public virtual double OffsetAngle
		{
			get
			{
				return offsetAngle;
			}
			set
			{
				// The value is normalized before the comparison, so an equivalent angle counts as
				// unchanged and only the revised form is stored.
				value = Math.Angle.Revise(value);
				if (offsetAngle != value)
				{
					Backup();
					offsetAngle = value;
				}
			}
		}

		public Primitives.Text.DecorationType Decoration
		{
			get
			{
				// Forced to Circle while ContainsRefrigerantSizeNameInCircle holds, whatever is
				// stored. Assigning Circle in that state is therefore a no-op.
				if (this.ContainsRefrigerantSizeNameInCircle())
				{
					return Primitives.Text.DecorationType.Circle;
				}
				return primitive.Decoration;
			}
			set
			{
				if (Decoration == value)
				{
					return;
				}
				Backup();
				// The old offset and edge are captured before the decoration changes, because the
				// new decoration alters the edge.
				Point point = Offset;
				Point[] edge = GetEdge(base.OwnerDrawingSurface);
				primitive.Decoration = value;
				Offset = point;
				UpdateAlignment();
				AutoAdjustment = true;
				Point[] edge2 = GetEdge(base.OwnerDrawingSurface);
				// Shifts Offset by the movement of the first edge point, so that point stays where
				// it was. If edge[0] moves from (10,5) to (12,5), Offset shifts by (-2,0). Nothing
				// shifts when either edge is null.
				if (edge != null && edge2 != null)
				{
					Point point2 = edge[0] - edge2[0];
					Point offset = Offset + point2;
					Offset = offset;
				}
				GC.KeepAlive(this);
			}
		}

		public double DecorationSize
		{
			get
			{
				return primitive.DecorationSize;
			}
			set
			{
				if (DecorationSize != value)
				{
					Backup();
					primitive.DecorationSize = value;
				}
			}
		}

		public virtual bool Background
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return primitive.Background;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (Background != value)
				{
					Backup();
					primitive.Background = value;
				}
			}
		}

		public double ArrowLength
		{
			get
			{
				return arrowLength;
			}
			set
			{
				if (arrowLength != value)
				{
					Backup();
					arrowLength = value;
				}
			}
		}

		public BaseAngleModeType BaseAngleMode
		{
			get
			{
				return baseAngleMode;
			}
			set
			{
				if (BaseAngleMode != value)
				{
					Backup();
					baseAngleMode = value;
				}
			}
		}

		public virtual bool Tentative
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return tentative;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (Tentative != value)
				{
					Backup();
					tentative = value;
				}
			}
		}

		public bool HaveLine
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return primitive.HaveLine;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// Delegates to SetHaveLine without its own Backup or comparison.
				SetHaveLine(value, true);
			}
		}

		public bool Polyline
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				int result;
				// True only for a non-null, non-empty point list.
				if (leadLinePoints != null && leadLinePoints.Count > 0)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
				GC.KeepAlive(this);
				return (byte)result != 0;
			}
		}

		public PointArray LinePoints
		{
			get
			{
				if (leadLinePoints != null)
				{
					// Returns a clone, or a new empty array, so callers cannot change the stored
					// points.
					PointArray result = leadLinePoints.Clone();
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				return new PointArray();
			}
			set
			{
				// Acts only when both the stored and the incoming arrays exist, so a null lead
				// line stays null. Nearly equal points (IsNear) are ignored, which avoids backups
				// for tiny changes.
				if (leadLinePoints != null && value != null)
				{
					PointArray pointArray = value.Clone();
					if (pointArray.IsNear(leadLinePoints))
					{
						GC.KeepAlive(this);
						return;
					}
					Backup();
					leadLinePoints = pointArray;
				}
			}
		}

		public override Point BasePoint
		{
			get
			{
				// Read from primitive.BasePoint, while the setter writes primitive.Point.
				Point basePoint = primitive.BasePoint;
				GC.KeepAlive(this);
				return basePoint;
			}
			set
			{
				if (BasePoint == value)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				primitive.Point = value;
				// After the move, the lead-line entities are re-sorted and the string is
				// refreshed, since both depend on position.
				SortLeadLineEntity();
				UpdateString(null);
			}
		}

		public virtual Point Offset
		{
			get
			{
				return primitive.Offset;
			}
			set
			{
				if (Offset == value)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				// The change goes through SetOffsetNoBackup after the single Backup call.
				SetOffsetNoBackup(value);
			}
		}

		public virtual Point LeadLineOffset
		{
			get
			{
				return leadLineOffset;
			}
			set
			{
				if (leadLineOffset == value)
				{
					GC.KeepAlive(this);
					return;
				}
				Backup();
				IDrawingSurface ownerDrawingSurface = base.OwnerDrawingSurface;
				// When offsets scale, the incoming value is multiplied by TransformScale before it
				// is stored, so with scale 2 setting (1,0) stores (2,0). The early return compares
				// the raw incoming value against that stored, scaled value.
				if (AutoResizeOfOffset && ownerDrawingSurface != null)
				{
					value.op_MultiplicationAssignment(ownerDrawingSurface.TransformScale);
				}
				leadLineOffset = value;
			}
		}

		public virtual bool AutoResizeOfOffset
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return primitive.OffsetIsScaling;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// Works like AutoResize but for the primitive's offset: it multiplies on enabling
				// and divides on disabling, and skips scales of 1 and 0.
				if (AutoResizeOfOffset != value)
				{
					Backup();
					primitive.OffsetIsScaling = value;
					if (OwnerDrawingSurface != null)
					{
						double transformScale = OwnerDrawingSurface.TransformScale;
						if (transformScale != 1.0 && transformScale != 0.0)
						{
							if (value)
							{
								primitive.Offset.op_MultiplicationAssignment(transformScale);
							}
							else
							{
								primitive.Offset.op_DivisionAssignment(transformScale);
							}
						}
					}
					GC.KeepAlive(this);
				}
			}
		}

		public uint ExternalLinkID
		{
			get
			{
				return externalLinkID;
			}
			set
			{
				if (ExternalLinkID != value)
				{
					Backup();
					externalLinkID = value;
				}
			}
		}

		public uint LinkID
		{
			get
			{
				return linkID;
			}
			set
			{
				if (LinkID != value)
				{
					Backup();
					linkID = value;
					// The format is regenerated because it depends on the link ID.
					CreateStringFormat();
				}
			}
		}

		public virtual List<uint> ExternalLeadLineEntIDs
		{
			get
			{
				// Returns the list itself, not a copy; it is null until something assigns it.
				return externalLeadLineEntIDs;
			}
		}

		public virtual List<uint> LeadLineEntIDs
		{
			get
			{
				return leadLineEntIDs;
			}
		}

		public string get_OriginFormat(uint id)
		{
			// A per-ID override wins; otherwise the shared originFormat is returned, including
			// when originFormats is null.
			if (originFormats != null && originFormats.ContainsKey(id))
			{
				string result = originFormats[id];
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return originFormat;
		}
	}
}
