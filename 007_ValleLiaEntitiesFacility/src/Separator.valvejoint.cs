/*
 * Stores the valve joint systematic name and number, which start as empty and -1. The setters call
 * Backup only when the value actually changes. IsExistSystematicValue uses the same test as the
 * parameter and property code: a non-empty name and a number above 0.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	
	/// <summary>
	/// バルブジョイント系統名を保持するクラス
	/// </summary>
	public partial class Separator : DuctParts,
		IYFabricateListUpForValveJoint
	{
		
		/// <summary>
		/// Read resets both fields, and Write and Copy carry them over.
		/// </summary>
		private string systematicNameValveJoint;
		private short systematicNumValveJoint;
		
		public Separator()
		{
			systematicNameValveJoint = string.Empty;
			systematicNumValveJoint = -1;
		}
		
		
		#region IYFabricateListUpForValveJoint の実装
		
		public virtual string YSystematicNameForValveJoint {
			get {
				return systematicNameValveJoint;
			}
			set {
				// Setting an equal name makes no change and skips Backup.
				if (systematicNameValveJoint == value) {
					//値変更なし
					GC.KeepAlive(this);
				} else {
					Backup();
					systematicNameValveJoint = value;
				}
			}
		}
		
		public virtual short YSystematicNumberForValveJoint {
			get {
				return systematicNumValveJoint;
			}
			set {
				if (systematicNumValveJoint != value) {
					Backup();
					systematicNumValveJoint = value;
				}
			}
		}
		
		/// <summary>
		/// Both a non-empty name and a positive number are required; a number of 0 or -1 counts as
		/// unset.
		/// </summary>
		public virtual bool IsExistSystematicValue()
		{
			return (!string.IsNullOrEmpty(systematicNameValveJoint) && 0 < systematicNumValveJoint);
		}
		
		#endregion
		
	}
}
