/*
 * Provides a panel with one length entry and a command that uses it. The panel holds the length,
 * which defaults to 500 mm, and saves and restores it under one parameter key. The command adds
 * the panel, starts with any entities already selected and accepts only facility entities that are
 * not on a route. On Enter it flushes pending updates and ends. A private helper picks a parts
 * subset whose size category matches a chained item, searching first through layers with a
 * matching purpose and then through all parts subsets, and converts the item's size into that
 * subset's category.
 */
using System;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Layer = ValleLia.Entities.Drawing.Layer;

namespace ValleLia.Commands.Debug
{
	/// <summary>
	/// 番線設置
	/// </summary>
	public class MachinePipingCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		private ValleLia.Forms.Controls.ValueBox lengthValueBox;
		private System.ComponentModel.Container components;

		public MachinePipingCreatePanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lengthValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			this.lengthValueBox.FormatString = "{0} mm";
			this.lengthValueBox.Location = new System.Drawing.Point(0, 0);
			this.lengthValueBox.Name = "lengthValueBox";
			this.lengthValueBox.Size = new System.Drawing.Size(160, 22);
			this.lengthValueBox.TabIndex = 1;
			this.lengthValueBox.Title = "引き出し長さ";
			this.lengthValueBox.TitleWidth = 80;
			this.lengthValueBox.Value = "500";
			this.lengthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// MachinePipingCreatePanel
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lengthValueBox);
			this.Name = "MachinePipingCreatePanel";
			this.Size = new System.Drawing.Size(160, 66);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 引き出し長さ
		/// </summary>
		public double PipeLength
		{
			// The value box is the only storage, so the getter and setter convert through its
			// double value.
			get { return this.lengthValueBox.ValueDouble; }
			set { this.lengthValueBox.ValueDouble = value; }
		}

		virtual public void AcquireParameters()
		{
			string path;

			// 引き出し長さを取得
			path = "Cmd.Debug.MachinePipingCreatePanel.RouteLength";
			// The 500 fallback matches the designer default shown in the box.
			PipeLength = Parameters.GetDouble(path, 500);
		}

		virtual public void UpdateParameters()
		{
			string path;

			// 引き出し長さを登録
			path = "Cmd.Debug.MachinePipingCreatePanel.RouteLength";
			Parameters.set_Double(path, PipeLength);
		}
	}

	/// <summary>
	/// 番線設置実行クラス
	/// </summary>
	public class MachinePipingCreate : Command
	{
		private SelectEntity cmdSelectEntity;
		private MachinePipingCreatePanel panel;

		public MachinePipingCreate()
			: base()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			panel = new MachinePipingCreatePanel();
			base.AddPanel(panel, 20);

			this.cmdSelectEntity = selectEntity;
			// ObjectStart is true only when the SelectEntity passed in already holds at least one
			// entity.
			this.ObjectStart = (selectEntity.Count != 0);

			return true;
		}

		public override void OnStart()
		{
			// 配管したい機器を選択する
			SelectItem = this.cmdSelectEntity;
		}

		public override void OnEnter()
		{
			FlushUpdateEntities();

			CommandEnd();
		}

		public override void OnEnterStatus(CommandStatus status)
		{
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			var ent = entity as FacilityEntity;

			// 機器以外は設置不可
			if (ent == null)
				return false;

			// 他のルート上の機器は設置不可
			if (ent.IsRoute())
				return false;

			return true;
		}

		/// <summary>
		/// PartsSubSetからpipeSizeを求める。
		/// </summary>
		private Size GetPartsSubSetSize(ChainedItem chainedItem, ref uint pipingLayerID, ref uint partsSubSetID)
		{
			string sizeCategory = null;

			ValleLia.Tools.UInt32Collection layerIDs = this.Layers.GetLayerIDs();

			// 配管用途を含むチェック
			const string ductCategoryName = "ダクト";
			// An empty purpose is replaced by a placeholder purpose name, chosen by whether the
			// size category contains the duct word; for example, a duct category gives "未設定のダクト".
			string findPurposeName = chainedItem.PurposeName;

			// purpose未設定はぶくろに入れておく
			if (string.IsNullOrEmpty(findPurposeName))
			{
				if (chainedItem.Size.Category.Contains(ductCategoryName))
				{
					findPurposeName = "未設定のダクト";
				}
				else
				{
					findPurposeName = "未設定の配管";
				}
			}

			PartsSubSet currentPartsSubSet = null;

			bool found = false;

			// A layer counts only when the layer, its purpose and its parts subset all resolve and
			// the purpose type equals the search name. pipingLayerID is overwritten for each such
			// layer, so if no category matches it ends as the last candidate.
			foreach (UInt32 id in layerIDs)
			{
				Layer layer = this.FindEntity(id) as Layer;
				if (layer == null)
					continue;

				Purpose partsPurpose = this.FindEntity(layer.PurposeID) as Purpose;
				if (partsPurpose == null)
					continue;

				if (findPurposeName != partsPurpose.PurposeType)
					continue;

				currentPartsSubSet = this.FindEntity(layer.PartsSubSetID) as PartsSubSet;
				if (currentPartsSubSet == null)
					continue;

				// CurrentLayerの配管径をとりあえずフィルタ
				pipingLayerID = id;
				if (currentPartsSubSet.GetSizeCategory() == chainedItem.Size.Category)
				{
					// カテゴリとタイプが合致した
					found = true;
					break;
				}
			}

			// Null here means no layer had a matching purpose with a parts subset; the ref
			// arguments are then left unchanged and the global search is skipped.
			if (currentPartsSubSet == null)
				return null;

			// 合致しなければ、すべてのlayerを対象に配管用途とカテゴリが合致するものをさがす。
			if (!found)
			{
				// PartsCategoryで検索する
				foreach (PartsSubSet partsSubSet in this.get_Entities(typeof(PartsSubSet)))
				{
					// This fallback ignores purpose and compares only the size category. If it
					// also fails, currentPartsSubSet stays the last candidate from the layer loop.
					if (partsSubSet.GetSizeCategory() == chainedItem.Size.Category)
					{
						currentPartsSubSet = partsSubSet;
						found = true;
						break;
					}
				}
			}

			// The chosen subset may come from the global search, so partsSubSetID is not
			// necessarily the subset of pipingLayerID.
			partsSubSetID = currentPartsSubSet.ID;

			Size pipeSize = new Size();

			// Conversion runs only when the subset reports a category and the item has one;
			// otherwise the default Size is still passed to FindPipeSize and returned.
			if (currentPartsSubSet.GetSizeCategory(ref sizeCategory)
				&& !string.IsNullOrEmpty(chainedItem.Size.Category))
			{
				pipeSize.Category = sizeCategory;
				
				// Each dimension is converted on its own from the item's category to the subset's
				// via the document size table. Three-part refrigerant uses gas, gas2 and liquid,
				// two-part uses gas and liquid, a rectangular duct uses width and height, and any
				// other type uses only Value1.
				if (chainedItem.Size.Type == SizeType.RefrigerantPipe3)
				{
					double gas = chainedItem.Size.GasInside;
					gas = Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), gas, chainedItem.Size.Category, sizeCategory);
					double gas2 = chainedItem.Size.Gas2Inside;
					gas2 = Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), gas2, chainedItem.Size.Category, sizeCategory);
					double liquid = chainedItem.Size.LiquidInside;
					liquid = Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), liquid, chainedItem.Size.Category, sizeCategory);
					pipeSize.Set(gas, gas2, liquid);
				}
				else if (chainedItem.Size.Type == SizeType.RefrigerantPipe)
				{
					double gas = chainedItem.Size.GasInside;
					gas = Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), gas, chainedItem.Size.Category, sizeCategory);
					double liquid = chainedItem.Size.LiquidInside;
					liquid = Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), liquid, chainedItem.Size.Category, sizeCategory);
					pipeSize.Set(gas, liquid);
				}
				else if (chainedItem.Size.Type == SizeType.RectDuct)
				{
					var width = chainedItem.Size.Value1;
					width = Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), width, chainedItem.Size.Category, sizeCategory);
					var height = chainedItem.Size.Value2;
					height = Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), height, chainedItem.Size.Category, sizeCategory);
					pipeSize.Set(width, height);
				}
				else
				{
					var val = chainedItem.Size.Value1;
					val = Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), val, chainedItem.Size.Category, sizeCategory);
					pipeSize.Set(val);
				}

			}

			currentPartsSubSet.FindPipeSize(pipeSize);


			return pipeSize;
		}
	}
}
