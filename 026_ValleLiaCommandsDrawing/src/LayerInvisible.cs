/*
 * Hides the layers of the selected elements and counts external selections too. OnCommandStatus
 * enables the command only when something is selected, and OnInitialize returns false on the same
 * test. The selection captured in OnInitialize becomes the active select item in OnStart. OnEnter
 * then runs LayerInvisibleEntity and ends the command, and OnEnd clears the selection.
 */
using System;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Summary description for LayerInvisible.
	/// </summary>
	public partial class LayerInvisible : Command
	{
		private SelectEntity selectEntity;

		//---------------------------------------
		//
		//	constructor
		//
		//---------------------------------------
		public LayerInvisible()
		{
			this.EnabledSelectExternal = true;
		}

		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status) {
			status.Exists = true;
			status.Enabled = false;

			// Enabled when either local or external selections exist.
			if (selectEntity.Count + selectEntity.ExternalCount > 0)
				status.Enabled = true;
		}

		//---------------------------------------
		//
		//	OnInitialize
		//
		//---------------------------------------
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// 要素が選択されているならば、直ちに, 要素を非表示にします。 
			ObjectStart = (selectEntity.Count + selectEntity.ExternalCount > 0) ? true : false;
			if (!ObjectStart) return false;

			// Kept so that OnStart, OnEnter and OnEnd all work on the same selection object.
			this.selectEntity = selectEntity;

			return true;
		}

		//---------------------------------------
		//
		//	OnStart / OnEnd
		//
		//---------------------------------------
		public override void OnStart()
		{
			this.OperationMessage = "レイヤーを非表示にする要素を指定します";

			this.SelectItem = selectEntity;
		}

		public override void OnEnd()
		{
			selectEntity.Clear();

			GC.KeepAlive(this);
		}

		//---------------------------------------
		//
		//	OnEnter
		//
		//---------------------------------------
		public override void OnEnter()
		{
			if (selectEntity.Count + selectEntity.ExternalCount > 0) {
				// Acts only while the active select item is still the selection captured at
				// initialization, compared by reference.
				if (this.SelectItem == selectEntity) {
					this.LayerInvisibleEntity();
					this.CommandEnd();
				}
			}
		}
	}
}
