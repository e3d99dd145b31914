/*
 * Records edits made on the design-symbol parts list's electric and lighting inputs. Each private
 * handler, once wired to a control's change event, reads the current value from a property of this
 * control or from lightPanel and passes it to Arg.SetPreviousValue under a fixed key, for the item
 * that GetPreviousItemID returns. No value is recorded while Arg is null or Arg.DataChangeing is
 * true, and the lighting handlers also need GetPartsItem to return an item. The two unit combo
 * handlers scale the shown load value by 1000 before recording. They keep the last selection in a
 * field so that a repeated notification is ignored. Dispose runs ReleaseResources before the base
 * cleanup.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using Image = System.Drawing.Image;


namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 選定している設計記号のパーツリスト用コントロール
	/// </summary>
	public partial class DesignSymbolCtrl : SpotPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		#region イベント
		/// <summary>
		/// Event data naming the source of a design-symbol copy: the dialog type and parts ID of
		/// the control copied from. Both are fixed at construction and can only be read afterwards.
		/// </summary>
		public class DesignSymbolCopyEventArgs : EventArgs
		{
			private PartsSheetFileTypes srcSymbolDlgType;
			private PartsID srcSymbolPartsID;
			public DesignSymbolCopyEventArgs(PartsSheetFileTypes srcSymbolDlgType, PartsID srcSymbolPartsID)
			{
				this.srcSymbolDlgType = srcSymbolDlgType;
				this.srcSymbolPartsID = srcSymbolPartsID;
			}

			/// <summary>
			/// コピー元であるコントロールのダイアログ型
			/// </summary>
			public PartsSheetFileTypes SrcSymbolDlgType
			{
				get { return srcSymbolDlgType; }
			}

			/// <summary>
			/// コピー元のID表現オブジェクト
			/// </summary>
			public PartsID SrcSymbolPartsID
			{
				get { return srcSymbolPartsID; }
			}
		}

		/// <summary>
		/// Handler shape for events that carry a DesignSymbolCopyEventArgs.
		/// </summary>
		public delegate void DesignSymbolCopyEventHandler(object sender, DesignSymbolCopyEventArgs e);

		private delegate void SetIconInvoker(PartsItem item, Image image);
		#endregion

		#region イベント(Private)
		/// <summary>
		/// 吹き出しマーク-吹き出しを描画する/引き出し線を描画するのラジオボタンがチェックされた時に走る処理
		/// </summary>
		private void RadioButtonDiffuserMarkIsBalloonOrSuction_CheckedChanged(object sender, EventArgs e)
		{
			// Guard shared by the handlers below: nothing is recorded when there is no Arg, or
			// while Arg.DataChangeing is set.
			if (Arg != null && !Arg.DataChangeing)
			{
				// The two radio settings fold into one code from 0 to 3. Balloon gives base 0 and
				// the other choice gives 2, and a cleared DiffuserMarkDrawMarkFlag adds 1. For
				// example, balloon without the flag gives 1, and the other choice with the flag
				// gives 2.
				int i = (DiffuserMarkIsBalloon) ? 0 : 2;
				int type = (DiffuserMarkDrawMarkFlag) ? i : i + 1;
				Arg.SetPreviousValue(GetPreviousItemID(), "DiffuserMarkType", type.ToString());
			}
			// Keeps this control reachable by the garbage collector until the handler has
			// finished; every handler in this class ends with this call.
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 吹き出しマーク-排出するの向きを入力するテキストボックスの値が変化した時に走る処理
		/// </summary>
		private void ValueBoxDiffuserMarkAirDirection_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				// The direction goes through int to DesignSymbolAirDirection, so the stored text
				// is the enum member's name and not the raw number.
				int type = (int)DiffuserMarkAirDirection;
				Arg.SetPreviousValue(GetPreviousItemID(), "DiffuserMarkAirDirection", ((DesignSymbolAirDirection)type).ToString());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 外部表示用プロパティ：照明柱の入力補正側に値が入力された時に走る処理
		/// </summary>
		private void ValueBoxElExtraLength_ValueChanged(object sender, EventArgs e)
        {
			if (Arg != null && !Arg.DataChangeing)
			{
				Arg.SetPreviousValue(GetPreviousItemID(), "ElExtraLength", this.ElExtraLength.ToString());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 定格消費電力値が変更された時に走る処理
		/// </summary>
		private void ValueBoxElLoadCapacityKW_ValueChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				Arg.SetPreviousValue(GetPreviousItemID(), "ElLoadCapacityKW", this.ElLoadCapacityKW.ToString());
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 定格消費電力：使用区分値が変更された時に走る処理
		/// </summary>
		private void FlatComboBoxUseElLoadCapacityW_SelectedChanged(object sender, EventArgs e)
		{
			//患者用モニタをダブルクリックしたときのコンボボックス値変更でエラーが発生するので、変更がなければ飛ばす
			if (flatComboBoxUseElLoadCapacityW_Selected == flatComboBoxUseElLoadCapacityW.Selected)
			{
				GC.KeepAlive(this);
				return;
			}
			// A previous selection of -1 means no choice has been seen yet, so the first real
			// selection leaves the value unscaled.
			if (flatComboBoxUseElLoadCapacityW_Selected != -1)
			{
				if (UseElLoadCapacityW)
				{
					// Selecting watts turns the kilowatt figure into watts: 1.5 becomes 1500.0.
					valueBoxElLoadCapacityKW.ValueDouble = valueBoxElLoadCapacityKW.ValueDouble * 1000.0;
				}
				else
				{
					// Selecting the other unit divides by 1000, so 1500.0 becomes 1.5.
					valueBoxElLoadCapacityKW.ValueDouble = valueBoxElLoadCapacityKW.ValueDouble * 1.0 / 1000.0;
				}
			}

			if (Arg != null && !Arg.DataChangeing)
			{
				Arg.SetPreviousValue(GetPreviousItemID(), "UseElLoadCapacityW", this.UseElLoadCapacityW.ToString());
			}
			// The cached selection is updated last, after the rescale and the record, so the check
			// at the top compares against the choice this handler last acted on.
			flatComboBoxUseElLoadCapacityW_Selected = flatComboBoxUseElLoadCapacityW.Selected;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 定格皮相電力値が変更された時に走る処理
		/// </summary>
		private void ValueBoxElLoadCapacityVA_ValueChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				Arg.SetPreviousValue(GetPreviousItemID(), "ElLoadCapacityVA", this.ElLoadCapacityVA.ToString());
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 定格皮相電力：使用区分値が変更された時に走る処理
		/// </summary>
		private void FlatComboBoxUseElLoadCapacityKVA_SelectedChanged(object sender, EventArgs e)
		{
			//患者用モニタをダブルクリックしたときのコンボボックス値変更でエラーが発生するので、変更がなければ飛ばす
			if (flatComboBoxUseElLoadCapacityKVA_Selected == flatComboBoxUseElLoadCapacityKVA.Selected)
			{
				GC.KeepAlive(this);
				return;
			}
			// Same first-selection rule as the watt combo: with no earlier selection the value is
			// left unscaled.
			if (flatComboBoxUseElLoadCapacityKVA_Selected != -1)
			{
				if (UseElLoadCapacityKVA)
				{
					// The direction here is reversed. Selecting the kVA unit divides the shown
					// value, so 2500.0 becomes 2.5, and clearing it multiplies by 1000.
					valueBoxElLoadCapacityVA.ValueDouble = valueBoxElLoadCapacityVA.ValueDouble * 1.0 / 1000.0;
				}
				else
				{
					valueBoxElLoadCapacityVA.ValueDouble = valueBoxElLoadCapacityVA.ValueDouble * 1000.0;
				}
			}

			if (Arg != null && !Arg.DataChangeing)
			{
				Arg.SetPreviousValue(GetPreviousItemID(), "UseElLoadCapacityKVA", this.UseElLoadCapacityKVA.ToString());
			}
			// Remember the selection just acted on, for the next notification's unchanged check.
			flatComboBoxUseElLoadCapacityKVA_Selected = flatComboBoxUseElLoadCapacityKVA.Selected;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 定格周波数値が変更された時に走る処理
		/// </summary>
		private void ValueBoxElPhase_ValueChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				// ElPhase is passed as it is, without ToString, unlike the numeric values around
				// it; ElConstructionSection and ElStartMethod below are passed the same way.
				Arg.SetPreviousValue(GetPreviousItemID(), "ElPhase", this.ElPhase);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 定格電圧値が変更された時に走る処理
		/// </summary>
		private void ValueBoxElVoltage_ValueChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				Arg.SetPreviousValue(GetPreviousItemID(), "ElVoltage", this.ElVoltage.ToString());
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 定格電流値が変更された時に走る処理
		/// </summary>
		private void ValueBoxElOpeRatedCurrent_ValueChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				Arg.SetPreviousValue(GetPreviousItemID(), "ElOpeRatedCurrent", this.ElOpeRatedCurrent.ToString());
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 定格最大電流値が変更された時に走る処理
		/// </summary>
		private void ValueBoxElOpeMaxCurrent_ValueChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				Arg.SetPreviousValue(GetPreviousItemID(), "ElOpeMaxCurrent", this.ElOpeMaxCurrent.ToString());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 工事区分値が変更された時に走る処理
		/// </summary>
		private void ValueBoxElConstructionSection_ValueChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				Arg.SetPreviousValue(GetPreviousItemID(), "ElConstructionSection", this.ElConstructionSection);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 始動方式値が変更された時に走る処理
		/// </summary>
		private void ValueBoxElStartMethod_ValueChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				Arg.SetPreviousValue(GetPreviousItemID(), "ElStartMethod", this.ElStartMethod);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 配線による移動
		/// </summary>
		private void CheckBoxMoveWithWire_CheckedChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				// The key is MoveWithWire, while the value comes from IsMoveWithElWire.
				Arg.SetPreviousValue(GetPreviousItemID(), "MoveWithWire", this.IsMoveWithElWire.ToString());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 自動配線間隔
		/// </summary>
		private void CheckBoxIsAutoOffsetForElectricWire_CheckedChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing)
			{
				Arg.SetPreviousValue(GetPreviousItemID(), "IsAutoOffsetForElectricWire", this.IsElWireAutoOffset.ToString());
			}
			GC.KeepAlive(this);
		}

		#region 照明専用
		/// <summary>
		/// Lighting handlers add a third condition, a non-null GetPartsItem, and store lightPanel
		/// values under keys prefixed Lp_.
		/// </summary>
		private void LightPanel_UniqueKeyChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_Key", lightPanel.UniqueKey);
			}
			GC.KeepAlive(this);
		}

		private void LightPanel_H_NameChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_H_Name", lightPanel.H_Name);
			}
			GC.KeepAlive(this);
		}

		private void LightPanel_Name1Changed(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_Name1", lightPanel.Name1);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Flux1, N1, Maint, LampColor, Wat and the Sunpo values are taken from lightPanel's
		/// ...String properties instead of being formatted here.
		/// </summary>
		private void LightPanel_Flux1Changed(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_Flux1", lightPanel.Flux1String);
			}
			GC.KeepAlive(this);
		}

		private void LightPanel_N1Changed(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_N1", lightPanel.N1String);
			}
			GC.KeepAlive(this);
		}

		private void LightPanel_MaintChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_Maint", lightPanel.MaintString);
			}
			GC.KeepAlive(this);
		}

		private void LightPanel_LampColorChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_Lamp_Color", lightPanel.LampColorString);
			}
			GC.KeepAlive(this);
		}

		private void LightPanel_WatChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_Wat", lightPanel.WatString);
			}
			GC.KeepAlive(this);
		}

		private void LightPanel_SunpoDChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_Sunpo_D", lightPanel.SunpoDString);
			}
			GC.KeepAlive(this);
		}

		private void LightPanel_SunpoWChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_Sunpo_W", lightPanel.SunpoWString);
			}
			GC.KeepAlive(this);
		}

		private void LightPanel_SunpoHChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_Sunpo_H", lightPanel.SunpoHString);
			}
			GC.KeepAlive(this);
		}

		private void LightPanel_MakerChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_Maker", lightPanel.Maker);
			}
			GC.KeepAlive(this);
		}

		//保護特性
		private void LightPanel_ProtectDataChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				Arg.SetPreviousValue(GetPreviousItemID(),
					"Lp_ProtectData", lightPanel.ProtectData.ToString());
			}
			GC.KeepAlive(this);
		}

		//照明率データ
		private void LightPanel_UtilFactorChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				// A null UtilFactor is recorded as an empty string, so ToString is never called on
				// null.
				if (lightPanel.UtilFactor != null)
				{
					Arg.SetPreviousValue(GetPreviousItemID(),
						"Lp_UtilFactor", lightPanel.UtilFactor.ToString());
				}
				else
				{
					string name = "";
					Arg.SetPreviousValue(GetPreviousItemID(),
						"Lp_UtilFactor", name);
				}
			}
			GC.KeepAlive(this);
		}

		//取付角
		private void LightPanel_AttachmentAngleChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				// Unlike the other lighting keys, this one has no Lp_ prefix.
				Arg.SetPreviousValue(GetPreviousItemID(), "AttachmentAngle", lightPanel.AttachmentAngle.ToString());
			}
			GC.KeepAlive(this);
		}

		//非常配線・非常照明
		private void LightPanel_EmergencyLightingChanged(object sender, EventArgs e)
		{
			if (Arg != null && !Arg.DataChangeing
				&& GetPartsItem() != null)
			{
				// When emergency lighting is available, the list is spread over several keys: a
				// count, one key for each entry, and an illuminance key.
				if (lightPanel.AvailableEmergencyLighting)
				{
					EmergencyLightingItemList list = lightPanel.EmergencyLightingData;
					string itemName;

					//最初に配列数
					string groupName = "Lp_EmergencyLighting.Count";
					// The count is written before the entries. Two entries give Count "2",
					// followed by the keys Lp_EmergencyLighting0 and Lp_EmergencyLighting1.
					Arg.SetPreviousValue(GetPreviousItemID(), groupName, list.Count.ToString());

					//次にディテール
					groupName = "Lp_EmergencyLighting";
					int index = 0;
					foreach (EmergencyLightingItem item in list)
					{
						// The index is appended with no separator, so entry 10 becomes
						// Lp_EmergencyLighting10.
						itemName = groupName + index.ToString();
						Arg.SetPreviousValue(GetPreviousItemID(), itemName, item.ToString());
						++index;
					}

					//照度データ
					itemName = groupName + ".Illuminance";
					// Only a positive illuminance is stored. Zero or a negative value removes the
					// key through Arg.RemovePreviousValue instead.
					if (0.0 < list.Illuminance)
					{
						Arg.SetPreviousValue(GetPreviousItemID(), itemName, list.Illuminance.ToString());
					}
					else
					{
						Arg.RemovePreviousValue(GetPreviousItemID(), itemName);
					}
				}
				else
				{
					//最初に配列数
					string groupName = "Lp_EmergencyLighting.Count";
					// Unavailable emergency lighting is marked by a count of -1. This branch
					// writes no entry keys or illuminance key.
					string count = "-1";
					Arg.SetPreviousValue(GetPreviousItemID(), groupName, count);
				}
			}
			GC.KeepAlive(this);
		}
		#endregion
		#endregion

		/// <summary>
		/// ValleLiaItemControl が行っている Dispose 処理のオーバーライドです
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// ReleaseResources runs inside try, so base.Dispose in finally still runs if it
				// throws.
				try
				{
					#region サブクラスでの破棄(Dispose)実装をテンプレート化
					ReleaseResources();
					#endregion
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				// On the finalizer path only the base cleanup runs, and ReleaseResources is
				// skipped.
				base.Dispose(disposing);
			}
		}
	}
}
