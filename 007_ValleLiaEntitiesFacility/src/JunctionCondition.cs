/*
 * Describes a joint by connection type, insert type, material and size category, and checks
 * whether it can join a connection port (a ChainedItem). It also compares joints, copies them to
 * and from JunctionConditionInfo, and saves and loads them under a key prefix. CanConnect and
 * Equals compare connection types through ConnectTypeNameWithoutModify, which removes the flange
 * numbering through Application.PartAttributeJudgeTable.
 */
using System;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using static ValleLia.Application;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// Holds four string fields, and any of them may be null or empty; CanConnect treats an empty
	/// field on either side as matching anything.
	/// </summary>
	[Serializable()]
	public class JunctionCondition
	{
		/// <summary>
		/// 継手接続タイプ
		/// </summary>
		public String ConnectTypeName;

		/// <summary>
		/// 継手挿口タイプ
		/// </summary>
		public String InsertTypeName;

		/// <summary>
		/// 継手材料タイプ
		/// </summary>
		public String PipeTypeName;

		/// <summary>
		/// 継手Φサイズ区分
		/// </summary>
		public String SizeCategory;

		public JunctionCondition()
		{
		}

		public String ConnectTypeNameWithoutModify
		{
			get
			{
				// A null or empty name is returned as it is, without going to the judge table.
				String rc = this.ConnectTypeName;

				if(String.IsNullOrEmpty(rc))
				{
					return rc;
				}

				//	荷造りフランジ対応番号 0,1,2 分  を取り除く
				rc = Application.PartAttributeJudgeTable.GetConnectTypeNameWithoutPackingModify(rc);
        
				//	キャンバスフランジ対応番号 100,200 分 を取り除く
				rc = Application.PartAttributeJudgeTable.GetConnectTypeNameWithoutCanvasModify(rc);

				return(rc); 
			}
		}

		/// <summary>
		/// Copies the four field values; a null source throws NullReferenceException.
		/// </summary>
		public void Copy(JunctionCondition source)
		{
			ConnectTypeName = source.ConnectTypeName;
			InsertTypeName = source.InsertTypeName;
			PipeTypeName =source.PipeTypeName;
			SizeCategory = source.SizeCategory;
		}

		/// <summary>
		/// Uses the same key suffixes that Write produces, so a condition written under a key reads
		/// back under that key.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			reader.ReadString(key + ".Connect", ref this.ConnectTypeName);
			reader.ReadString(key + ".Insert", ref this.InsertTypeName);
			reader.ReadString(key + ".Pipe", ref this.PipeTypeName);
			reader.ReadString(key + ".Size", ref this.SizeCategory);
		}

		public void Write(DictionaryWriter writer, string key)
		{
			string size, material, insert, connect;

			connect = this.ConnectTypeName;
			writer.WriteString(key + ".Connect", connect);
			insert = this.InsertTypeName;
			writer.WriteString(key + ".Insert", insert);
			material = this.PipeTypeName;
			writer.WriteString(key + ".Pipe", material);
			size = this.SizeCategory;
			writer.WriteString(key + ".Size", size);
		}

		public bool CanConnect(ChainedItem item)
		{
			// The connection type is not compared when a circular-duct flange type meets a
			// spiral-duct port, or when both sides are rectangular-duct flange types.
			if(!(
					ChainedItem.IsCircleDuctFlangeConnectType(this.ConnectTypeName) &&
				item.IsSpiralDuctConnectType()
					)
			)
			{
				//	フランジ接合タイプでもスパイラルは異なるものとする
				if(!(
						ChainedItem.IsRectDuctFlangeConnectType(this.ConnectTypeName) &&
						item.IsRectDuctFlangeConnectType()
					)
				)
				{
					//	フランジ接合タイプでもスパイラルは異なるものとする
					if(!String.IsNullOrEmpty(this.ConnectTypeName) && !String.IsNullOrEmpty(item.ConnectTypeName))
					{
						// The names are compared after the flange numbering is removed, so two
						// names that differ only in that numbering still match.
						if(this.ConnectTypeNameWithoutModify != item.ConnectTypeNameWithoutModify)
						{
							if(DrawingObject.Debug)
							{
								Message.Debug("継手検索表示", "\t\t×接合工法タイプ 不一致:" + "継手の接続口(" + item.No + ")=\"" + item.ConnectTypeName + "\"\t 管材=\"" + this.ConnectTypeName + "\"");
							}

							return(false);
						}
					}
				}
			}

			if(!String.IsNullOrEmpty(this.InsertTypeName) && !String.IsNullOrEmpty(item.InsertTypeName))
			{
				// When both insert types are set, they must differ, and equal values reject the
				// port.
				if(this.InsertTypeName == item.InsertTypeName)
				{
					if(DrawingObject.Debug)
					{
						Message.Debug("継手検索表示", "\t\t×接合凹凸タイプ 不一致:" + "継手の接続口(" + item.No + ")=\"" + item.InsertTypeName + "\"\t 管材=\"" + this.InsertTypeName + "\"");
					}

					return(false);
				}
			}

			if(!String.IsNullOrEmpty(this.PipeTypeName) && !String.IsNullOrEmpty(item.PipeTypeName))
			{
				// When both materials are set, they must be equal.
				if(this.PipeTypeName != item.PipeTypeName)
				{
					if(DrawingObject.Debug)
					{
						Message.Debug("継手検索表示", "\t\t×接合材料タイプ 不一致:" + "継手の接続口(" + item.No + ")=\"" + item.PipeTypeName + "\"\t 管材=\"" + this.PipeTypeName + "\"");
					}

					return(false);
				}
			}

			return(true);
		}

		public SizeType SizeType
		{
			get
			{
				return(Size.GetSizeType(this.SizeCategory));
			}
		}

#region	クラスの等価演算子オーバーロードを実行可能とするために必要

		public override bool Equals(object target)
		{
			JunctionCondition right = target as JunctionCondition;

			if(right != null)
			{
				// All four fields must match exactly. A null name and an empty name count as
				// different here, even though CanConnect treats both as empty.
				if(this.ConnectTypeName == right.ConnectTypeName)
				{
					if(	String.IsNullOrEmpty(this.ConnectTypeName) ||
						String.IsNullOrEmpty(right.ConnectTypeName) ||
						this.ConnectTypeNameWithoutModify == right.ConnectTypeNameWithoutModify
					)
					{
						if(	this.InsertTypeName == right.InsertTypeName && 
							this.PipeTypeName == right.PipeTypeName &&
							this.SizeCategory == right.SizeCategory
						)
						{
							return(true);
						}
					}
				}
			}

			return(false);
		}
#endregion

		public JunctionConditionInfo GetJunctionConditionInfo()
		{
			JunctionConditionInfo info = new JunctionConditionInfo();

			info.ConnectTypeName = this.ConnectTypeName;
			info.InsertTypeName  = this.InsertTypeName;
			info.PipeTypeName    = this.PipeTypeName;
			info.SizeCategory    = this.SizeCategory;

			return(info);
		}

		/// <summary>
		/// A null info returns false and leaves every field unchanged; otherwise all four fields
		/// are overwritten, nulls included.
		/// </summary>
		public bool SetJunctionConditionInfo(JunctionConditionInfo info)
		{
			if(info == null)
			{
				return(false);
			}

			this.ConnectTypeName = info.ConnectTypeName;
			this.InsertTypeName  = info.InsertTypeName;
			this.PipeTypeName    = info.PipeTypeName;
			this.SizeCategory    = info.SizeCategory;

			return(true);
		}
	}
}
