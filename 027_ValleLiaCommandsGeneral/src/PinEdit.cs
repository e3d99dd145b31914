/*
 * Adds, moves or deletes pins attached to a marker without user input, doing all the work in
 * OnStart. OnInitialize sets the edit type only when cmd has at least 5 items and cmd[3] is
 * "Marker", parsing cmd[4]; otherwise editType stays None and it returns false. args supply a
 * point for Add, a pin ID and a point for Edit, or pin IDs for Delete. Each operation flushes the
 * updates and then refreshes the pin position list in MarkerPanel.MarkerAddDlg.
 */
using System;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities.Drawing;
using Layout = ValleLia.Drawing.Layout;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// ピン編集コマンドを表すクラスです。
	/// </summary>
	public class PinEdit : Command
	{
		bool isMarkerCommand;
		EditTypes editType;
		Point point;
		Pin entity;

		/// <summary>
		/// Filled only for Delete, from args[1] onward.
		/// </summary>
		EntityKeys deletePinEntityKeys;

		/// <summary>
		/// ピン編集コマンドの種別を表します。
		/// </summary>
		public enum EditTypes
		{
			/// <summary>
			/// 無条件です。
			/// </summary>
			None,
			/// <summary>
			/// 追加です。
			/// </summary>
			Add,
			/// <summary>
			/// 編集です。
			/// </summary>
			Edit,
			/// <summary>
			/// 削除です。
			/// </summary>
			Delete
		}

		/// <summary>
		/// ピン編集コマンドの新しいインスタンスを初期化します。
		/// </summary>
		public PinEdit()
		{
		}

		/// <summary>
		/// コマンドの初期化中に呼び出されます。
		/// </summary>
		/// <param name="cmd">実行コマンドの文字列配列を指定して下さい。</param>
		/// <param name="args">実体参照を指定して下さい。</param>
		/// <param name="selectEntity">選択図形を指定して下さい。</param>
		override public bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			this.entity = null;

			// "Marker"の有無も確認する
			if ((cmd.Length >= 5) && (cmd[3] == "Marker"))
			{
				this.isMarkerCommand = true;
				// cmd[4] names the operation; without the "Marker" part, editType stays None and
				// initialisation fails.
				editType = StringConvert.ToEnum<EditTypes>(cmd[4]);
			}

			switch (editType)
			{
				case EditTypes.Add:
					{
						//cmd = {"PinEdit Point 0 0 0 X"}
						if (args.Length >= 4)
						{
							// Add reads X, Y and Z from args[1] to args[3]; args[0] is not read.
							point.X = StringConvert.ToDouble(args[1]);
							point.Y = StringConvert.ToDouble(args[2]);
							point.Z = StringConvert.ToDouble(args[3]);
							GC.KeepAlive(this);
							return true;
						}
					}
					break;
				case EditTypes.Edit:
					{
						//cmd = {"PinEdit Edit ID X 0 0 0"}
						if (args.Length >= 5)
						{
							uint id = StringConvert.ToUInt32(args[1]);    //Pin ID
							entity = (Pin)FindEntity(id);
							// With no entity for the ID, initialisation fails and no edit happens.
							if (entity == null) { return false; }
							point.X = StringConvert.ToDouble(args[2]);
							point.Y = StringConvert.ToDouble(args[3]);
							point.Z = StringConvert.ToDouble(args[4]);
							GC.KeepAlive(this);
							return true;
						}
					}
					break;
				case EditTypes.Delete:
					{
						if (args.Length >= 2)
						{
							deletePinEntityKeys = new EntityKeys();
							// Every item from index 1 becomes a key; for example, args {x, "12",
							// "15"} gives keys 12 and 15.
							for (int i = 1; i < args.Length; i++)
							{
								uint id = StringConvert.ToUInt32(args[i]);
								deletePinEntityKeys.Add(id);
							}
							if (deletePinEntityKeys.Count > 0)
							{
								GC.KeepAlive(this);
								return true;
							}
						}
					}
					break;
			}
			// Reached for None, for an unrecognised type, or when args is too short for the chosen
			// type.
			return false;
		}

		/// <summary>
		/// 入力開始前に呼び出されます。
		/// </summary>
		override public void OnStart()
		{
			// The whole edit runs here; Enter and End do nothing for this command.
			switch (editType)
			{
				case EditTypes.Add: AddPin(); break;
				case EditTypes.Edit: EditPin(); break;
				case EditTypes.Delete: DeletePin(); break;
			}
		}

		/// <summary>
		/// 終了時に呼び出されます。
		/// </summary>
		override public void OnEnd()
		{
		}

		/// <summary>
		/// [Enter]キーが押された時に呼び出されます。
		/// </summary>
		override public void OnEnter()
		{
		}

		/// <summary>
		/// [Enter]キーが押された時に呼び出されます。
		/// </summary>
		override public void OnEnterStatus(CommandStatus status)
		{
		}

		/// <summary>
		/// ピンを追加します。
		/// </summary>
		private void AddPin()
		{
			// The target marker comes from the dialog's MarkerID, not from args. If no marker is
			// found, nothing is created.
			Marker marker = FindEntity(MarkerPanel.MarkerAddDlg.MarkerID) as Marker;
			if (marker == null) { GC.KeepAlive(this); return; }

			this.entity = null;
			this.entity = (Pin)CreateEntity(typeof(Pin));

			// 「図面マーカー(ピン)」レイヤは「図面マーカー(作成)レイヤグループ」に属していること
			this.entity.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.OnlyCurrentFloor);
			this.entity.LayerID = GetLayerID("図面マーカー(ピン)", 30, 0, 1);
			this.entity.Paint = PaintFlags.Layer;

			this.entity.BasePoint = this.point;

			// Marker-number visibility comes from a stored parameter and defaults to true when
			// unset.
			bool flag = Parameters.GetBoolean("CmdPanel.General.MarkerShapeCreatePanel.IsVisibleMarkerNo", true);
			this.entity.IsVisibleMarkerNo = flag;

			// The link goes both ways: the pin refers to the marker under "Marker", and the marker
			// refers to the pin under "MarkerToPin(<pin ID>)".
			this.entity.AddLinkageItem("Marker", marker);
			string key = string.Format("MarkerToPin({0})", this.entity.ID);
			marker.AddLinkageItem(key, this.entity);
			marker.NotifyPinOfConditionChanged();

			FlushUpdateEntities();

			MarkerPanel.MarkerAddDlg.UpdatePinPositionListBox();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ピンの位置を変更します。
		/// </summary>
		private void EditPin()
		{
			// Relies on OnInitialize having found the pin for the Edit type.
			this.entity.BasePoint = this.point;

			FlushUpdateEntities();

			MarkerPanel.MarkerAddDlg.UpdatePinPositionListBox();

			GC.KeepAlive(this);
		}

		private void DeletePin()
		{
			foreach (var key in this.deletePinEntityKeys)
			{
				// IDs that no longer resolve to an entity are skipped.
				DbEntity pinEntity = FindEntity(key.EntityID);
				if (pinEntity != null)
				{
					pinEntity.Delete();
				}
			}

			FlushUpdateEntities();

			MarkerPanel.MarkerAddDlg.UpdatePinPositionListBox();

			GC.KeepAlive(this);
		}
	}
}
