/*
 * Joins two dimension measures that share an endpoint into one. The removed measure's far end is
 * copied onto the kept measure's shared end, its linkages are moved across, and it is deleted.
 * OnCommandStatus enables the command once two non-3D measures are selected. OnInitialize stores
 * any preselection, and OnStart hands it to SelectItem. On a selection change,
 * OnSelectChangedEntity calls GetMeasureEntity, which uses ConnectCheck to fill the four shared
 * fields (kept measure, removed measure and the end index of each). It then rewires links through
 * UpdateLink, RemoveLinked and UpdateLinked, deletes and flushes, and the command ends after that
 * one attempt.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Drawing;

namespace ValleLia.Commands.Common
{
public class MeasureConnect : Command
{
// ################################################################################
///<summary>
///寸法線オブジェクト結合用クラスのインスタンスを初期化します。
///</summary>
// ################################################################################
	public MeasureConnect()
	{
	}

// ################################################################################
///<summary>
///ボタンまたはメニューの活性状態を再評価する直前に発生する (CommandEvent クラスのイベント)
///</summary>
///<param name="selectEntity">選択したオブジェクトの情報</param>
///<param name="status">設定するクラスの活性状態</param>
///<remarks>
///該当のボタンが押されたときに、選択したオブジェクトが結合する寸法線２つであれば選択可能となります。
///</remarks>
// ################################################################################
	public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
	{
		// Starts disabled and turns on only when a second measure is counted; a 3D measure met
		// before that leaves it off. Example: [line, measure, measure] enables, while [measure, 3D
		// measure, measure] stays disabled.
		status.Enabled = false;
		int count = 0;
		for(int idx = 0; idx < selectEntity.Count; idx++)
		{
			Measure measure = selectEntity[idx].Entity as Measure;
			if(measure == null) continue;
			if(measure.Is3DType){ return; }
			if(++count > 1)
			{
				status.Enabled = true;
				break;
			}
		}
	}

// ################################################################################
///<summary>
///コマンドが開始する前に呼び出される仮想関数
///</summary>
///<param name="cmd">コマンド名</param>
///<param name="args">引数名</param>
///<param name="selectEntity">選択したオブジェクトの情報</param>
///<remarks>
///該当のボタンまたはメニューを実行すると、コマンドの種類に関わらず一番にされる処理です。
///オブジェクトが選択されていない時は、処理が行われない。
///</remarks>
// ################################################################################
	public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
	{
		// The assignment records in ObjectStart whether the command began with a preselection,
		// which OnEnd reads to decide whether to clear it; only a non-empty selection is stored
		// and lets the command start.
		if(ObjectStart = selectEntity.Count > 0){ this.selectEntity = selectEntity; return (true); }
		return (false);
	}

// ################################################################################
///<summary>
///コマンドが開始する直前に呼び出される仮想関数
///</summary>
///<remarks>
///コマンドを開始します。
///オペレーションメッセージを２本の寸法線を選択させるメッセージに変更します。
///</remarks>
// ################################################################################
	public override void OnStart()
	{
		OperationMessage = "結合する寸法線を２つ指定します。";
		SelectItem = selectEntity;
	}

// ################################################################################
///<summary>
///コマンドが終了する直前に呼び出される仮想関数
///</summary>
///<remarks>
///オブジェクト選択から開始していない場合は選択を解除します。
///</remarks>
// ################################################################################
	public override void OnEnd()
	{
		if(!ObjectStart) selectEntity.Clear();
	}

// ################################################################################
///<summary>
///UIからオブジェクトを選択したときに呼び出される仮想関数
///</summary>
///<returns>結合する寸法線と判断するか</returns>
///<param name="entity">選択されたオブジェクト</param>
// ################################################################################
	public override bool OnSelectingEntity(DbEntity entity)
	{
		// Any Measure, including derived types, may be picked here; GetMeasureEntity later skips
		// those whose exact type is not Measure.
		return ((entity as Measure) == null)? false: true;
	}

// ################################################################################
///<summary>
///変更されるオブジェクトが選択されたときに呼び出される仮想関数
///</summary>
///<remarks>
///結合可能な寸法線が２本選択されていれば、１本に結合します。
///</remarks>
// ################################################################################
	public override void OnSelectChangedEntity()
	{
		// GetMeasureEntity fills measureEntity, deleteMeasureEntity and both end indices, and this
		// branch runs only when a joinable pair was found.
		if (GetMeasureEntity(selectEntity))
		{
			// The kept measure's joined end takes the removed measure's opposite end, so the
			// result spans both. Example: measureEntityDragNo 0 with deleteMeasureEntityDragNo 1
			// makes DragPoint0 and HideDrag0 come from the removed measure's end 0.
			if (measureEntityDragNo == 0)
			{
				measureEntity.DragPoint0 = (deleteMeasureEntityDragNo == 0) ? deleteMeasureEntity.DragPoint1 : deleteMeasureEntity.DragPoint0;
				measureEntity.HideDrag0 = (deleteMeasureEntityDragNo == 0) ? deleteMeasureEntity.HideDrag1 : deleteMeasureEntity.HideDrag0;
			}
			else
			{
				measureEntity.DragPoint1 = (deleteMeasureEntityDragNo == 0) ? deleteMeasureEntity.DragPoint1 : deleteMeasureEntity.DragPoint0;
				measureEntity.HideDrag1 = (deleteMeasureEntityDragNo == 0) ? deleteMeasureEntity.HideDrag1 : deleteMeasureEntity.HideDrag0;
			}
			// Links on the joined end refer to the shared point, which is now interior, so they
			// are dropped before the far end's links are copied in.
			measureEntity.DeleteLinkageItem("DragPoint" + measureEntityDragNo);
			measureEntity.DeleteLinkageItem("NeighborMeasure" + measureEntityDragNo);
			string oldLinkageName;
			string newLinkageName;
			// no is true when the removed measure joined at end 0; Convert.ToInt32 turns it into 1
			// or 0, the index of the removed measure's far end, whose linkage names are moved.
			bool no = (deleteMeasureEntityDragNo == 0) ? true : false;
			oldLinkageName = "DragPoint" + Convert.ToInt32(no);
			newLinkageName = "DragPoint" + measureEntityDragNo;
			UpdateLink(deleteMeasureEntity, measureEntity, oldLinkageName, newLinkageName);
			oldLinkageName = "NeighborMeasure" + Convert.ToInt32(no);
			newLinkageName = "NeighborMeasure" + measureEntityDragNo;
			UpdateLink(deleteMeasureEntity, measureEntity, oldLinkageName, newLinkageName);
			// Entities linking to the kept measure's joined end lose those links first, then
			// entities that linked to the removed measure's far end are pointed at the kept
			// measure, all before the removed measure is deleted and the changes flushed.
			RemoveLinked(measureEntity, measureEntityDragNo);
			UpdateLinked(deleteMeasureEntity, measureEntity, Convert.ToInt32(no),  measureEntityDragNo);
			deleteMeasureEntity.Delete();
			FlushUpdateEntities();
			selectEntity.Clear();
			OperationMessage = "結合する寸法線を２つ指定します。";
			SelectItem = selectEntity;
		}
		else if(selectEntity.Count > 1)
		{
			// Two or more measures with no joinable pair clear the selection and show an error; a
			// single measure falls through with no message.
			selectEntity.Clear();
			ValleLia.Application.Message.Error("結合できない寸法線が選択されました。");
		}
		// Reached on every path, so one selection change always ends the command.
		CommandEnd();
	}

// ################################################################################
///<summary>
///結合する寸法線の検索、判別
///</summary>
///<returns>結合する寸法線が２本選択されているか</returns>
///<param name="selectEntity">選択したオブジェクトの情報</param>
///<remarks>
///結合する寸法線が２本選択されている場合は、その２本を結合可能かを判別する(ConnectCheckを参照)。
///結合する寸法線が１本の場合は、もう一本を判別する。
///</remarks>
// ================================================================================
	private bool GetMeasureEntity(SelectEntity selectEntity)
	{
		// Both results are reset so a failed search leaves them null instead of holding an earlier
		// pair.
		measureEntity = null;
		deleteMeasureEntity = null;
		foreach(SelectedEntity selectedEntity in selectEntity.Items)
		{
			Measure measure = selectedEntity.Entity as Measure;
			// Only exact Measure instances take part; derived measure types are skipped.
			// OnSelectingEntity admits only measures, so no item here is anything else.
			if(measure.GetType() != typeof(Measure)) continue;
			// The first exact Measure becomes the kept one, and each later one is tested only
			// against it; in [A, B, C] a joinable B and C are missed if neither joins A.
			if(measureEntity == null){ measureEntity = measure; continue; }
			// ConnectCheck writes the two end indices straight into the fields through ref.
			if(ConnectCheck(measureEntity, measure, ref measureEntityDragNo, ref deleteMeasureEntityDragNo))
			{
				deleteMeasureEntity = measure;
				return true;
			}
		}
		return false;
	}

// ################################################################################
///<summary>
///選択した２本が結合可能かを判別
///</summary>
///<returns>結合可能か</returns>
///<param name="measureA">選択した寸法線Ａ</param>
///<param name="measureB">選択した寸法線Ｂ</param>
//<param name="dragNoA">寸法線Ａの結合するドラッグライン番号</param>
//<param name="dragNoB">寸法線Ｂの結合するドラッグライン番号</param>
//<remarks>
//選択した寸法線がどのように結合できるか判定します。dragNoA, dragNoBは、どちらの寸法ラインが結合するか判断する情報です。
//けい線が平行でない場合False。
//寸法点同士の距離が近い場合連続。
//両方が合計寸法線の場合は、配下の寸法線がすべて隣接しているかを確認。
//</remarks>
// ================================================================================
	private bool ConnectCheck(Measure measureA, Measure measureB, ref int dragNoA, ref int dragNoB)
	{
		// Direction vectors and normals must both be parallel, otherwise no join is possible.
		if(measureA.Vector.IsParallel(measureB.Vector) && measureA.Normal.IsParallel(measureB.Normal))
		{
			// The four end pairs are tried in this order and the first pair that coincides within
			// Calc.IsNearZero sets both indices. Example: A's MeasurePoint1 on B's MeasurePoint0
			// gives dragNoA 1 and dragNoB 0.
			if(Calc.IsNearZero(measureA.MeasurePoint0.Distance(measureB.MeasurePoint0)))
			{
				dragNoA = 0;
				dragNoB = 0;
			}
			else if(Calc.IsNearZero(measureA.MeasurePoint0.Distance(measureB.MeasurePoint1)))
			{
				dragNoA = 0;
				dragNoB = 1;
			}
			else if(Calc.IsNearZero(measureA.MeasurePoint1.Distance(measureB.MeasurePoint0)))
			{
				dragNoA = 1;
				dragNoB = 0;
			}
			else if(Calc.IsNearZero(measureA.MeasurePoint1.Distance(measureB.MeasurePoint1)))
			{
				dragNoA = 1;
				dragNoB = 1;
			}
			else
			{
				return false;
			}
			// Only when both are sum measures are their child measures pooled and required to be
			// neighbours; a sum measure paired with a plain one skips this test. A false result
			// here comes after the indices were already written.
			if(measureA.IsSumMeasure() && measureB.IsSumMeasure())
			{
				List<Measure> measures = new List<Measure>();
				measures.AddRange(measureA.GetMeasuresUnderSumMeasure());
				measures.AddRange(measureB.GetMeasuresUnderSumMeasure());
				if(!Measure.IsAllNeighbors(measures)) return false;
			}
			return true;
		}
		return false;
	}

// ================================================================================
///<param name="oldMeasure">寸法線Ａ</param>
///<param name="newMeasure">寸法線Ｂ</param>
// ================================================================================
	private void UpdateLink(Measure oldMeasure, Measure newMeasure, string oldLinkageName, string newLinkageName)
	{
		// Copies one named linkage to the new measure under another name, keeping its target
		// entity and Parameter1 but passing null as Parameter2; no item under the old name means
		// nothing is copied.
		LinkageItem linkageItem = oldMeasure.GetLinkageItem(oldLinkageName);
		if(linkageItem == null) { return; }
		DbEntity linkageEntity = FindEntity(linkageItem.ID);
		newMeasure.AddLinkageItem(newLinkageName, linkageEntity, linkageItem.Parameter1, null);
	}

// ================================================================================
///<param name="measure">結合する寸法線</param>
// ================================================================================
	private void RemoveLinked(Measure measure, int dragNo)
	{
		// GetLinkedList gives the IDs of entities holding linkages to this measure; a null list
		// means there are none.
		List<uint> linkedList = measure.GetLinkedList();
		if(linkedList == null) { return; }
		foreach(uint id in linkedList)
		{
			DbEntity linkedEntity = FindEntity(id);
			if(linkedEntity != null)
			{
				for(int idx = 0; idx < linkedEntity.CountLinkageItem(); idx++)
				{
					LinkageItem linkageItem = linkedEntity.GetLinkageItem(idx);
					// An item is deleted only if it targets this measure and its Parameter1 maps,
					// through measureEntity.PointNameToDragLineNo, to end dragNo.
					if(linkageItem != null && linkageItem.ID == measure.ID && measureEntity.PointNameToDragLineNo(linkageItem.Parameter1) == dragNo)
					{
						linkedEntity.DeleteLinkageItem(linkageItem.Name);
					}
				}
			}
		}
	}

// ================================================================================
///<param name="oldMeasure">寸法線Ａ</param>
///<param name="newMeasure">寸法線Ｂ</param>
// ================================================================================
	private void UpdateLinked(Measure oldMeasure, Measure newMeasure, int dragNoOld, int dragNoNew)
	{
		List<uint> linkedList = oldMeasure.GetLinkedList();
		if(linkedList == null) { return; }
		foreach(uint id in linkedList)
		{
			DbEntity linkedEntity = FindEntity(id);
			if(linkedEntity != null)
			{
				for(int idx = 0; idx < linkedEntity.CountLinkageItem(); idx++)
				{
					LinkageItem linkageItem = linkedEntity.GetLinkageItem(idx);
					// Each item targeting the old measure at end dragNoOld is added again under
					// the same name, now pointing at the new measure, with Parameter2 kept.
					if(linkageItem != null && linkageItem.ID == oldMeasure.ID && newMeasure.PointNameToDragLineNo(linkageItem.Parameter1) == dragNoOld)
					{
						string parameter1 = linkageItem.Parameter1;
						// Replace swaps every occurrence of the old index digit in Parameter1.
						// Example: dragNoOld 1 with dragNoNew 0 turns each '1' into '0'. Equal
						// indices leave the text unchanged.
						if(dragNoOld != dragNoNew) parameter1 = parameter1.Replace(dragNoOld.ToString()[0], dragNoNew.ToString()[0]);
						linkedEntity.AddLinkageItem(linkageItem.Name, newMeasure, parameter1, linkageItem.Parameter2);
					}
				}
			}
		}
	}

#region private member variable
	/// <summary>
	/// Measure that survives the join.
	/// </summary>
	private Measure measureEntity;
	/// <summary>
	/// Measure deleted once its far end and links have moved to measureEntity.
	/// </summary>
	private Measure deleteMeasureEntity;
	/// <summary>
	/// End index of each measure at the shared point, written by ConnectCheck.
	/// </summary>
	private int measureEntityDragNo;
	private int deleteMeasureEntityDragNo;
	/// <summary>
	/// Selection stored by OnInitialize and reused and cleared during the command.
	/// </summary>
	private SelectEntity selectEntity;
#endregion
}}
