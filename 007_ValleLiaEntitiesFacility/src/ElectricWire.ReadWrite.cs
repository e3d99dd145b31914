/*
 * Saves and loads an electric wire's stored state as named entries, after the base entity's own
 * fields, with one key per value. Each collection becomes a count key plus keys that carry an
 * index, such as "GapSID.0" and "GapS.0". Read takes the count first and then fetches that many
 * indexed keys. Write takes its counts from the entries it actually emits, so a count always
 * matches its keys. Article mark items nest three ID-keyed tables of their own under the same
 * scheme. Manual hidden line ranges are written in one of two layouts picked by writer.Version,
 * and Read accepts both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 配線クラスです。
	/// </summary>
	public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
	{
		/// <summary>
		/// Fills this wire from the reader key by key, mirroring the key names in Write. The
		/// collections are appended to rather than replaced, so the wire is expected to start with
		/// empty collections.
		/// </summary>
		public override void Read( DictionaryReader reader )
		{
			// The base entity loads its own fields before the wire-specific keys are read.
			base.Read( reader );
			// PenColor
			reader.ReadInt16( "PenColor", ref this.penColor );
			// PenWidth
			reader.ReadInt16( "PenWidth", ref this.penWidth );
			// CGColor

			reader.ReadUInt32( "CGColor", ref this.cgColor );






			// Normal
			reader.ReadVector( "Normal", ref this.normal );
			// DisableAutoOffsetS
			reader.ReadBoolean( "DisableAutoOffsetS", ref this.disableAutoOffsetS );
			// DisableAutoOffsetE
			reader.ReadBoolean( "DisableAutoOffsetE", ref this.disableAutoOffsetE );
			// GapSCount
			int preCount = 0;
			// The count starts at 0 and each loop is a do-while guarded by 0 < count, so a zero or
			// negative count reads no entries. Each index i pairs an ID key with a value key: for
			// a count of 2, the keys read are GapSID.0, GapS.0, GapSID.1 and GapS.1.
			reader.ReadInt32( "GapSCount", ref preCount );
			int i = 0;
			if( 0 < preCount )
			{
				do
				{
					UInt32 pre_ID = 0;
					double pre_Value = 0;

					reader.ReadID( string.Format( "GapSID.{0}", i ), ref pre_ID );
					reader.ReadDouble( string.Format( "GapS.{0}", i ), ref pre_Value );

					// Gaps are stored under their ID, so the index in the key only pairs an ID
					// with its value and is not kept.
					this.gapSs.Add( pre_ID, pre_Value );
				}
				while( ++i < preCount );
			}
			// GapECount
			preCount = 0;
			// The end-side gaps use the same count-and-index pattern under GapE keys, with j as
			// the index.
			reader.ReadInt32( "GapECount", ref preCount );
			int j = 0;
			if( 0 < preCount )
			{
				do
				{
					UInt32 pre_ID = 0;
					double pre_Value = 0;

					reader.ReadID( string.Format( "GapEID.{0}", j ), ref pre_ID );
					reader.ReadDouble( string.Format( "GapE.{0}", j ), ref pre_Value );

					this.gapEs.Add( pre_ID, pre_Value );
				}
				while( ++j < preCount );
			}

			// OmitMarkTypeS
			reader.ReadEnum<ElectricWireMark.Type>( "OmitMarkTypeS", ref this.omitMarkTypeS );
			// OmitMarkTypeE
			reader.ReadEnum<ElectricWireMark.Type>( "OmitMarkTypeE", ref this.omitMarkTypeE );
			// BaseFloorName
			reader.ReadString( "BaseFloorName", ref this.baseFloorName );
			// BendRadius
			reader.ReadDouble( "BendRadius", ref this.bendRadius );
			// IsCurve
			reader.ReadBoolean( "IsCurve", ref this.isCurve );

			// Point[]
			int preCount2 = 0;
			// Points are appended in index order, so Point.0 becomes the first point of pointArray
			// and the wire's point order survives a round trip.
			reader.ReadInt32( "Point.Count", ref preCount2 );
			int k = 0;
			if( 0 < preCount2 )
			{
				do
				{
					Point pre_Point = new Point();
					reader.ReadPoint( string.Format( "Point.{0}", k ), ref pre_Point );

					this.pointArray.Add( pre_Point );
				}
				while( ++k < preCount2 );
			}


			// ConstructDivisionID
			reader.ReadUInt32( "ConstructDivisionID", ref this.constructDivisionID );
			// ArticleMarkInfoID
			reader.ReadUInt32( "ArticleMarkInfoID", ref this.articleMarkInfoID );

			
			// The article mark detail is stored as four flat keys rather than as one nested
			// object.
			bool preEmptyPlumbing = false;
			string  preValuePowerLines = string.Empty;
			string  preValueEarthLines = string.Empty;
			string preSubscript = string.Empty;

			reader.ReadBoolean( "ArticleMarkEmptyPlumbing", ref preEmptyPlumbing );
			reader.ReadString( "ArticleMarkPowerLines", ref  preValuePowerLines );
			reader.ReadString( "ArticleMarkEarthLines", ref  preValueEarthLines );
			reader.ReadString( "ArticleMarkSubscript", ref preSubscript );

			this.articleMarkDetail.EmptyPlumbing = preEmptyPlumbing;
			// PowerLines and EarthLines are kept as text and turned back into Int16 arrays here,
			// the reverse of StringConvert.ToString in Write.
			this.articleMarkDetail.PowerLines = StringConvert.ToInt16Array( preValuePowerLines );
			this.articleMarkDetail.EarthLines = StringConvert.ToInt16Array( preValueEarthLines );
			this.articleMarkDetail.Subscript = preSubscript;

			// ArticleMarkCount
			int articleMarkItemCount = 0;

			reader.ReadInt32( "ArticleMarkCount", ref articleMarkItemCount );
			int m = 0;
			if( 0 < articleMarkItemCount )
			{
				do
				{
					// Each mark item is built fresh and filled through ref on its fields before it
					// is added to the list.
					ArticleMarkItem pre_ArticleMarkItem = new ArticleMarkItem();
					string fieldName = "";

					// ID
					fieldName = ".ID";

					// Keys are built by concatenation, so item 2 reads "ArticleMark2.ID" with no
					// dot between the name and the index.
					reader.ReadInt16( "ArticleMark" + m + fieldName , ref pre_ArticleMarkItem.ID );

					// Position
					fieldName = ".Position";

					reader.ReadDouble( "ArticleMark" + m + fieldName, ref pre_ArticleMarkItem.Position );

					// Reverse
					fieldName = ".Reverse";

					reader.ReadBoolean( "ArticleMark" + m + fieldName, ref pre_ArticleMarkItem.Reverse );

					// SubscriptReverse
					fieldName = ".SubscriptReverse";

					reader.ReadBoolean( "ArticleMark" + m + fieldName, ref pre_ArticleMarkItem.SubscriptReverse );

					// SubscriptAlignment
					fieldName = ".SubscriptAlignment";
					reader.ReadEnum<Alignment>( "ArticleMark" + m + fieldName, ref pre_ArticleMarkItem.SubscriptAlignment );


					// Scales[]

					int preCount4 = 0;
					fieldName = ".ScalesCount";
					reader.ReadInt32( "ArticleMark" + m + fieldName, ref preCount4 );
					
					
					// The table is created even when the count is 0, so an item loaded here never
					// has a null Scales, although Write allows null.
					pre_ArticleMarkItem.Scales = new Dictionary<UInt32, double>();
					int i2 = 0;

					if( 0 < preCount4 )
					{
						do
						{
							UInt32 preScaleID = 0;
							// The scale starts at 1 before the read, unlike the other values in
							// this method, which start at 0.
							double preScaleValue = 1;

							// The index follows the table name with no dot, as in
							// "ArticleMark0.Scales1.ID" and "ArticleMark0.Scales1.Scale".
							reader.ReadID( "ArticleMark" + m + ".Scales" + i2 + ".ID", ref preScaleID );
							reader.ReadDouble( "ArticleMark" + m + ".Scales" + i2 + ".Scale", ref preScaleValue );

							// Dictionary.Add throws ArgumentException if the same scale ID appears
							// twice for one item.
							pre_ArticleMarkItem.Scales.Add( preScaleID, preScaleValue );
						}
						while( ++i2 < preCount4 );
					}



					// SubscriptScales[]

					int preCount5 = 0;
					fieldName = ".SubscriptScalesCount";
					reader.ReadInt32( "ArticleMark" + m + fieldName, ref preCount5 );

					
					// SubscriptScales follows the same rules as Scales: it is always created, its
					// values start at 1, and its keys read as "ArticleMark0.SubscriptScales1.ID".
					pre_ArticleMarkItem.SubscriptScales = new Dictionary<UInt32, double>();
					int i3 = 0;
					if( 0 < preCount5 )
					{
						do
						{
							UInt32 preScaleID = 0;
							double preScaleValue = 1;


							reader.ReadID( "ArticleMark" + m + ".SubscriptScales" + i3 + ".ID", ref preScaleID );
							reader.ReadDouble( "ArticleMark" + m + ".SubscriptScales" + i3 + ".Scale", ref preScaleValue );


							pre_ArticleMarkItem.SubscriptScales.Add( preScaleID, preScaleValue );
						}
						while( ++i3 < preCount5 );
					}



					// SubscriptOffsets[]
					int preCount6 = 0;
					fieldName = ".SubscriptOffsetsCount";
					reader.ReadInt32( "ArticleMark" + m + fieldName, ref preCount6 );

					// The offsets table maps IDs to points, and each point starts as Point.Empty
					// before it is read.
					pre_ArticleMarkItem.SubscriptOffsets = new Dictionary<UInt32, Point>();
					int i4 = 0;

					if( 0 < preCount6 )
					{
						do
						{
							UInt32 pre_OffsetID = 0;
							Point pre_OffsetValue = Point.Empty; 


							reader.ReadID( "ArticleMark" + m + ".SubscriptOffsets" + i4 + ".ID", ref pre_OffsetID );
							reader.ReadPoint( "ArticleMark" + m + ".SubscriptOffsets" + i4 + ".Offset", ref pre_OffsetValue );

							pre_ArticleMarkItem.SubscriptOffsets.Add( pre_OffsetID, pre_OffsetValue );
						}
						while( ++i4 < preCount6 );
					}


					// Items are appended in index order, so the m in an item's keys is its
					// position in articleMarkItems, which Write uses again as p.
					this.articleMarkItems.Add( pre_ArticleMarkItem );
				}
				while( ++m < articleMarkItemCount );
			}



			// ArticleMarkBackground
			reader.ReadBoolean( "ArticleMarkBackground", ref this.articleMarkBackground );
			// ArticleMarkSubscriptBackground
			reader.ReadBoolean( "ArticleMarkSubscriptBackground", ref this.articleMarkSubscriptBackground );
			// SubscriptAngleMode
			reader.ReadEnum<ElectricWire.SubscriptAngleMode>( "SubscriptAngleMode", ref this.subscriptAngleMode );

			// AutoHiddenLineTargetCount
			int valueCount = 0;
			// The auto hidden line targets are a plain sequence of IDs stored under
			// "AutoHiddenLineTarget.i".
			reader.ReadInt32( "AutoHiddenLineTargetCount", ref valueCount );
			int i6 = 0;
			if( 0 < valueCount )
			{
				do
				{
					UInt32 previewValue = 0;
					// AutoHiddenLineTarget
					reader.ReadUInt32( string.Format( "AutoHiddenLineTarget.{0}", i6 ), ref previewValue );

					this.autoHiddenLineTargets.Add( previewValue );
				}
				while( ++i6 < valueCount );
			}

			// AutoHiddenLineDiffItemCount
			valueCount = 0;
			reader.ReadInt32( "AutoHiddenLineDiffItemCount", ref valueCount );
			i6 = 0;
			if( 0 < valueCount )
			{
				do
				{
					// Each diff entry has seven fields under keys such as
					// "AutoHiddenLineDiffItem0.ViewportID", with no dot before the index.
					AutoHiddenLineDiffItem diffItem = new AutoHiddenLineDiffItem();

					// ID
					reader.ReadInt16( string.Format( "AutoHiddenLineDiffItem{0}.ID", i6 ), ref diffItem.ID );
					// ViewportID
					reader.ReadUInt32( string.Format( "AutoHiddenLineDiffItem{0}.ViewportID", i6 ), ref diffItem.ViewportID );
					// EntityID
					reader.ReadUInt32( string.Format( "AutoHiddenLineDiffItem{0}.EntityID", i6 ), ref diffItem.EntityID );
					// LineNo
					reader.ReadInt32( string.Format( "AutoHiddenLineDiffItem{0}.LineNo", i6 ), ref diffItem.LineNo );
					// OtherLineNo
					reader.ReadInt32( string.Format( "AutoHiddenLineDiffItem{0}.OtherLineNo", i6 ), ref diffItem.OtherLineNo );
					// OtherID
					reader.ReadInt16( string.Format( "AutoHiddenLineDiffItem{0}.OtherID", i6 ), ref diffItem.OtherID );
					// Exchange
					reader.ReadBoolean( string.Format( "AutoHiddenLineDiffItem{0}.Exchange", i6 ), ref diffItem.Exchange );

					// Entries are stored under their own ID, not under the index i6. The position
					// in the file therefore is not kept, and a later entry with the same ID takes
					// the slot of an earlier one.
					this.autoHiddenLineDiffItems[ diffItem.ID ] = diffItem;
				}
				while( ++i6 < valueCount );
			}

			// ManualHiddenLineRangeCount
			valueCount = 0;
			reader.ReadInt32( "ManualHiddenLineRangeCount", ref valueCount );
			int index = 0;
			if( 0 < valueCount )
			{
				do
				{
					// Each range loads its geometry (normal, vector, center, width and height) and
					// its mark type, then its viewport assignment.
					ManualHiddenLineItem mhlItem = new ManualHiddenLineItem();

					// ID
					reader.ReadInt16( string.Format( "ManualHiddenLineRange{0}.ID", index ), ref mhlItem.ID );

					// Normal
					reader.ReadVector( string.Format( "ManualHiddenLineRange{0}.Normal", index ), ref mhlItem.Range.Normal );
					// Vector
					reader.ReadVector( string.Format( "ManualHiddenLineRange{0}.Vector", index ), ref mhlItem.Range.Vector );
					// Center
					reader.ReadPoint( string.Format( "ManualHiddenLineRange{0}.Point", index ), ref mhlItem.Range.Center );
					// Width
					reader.ReadDouble( string.Format( "ManualHiddenLineRange{0}.Width", index ), ref mhlItem.Range.Width );
					// Height
					reader.ReadDouble( string.Format( "ManualHiddenLineRange{0}.Height", index ), ref mhlItem.Range.Height );
					// MarkType
					reader.ReadEnum<ElectricWireMark.Type>( string.Format( "ManualHiddenLineRange{0}.MarkType", index ), ref mhlItem.MarkType );

					// IsAllViewport
					if( reader.ReadBoolean( string.Format( "ManualHiddenLineRange{0}.IsAllViewport", index ), ref mhlItem.IsAllViewport ) )
					{
						// ViewportID
						mhlItem.ViewportIDs = new UInt32Collection();

						int preCount3 = 0;
						// The count key is "ManualHiddenLineRange0.ViewportID.Count", and each
						// element key is "ManualHiddenLineRange0.ViewportID0",
						// "ManualHiddenLineRange0.ViewportID1" and so on.
						reader.ReadInt32( "ManualHiddenLineRange" + index + ".ViewportID.Count", ref preCount3 );
						int i5 = 0;
						if( 0 < preCount3 )
						{
							do
							{
								UInt32 preViewportID = 0;
								reader.ReadUInt32( string.Format( "ManualHiddenLineRange{0}.ViewportID{1}", index, i5 ), ref preViewportID );
								mhlItem.ViewportIDs.Add( preViewportID );
							}
							while( ++i5 < preCount3 );
						}
					}
					else
					{
						// In the single-viewport branch the flag is forced to false, so the range
						// always ends up with exactly one viewport ID.
						mhlItem.IsAllViewport = false;
						
						mhlItem.ViewportIDs = new UInt32Collection();
						UInt32 preViewportID = 0;
						reader.ReadUInt32( string.Format( "ManualHiddenLineRange{0}.ViewportID", index ), ref preViewportID );
						mhlItem.ViewportIDs.Add( preViewportID );
					}

					// Ranges are keyed by their own ID, as with the diff entries, so the index
					// only links the keys of one range.
					this.manualHiddenLineRanges[ mhlItem.ID ] = mhlItem;
				}
				while( ++index < valueCount );
			}


			// BoardName
			reader.ReadString( "BoardName", ref this.boardName );
			// BoardNameS
			reader.ReadString( "BoardNameS", ref this.boardNameS );
			// BoardNameE
			reader.ReadString( "BoardNameE", ref this.boardNameE );
			// CircuitType
			reader.ReadEnum<ElectricCircuitType>( "CircuitType", ref this.circuitType );
			// CircuitNumberName
			reader.ReadString( "CircuitNumberName", ref this.circuitNumberName );
			// CircuitNumberSubScript
			reader.ReadString( "CircuitNumberSubScript", ref this.circuitNumberSubScript );
			// CircuitNumberSubScript2
			reader.ReadString( "CircuitNumberSubScript2", ref this.circuitNumberSubScript2 );
			// CircuitNumberSubScript3
			reader.ReadString( "CircuitNumberSubScript3", ref this.circuitNumberSubScript3 );
			// Keeps this object reachable until the end of Read. It writes no data.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes every field Read expects under the same key names. Count keys may come after
		/// their entries because entries are looked up by name.
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			// The base entity writes its own keys first, matching the order in Read.
			base.Write( writer );
			// PenColor
			writer.WriteInt16( "PenColor", this.penColor );
			// PenWidth
			writer.WriteInt16( "PenWidth", this.penWidth );
			// CGColor
			writer.WriteUInt32( "CGColor", this.cgColor );





			// Normal
			writer.WriteVector("Normal", this.normal);
			// DisableAutoOffsetS
			writer.WriteBoolean("DisableAutoOffsetS", this.disableAutoOffsetS);
			// DisableAutoOffsetE
			writer.WriteBoolean("DisableAutoOffsetE", this.disableAutoOffsetE);
			// GapSCount
			int i = 0;
			// The dictionary order gives the indices, and the count is written after the loop from
			// i, so it equals the number of ID and value pairs written. Three gaps give GapSID.0
			// to GapSID.2 and GapSCount 3.
			foreach(UInt32 pre_ID in this.gapSs.Keys)
			{
				writer.WriteID(string.Format("GapSID.{0}", i), pre_ID);
				writer.WriteDouble(string.Format("GapS.{0}", i), this.gapSs[pre_ID]);
				i++;
			}
			writer.WriteInt32("GapSCount", i);
			// GapECount
			int j = 0;
			// End-side gaps use the same scheme under GapE keys, with j as the index.
			foreach(UInt32 pre_ID in this.gapEs.Keys)
			{
				writer.WriteID(string.Format("GapEID.{0}", j), pre_ID);
				writer.WriteDouble(string.Format("GapE.{0}", j), this.gapEs[pre_ID]);
				j++;
			}
			writer.WriteInt32("GapECount", j);

			// OmitMarkTypeS
			writer.WriteEnum<ElectricWireMark.Type>("OmitMarkTypeS", this.omitMarkTypeS);
			// OmitMarkTypeE
			writer.WriteEnum<ElectricWireMark.Type>("OmitMarkTypeE", this.omitMarkTypeE);
			// BaseFloorName
			writer.WriteString( "BaseFloorName", this.baseFloorName );
			// BendRadius
			writer.WriteDouble( "BendRadius", this.bendRadius );
			// IsCurve
			writer.WriteBoolean( "IsCurve", this.isCurve );
			// Point[]
			writer.WriteInt32("Point.Count", this.pointArray.Count);
			// Unlike the gaps, the point count is written first from pointArray.Count. The guarded
			// do-while then writes Point.0 upward in list order.
			int m = 0;

			if( 0 < this.pointArray.Count )
			{
				do
				{
					Point pre_Point = this.pointArray[m];
					writer.WritePoint( string.Format( "Point.{0}", m ), pre_Point );
				}
				while( ++m < this.pointArray.Count );
			}


			// ConstructDivisionID
			writer.WriteUInt32( "ConstructDivisionID", this.constructDivisionID );
			// ArticleMarkInfoID
			writer.WriteUInt32( "ArticleMarkInfoID", this.articleMarkInfoID );

			// ArticleMarkEmptyPlumbing
			writer.WriteBoolean( "ArticleMarkEmptyPlumbing", this.articleMarkDetail.EmptyPlumbing );

			// ArticleMarkPowerLines
			writer.WriteString( "ArticleMarkPowerLines", StringConvert.ToString( this.articleMarkDetail.PowerLines ) );

			// ArticleMarkEarthLines
			writer.WriteString( "ArticleMarkEarthLines", StringConvert.ToString( this.articleMarkDetail.EarthLines ) );

			// ArticleMarkSubscript
			writer.WriteString( "ArticleMarkSubscript", this.articleMarkDetail.Subscript );


			// ArticleMarkCount

			int preCount1 = articleMarkItems.Count;
			// Every mark item is written, so ArticleMarkCount equals the list count and item p
			// uses "ArticleMark" + p as its key prefix.
			writer.WriteInt32( "ArticleMarkCount", preCount1 );

			int p = 0;
			if( 0 < preCount1 )
			{
				do
				{
					ArticleMarkItem pre_ArticleMarkItem = articleMarkItems[p];

					// ID
					Int16 pre_ID = pre_ArticleMarkItem.ID;
					writer.WriteInt16( "ArticleMark" + p + ".ID", pre_ID );

					// Position
					double pre_Position = pre_ArticleMarkItem.Position;
					writer.WriteDouble( "ArticleMark" + p + ".Position", pre_Position );

					// Reverse
					bool preReverse = pre_ArticleMarkItem.Reverse;
					writer.WriteBoolean( "ArticleMark" + p + ".Reverse", preReverse );

					// SubscriptReverse
					bool preSubscriptReverse = pre_ArticleMarkItem.SubscriptReverse;
					writer.WriteBoolean( "ArticleMark" + p + ".SubscriptReverse", preSubscriptReverse );

					// SubscriptAlignment
					Alignment preSubscriptAlignment = pre_ArticleMarkItem.SubscriptAlignment;
					writer.WriteEnum<Alignment>( "ArticleMark" + p + ".SubscriptAlignment", preSubscriptAlignment );

					// Scales[]
					Dictionary<UInt32 , double> preValueDictionary = pre_ArticleMarkItem.Scales;
					// A null Scales writes neither entries nor a ScalesCount key, so the key is
					// absent for that item when it is read back.
					if( preValueDictionary != null )
					{
						int q = 0;
						foreach( UInt32 preScaleID in preValueDictionary.Keys )
						{
							writer.WriteID( "ArticleMark" + p + ".Scales" + q + ".ID", preScaleID );
							// The cast refers to the same dictionary as preValueDictionary, so
							// each value is looked up by the key being enumerated.
							writer.WriteDouble( "ArticleMark" + p + ".Scales" + q + ".Scale", ( ( Dictionary<UInt32 , double> )pre_ArticleMarkItem.Scales )[preScaleID] );

							++q;
						}

						// The count is taken from q after the loop, so it equals the number of ID
						// and scale pairs written.
						writer.WriteInt32( "ArticleMark" + p + ".ScalesCount", q );
					}


					// SubscriptScales[]
					Dictionary<UInt32 , double> preValueDictionary2 = pre_ArticleMarkItem.SubscriptScales;

					// SubscriptScales is written the same way as Scales, including skipping
					// everything when it is null.
					if( preValueDictionary2 != null )
					{
						int r = 0;
						foreach( UInt32 preScaleID in preValueDictionary2.Keys )
						{
							writer.WriteID( "ArticleMark" + p + ".SubscriptScales" + r + ".ID", preScaleID );
							writer.WriteDouble( "ArticleMark" + p + ".SubscriptScales" + r + ".Scale", ( ( Dictionary<UInt32 , double> )pre_ArticleMarkItem.SubscriptScales )[preScaleID] );

							++r;
						}

						writer.WriteInt32( "ArticleMark" + p + ".SubscriptScalesCount", r );
					}


					// SubscriptOffsets[]
					Dictionary<UInt32, Point> preValueDictionary3 = pre_ArticleMarkItem.SubscriptOffsets;

					// SubscriptOffsets is written the same way too, with a point in place of a
					// scale for each ID.
					if( preValueDictionary3 != null )
					{
						int s = 0;
						foreach( UInt32 pre_OffsetID in preValueDictionary3.Keys )
						{
							// OffsetValueはarticleMarkItemsから取ってくるようになった。
							Point pre_OffsetValue = ( ( Dictionary<UInt32, Point> )pre_ArticleMarkItem.SubscriptOffsets )[pre_OffsetID];

							writer.WriteID( "ArticleMark" + p + ".SubscriptOffsets" + s + ".ID", pre_OffsetID );
							writer.WritePoint( "ArticleMark" + p + ".SubscriptOffsets" + s + ".Offset", pre_OffsetValue );

							++s;
						}

						writer.WriteInt32( "ArticleMark" + p + ".SubscriptOffsetsCount", s );
					}
				}
				while( ++p < preCount1 );
			}


			// ArticleMarkBackground
			writer.WriteBoolean( "ArticleMarkBackground", this.articleMarkBackground );
			// ArticleMarkSubscriptBackground
			writer.WriteBoolean( "ArticleMarkSubscriptBackground", this.articleMarkSubscriptBackground );
			// SubscriptAngleMode
			writer.WriteEnum<ElectricWire.SubscriptAngleMode>( "SubscriptAngleMode", this.subscriptAngleMode );

			// AutoHiddenLineTargetCount
			writer.WriteInt32( "AutoHiddenLineTargetCount", this.autoHiddenLineTargets.Count );
			int i2 = 0;
			foreach( UInt32 preview in this.autoHiddenLineTargets )
			{
				writer.WriteUInt32( string.Format( "AutoHiddenLineTarget.{0}", i2 ), preview );
				++i2;
			}
			// AutoHiddenLineDiffItemCount
			writer.WriteInt32( "AutoHiddenLineDiffItemCount", this.autoHiddenLineDiffItems.Count );
			int i3 = 0;
			// The index i3 is the position in the key enumeration, not the entry's ID. The ID is
			// written as a field of its own, and Read stores the entry by that field.
			foreach( Int16 id in this.autoHiddenLineDiffItems.Keys )
			{
				AutoHiddenLineDiffItem diffItem = this.autoHiddenLineDiffItems[id];

				// ID
				writer.WriteInt16( string.Format( "AutoHiddenLineDiffItem{0}.ID", i3 ), diffItem.ID );
				// ViewportID
				writer.WriteUInt32( string.Format( "AutoHiddenLineDiffItem{0}.ViewportID", i3 ), diffItem.ViewportID );
				// EntityID
				writer.WriteUInt32( string.Format( "AutoHiddenLineDiffItem{0}.EntityID", i3 ), diffItem.EntityID );
				// LineNo
				writer.WriteInt32( string.Format( "AutoHiddenLineDiffItem{0}.LineNo", i3 ), diffItem.LineNo );
				// OtherLineNo
				writer.WriteInt32( string.Format( "AutoHiddenLineDiffItem{0}.OtherLineNo", i3 ), diffItem.OtherLineNo );
				// OtherID
				writer.WriteInt16( string.Format( "AutoHiddenLineDiffItem{0}.OtherID", i3 ), diffItem.OtherID );
				// Exchange
				writer.WriteBoolean( string.Format( "AutoHiddenLineDiffItem{0}.Exchange", i3 ), diffItem.Exchange );
				++i3;
			}

			
			// iMhl counts only the ranges actually written, so the indices stay contiguous even
			// when ranges are skipped.
			int iMhl = 0;
			foreach( Int16 id in this.manualHiddenLineRanges.Keys )
			{
				ManualHiddenLineItem mhlItem = this.manualHiddenLineRanges[id];

				// A writer whose Version is non-zero and below 0x07010000 gets the older layout,
				// with one ViewportID key and no IsAllViewport or count keys. A Version of 0 takes
				// the newer layout.
				if( writer.Version < 0x07010000u && writer.Version != 0 )
				{
					if( mhlItem.IsAllViewport == false )
					{
						// The older layout can hold only a range tied to exactly one viewport. Any
						// range marked for all viewports, or with several IDs, is left out of the
						// output.
						if( mhlItem.ViewportIDs.Count == 1 )
						{
							// ID
							writer.WriteInt16( string.Format( "ManualHiddenLineRange{0}.ID", iMhl ), mhlItem.ID );

							// ViewportID
							writer.WriteUInt32( string.Format( "ManualHiddenLineRange{0}.ViewportID", iMhl ), ( mhlItem.ViewportIDs as UInt32Collection ).First() );

							// Normal
							writer.WriteVector( string.Format( "ManualHiddenLineRange{0}.Normal", iMhl ), mhlItem.Range.Normal );
							// Vector
							writer.WriteVector( string.Format( "ManualHiddenLineRange{0}.Vector", iMhl ), mhlItem.Range.Vector );
							// Center
							writer.WritePoint( string.Format( "ManualHiddenLineRange{0}.Point", iMhl ), mhlItem.Range.Center );
							// Width
							writer.WriteDouble( string.Format( "ManualHiddenLineRange{0}.Width", iMhl ), mhlItem.Range.Width );
							// Height
							writer.WriteDouble( string.Format( "ManualHiddenLineRange{0}.Height", iMhl ), mhlItem.Range.Height );
							// MarkType
							writer.WriteEnum<ElectricWireMark.Type>( string.Format( "ManualHiddenLineRange{0}.MarkType", iMhl ), mhlItem.MarkType );

							// For example, with three ranges (one for all viewports, one with two
							// IDs and one with a single ID), the older layout writes only the last
							// one, as index 0, and the count becomes 1.
							++iMhl;
						}
					}
				}
				else
				{
					// ID
					writer.WriteInt16( string.Format( "ManualHiddenLineRange{0}.ID", iMhl ), mhlItem.ID );

					// Normal
					writer.WriteVector( string.Format( "ManualHiddenLineRange{0}.Normal", iMhl ), mhlItem.Range.Normal );
					// Vector
					writer.WriteVector( string.Format( "ManualHiddenLineRange{0}.Vector", iMhl ), mhlItem.Range.Vector );
					// Center
					writer.WritePoint( string.Format( "ManualHiddenLineRange{0}.Point", iMhl ), mhlItem.Range.Center );
					// Width
					writer.WriteDouble( string.Format( "ManualHiddenLineRange{0}.Width", iMhl ), mhlItem.Range.Width );
					// Height
					writer.WriteDouble( string.Format( "ManualHiddenLineRange{0}.Height", iMhl ), mhlItem.Range.Height );
					// MarkType
					writer.WriteEnum<ElectricWireMark.Type>( string.Format( "ManualHiddenLineRange{0}.MarkType", iMhl ), mhlItem.MarkType );

					// IsAllViewport
					writer.WriteBoolean( string.Format( "ManualHiddenLineRange{0}.IsAllViewport", iMhl ), mhlItem.IsAllViewport );

					// ViewportID
					UInt32Collection viewportIDs = mhlItem.ViewportIDs as UInt32Collection;
					// The viewport count is written before its elements, and k gives the element
					// suffix, as in "ManualHiddenLineRange0.ViewportID0".
					writer.WriteInt32( "ManualHiddenLineRange" + iMhl + ".ViewportID.Count", viewportIDs.Count );
					int k = 0;
					foreach( UInt32 viewportID in viewportIDs )
					{
						writer.WriteUInt32( string.Format( "ManualHiddenLineRange{0}.ViewportID{1}", iMhl, k ), viewportID );
						++k;
					}
					++iMhl;
				}
			}

			// The range count is written after the loop from iMhl, so it matches the ranges
			// actually emitted, not the size of manualHiddenLineRanges.
			writer.WriteInt32("ManualHiddenLineRangeCount", iMhl);

			// BoardName
			writer.WriteString("BoardName", this.boardName);
			// BoardNameS
			writer.WriteString("BoardNameS", this.boardNameS);
			// BoardNameE
			writer.WriteString("BoardNameE", this.boardNameE);
			// CircuitType
			writer.WriteEnum<ElectricCircuitType>("CircuitType", this.circuitType);
			// CircuitNumberName
			writer.WriteString("CircuitNumberName", this.circuitNumberName);
			// CircuitNumberSubScript
			writer.WriteString("CircuitNumberSubScript", this.circuitNumberSubScript);
			// CircuitNumberSubScript2
			writer.WriteString("CircuitNumberSubScript2", this.circuitNumberSubScript2);
			// CircuitNumberSubScript3
			writer.WriteString("CircuitNumberSubScript3", this.circuitNumberSubScript3);

            // Keeps this object reachable until the end of Write. It adds no keys.
            GC.KeepAlive(this);
        }
	}
}
