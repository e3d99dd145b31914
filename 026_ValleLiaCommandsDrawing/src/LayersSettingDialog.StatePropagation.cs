/*
 * Keeps the per-item Display, Search, Print and Paint flags, and the per-group external Display
 * and Search flags, consistent across a four-level mask tree. The levels are the All mask, layout
 * tab groups, layouts (whose Parent is a tab group) and views (whose Parent is a layout). The
 * Set*StateToChild methods write a flag on one node and push the same value down through the
 * ChangeXStateOfAll* helpers, which find children by scanning the flat layoutTabGroupMasks,
 * layoutMasks and viewMasks lists for a matching Parent. The Set*StateToParent methods switch a
 * lower node's flag on together with its ancestors, and switch sibling branches off.
 * SetExternalGroupDisplay and SetExternalGroupSearch apply the same on-chain, siblings-off rule to
 * external groups for each selected mask.
 */
using System;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Web;

namespace ValleLia.Commands.Drawing
{
	public partial class LayersSettingDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Writes state to the item's Print flag on maskItem, then copies the same value to every
		/// descendant. From All it reaches every tab group, layout and view; from a tab group, its
		/// layouts and their views; from a layout, its views. A view has no children, so only its
		/// own flag changes.
		/// </summary>
		private void SetPrintStateToChild(MaskItem maskItem, Item item, bool state)
		{
			// レイヤに対しての設定
			maskItem.GetMask(item.ExternalID).set_Print(item.ID, state);

			// The checks run from the top level down and only one branch is taken, so each node is
			// cascaded from exactly once.
			if (IsAllMask(maskItem) == true)
			{
				ChangePrintStateOfAllLayoutTabGroup(item, state);
			}
			else if (IsLayoutTabGroupMask(maskItem) == true)
			{
				ChangePrintStateOfAllLayout(maskItem, item, state);
			}
			else if (IsLayoutMask(maskItem) == true)
			{
				ChangePrintStateOfAllView(maskItem, item, state);
			}
		}

		/// <summary>
		/// Same cascade as SetPrintStateToChild, applied to the Paint flag of the item.
		/// </summary>
		private void SetPaintStateToChild(MaskItem maskItem, Item item, bool state)
		{
			// レイヤに対しての設定
			maskItem.GetMask(item.ExternalID).set_Paint(item.ID, state);

			if (IsAllMask(maskItem) == true)
			{
				ChangePaintStateOfAllLayoutTabGroup(item, state);
			}
			else if (IsLayoutTabGroupMask(maskItem) == true)
			{
				ChangePaintStateOfAllLayout(maskItem, item, state);
			}
			else if (IsLayoutMask(maskItem) == true)
			{
				ChangePaintStateOfAllView(maskItem, item, state);
			}
		}

		/// <summary>
		/// Forces the item's Display flag on for maskItem and its ancestor chain, switching other
		/// branches off so that the chosen node is the one shown. Nothing happens when maskItem is
		/// the All mask. Two situations are handled: the All mask's flag is off, or All is already
		/// on and only the lower levels need isolating.
		/// </summary>
		private void SetDisplayStateToParent(MaskItem maskItem, Item item)
		{
			if (IsAllMask(maskItem) == false)
			{
				Mask mask = maskItem.GetMask(item.ExternalID);

				Mask allDisplayMask = this.allMask.GetMask(item.ExternalID);

				// When All is off, every node below it is first switched off and All switched on,
				// then the target's chain is switched back on. The order matters: done the other
				// way round, the global off would overwrite the chain just turned on.
				if (allDisplayMask.get_Display(item.ID) == false)
				{
					ChangeDisplayStateOfAllLayoutTabGroup(item, false);
					allDisplayMask.set_Display(item.ID, true);

					// A tab group: its layouts and all their views go on with it, so the whole
					// branch shows while every other tab group stays off.
					if (IsLayoutTabGroupMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.AllOffLayoutTabGroupOn);
						ChangeDisplayStateOfAllLayout(maskItem, item, true);
						mask.set_Display(item.ID, true);
					}
					else if (IsLayoutMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.AllOffLayoutOn);
						ChangeDisplayStateOfAllView(maskItem, item, true);
						mask.set_Display(item.ID, true);
						// The layout's Parent is its tab group, which the global pass just cleared
						// and which must come back on for the layout to show.
						maskItem.Parent.GetMask(item.ExternalID).set_Display(item.ID, true);
					}
					else if (IsViewMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.AllOffViewOn);
						mask.set_Display(item.ID, true);
						MaskItem maskItemLayout = maskItem.Parent;
						maskItemLayout.GetMask(item.ExternalID).set_Display(item.ID, true);
						// maskItem.Parent.Parent is the view's tab group. The view, its layout and
						// the tab group end up on; sibling views stay off, because the global pass
						// cleared them.
						maskItemLayout.Parent.GetMask(item.ExternalID).set_Display(item.ID, true);
					}

					// GC.KeepAlive(this) keeps the dialog object reachable up to this point and
					// changes no mask.
					GC.KeepAlive(this);
				}
				else if (IsLayoutMask(maskItem) == true)
				{
					// All is on and the target is a layout. Every layout in the same tab group
					// goes off with its views, then this layout and its views go on and the tab
					// group is set on. No information dialog is shown in this branch.
					MaskItem maskItemLayoutTabGroup = maskItem.Parent;
					Mask maskLayoutTabGroup = maskItemLayoutTabGroup.GetMask(item.ExternalID);

					ChangeDisplayStateOfAllLayout(maskItemLayoutTabGroup, item, false);
					mask.set_Display(item.ID, true);
					ChangeDisplayStateOfAllView(maskItem, item, true);
					maskLayoutTabGroup.set_Display(item.ID, true);

					GC.KeepAlive(this);
				}
				else
				{
					// Only a view is handled here; a tab group with All already on leaves every
					// flag unchanged.
					if (IsViewMask(maskItem) == true)
					{
						// The dialog is shown for every view that reaches this point, even when
						// its layout and tab group are already on.
						ShowInformationDialog(LayersSettingInformationMessagePattern.LayoutOffViewOn);
						// 親候補の取得
						MaskItem maskItemLayout = maskItem.Parent;
						MaskItem maskItemLayoutTabGroup = maskItemLayout.Parent;
						// maskLayout is the mask of the tab-group item, the view's grandparent. If
						// that tab group is off, all its layouts and their views go off, and then
						// the tab group goes on.
						Mask maskLayout = maskItemLayoutTabGroup.GetMask(item.ExternalID);
						if (maskLayout.get_Display(item.ID) == false)
						{
							ChangeDisplayStateOfAllLayout(maskItemLayoutTabGroup, item, false);
							maskLayout.set_Display(item.ID, true);
						}
						Mask maskView = maskItemLayout.GetMask(item.ExternalID);
						// All views under the parent layout go off, then this view and the layout
						// go on. Example: layout L with views V1, V2 and V3 all on; turning on V2
						// leaves only V2 and L on.
						ChangeDisplayStateOfAllView(maskItemLayout, item, false);
						mask.set_Display(item.ID, true);
						maskView.set_Display(item.ID, true);
					}

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Same ancestor-on, siblings-off logic as SetDisplayStateToParent, applied to the Search
		/// flag; here allDisplayMask holds the All mask's Search flags.
		/// </summary>
		private void SetSearchStateToParent(MaskItem maskItem, Item item)
		{
			if (IsAllMask(maskItem) == false)
			{
				Mask mask = maskItem.GetMask(item.ExternalID);

				Mask allDisplayMask = this.allMask.GetMask(item.ExternalID);

				if (allDisplayMask.get_Search(item.ID) == false)
				{
					// Everything below All is cleared before All and the target chain are set on,
					// for the same ordering reason as in the Display version.
					ChangeSearchStateOfAllLayoutTabGroup(item, false);
					allDisplayMask.set_Search(item.ID, true);

					if (IsLayoutTabGroupMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.AllOffLayoutTabGroupOn);
						ChangeSearchStateOfAllLayout(maskItem, item, true);
						mask.set_Search(item.ID, true);
					}
					else if (IsLayoutMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.AllOffLayoutOn);
						ChangeSearchStateOfAllView(maskItem, item, true);
						mask.set_Search(item.ID, true);
						maskItem.Parent.GetMask(item.ExternalID).set_Search(item.ID, true);
					}
					else if (IsViewMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.AllOffViewOn);
						mask.set_Search(item.ID, true);
						MaskItem maskItemLayout = maskItem.Parent;
						maskItemLayout.GetMask(item.ExternalID).set_Search(item.ID, true);
						maskItemLayout.Parent.GetMask(item.ExternalID).set_Search(item.ID, true);
					}

					GC.KeepAlive(this);
				}
				else if (IsLayoutMask(maskItem) == true)
				{
					MaskItem maskItemLayoutTabGroup = maskItem.Parent;
					Mask maskLayoutTabGroup = maskItemLayoutTabGroup.GetMask(item.ExternalID);

					// Clearing the layouts of the tab group also clears their views, so this
					// layout's views are switched back on right after.
					ChangeSearchStateOfAllLayout(maskItemLayoutTabGroup, item, false);
					mask.set_Search(item.ID, true);
					ChangeSearchStateOfAllView(maskItem, item, true);
					maskLayoutTabGroup.set_Search(item.ID, true);

					GC.KeepAlive(this);
				}
				else
				{
					if (IsViewMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.LayoutOffViewOn);
						// 親候補の取得
						MaskItem maskItemLayout = maskItem.Parent;
						MaskItem maskItemLayoutTabGroup = maskItemLayout.Parent;
						Mask maskLayout = maskItemLayoutTabGroup.GetMask(item.ExternalID);
						// The tab group's branch is cleared only when the tab group itself is off;
						// otherwise sibling layouts keep their Search flags.
						if (maskLayout.get_Search(item.ID) == false)
						{
							ChangeSearchStateOfAllLayout(maskItemLayoutTabGroup, item, false);
							maskLayout.set_Search(item.ID, true);
						}
						Mask maskView = maskItemLayout.GetMask(item.ExternalID);
						ChangeSearchStateOfAllView(maskItemLayout, item, false);
						mask.set_Search(item.ID, true);
						maskView.set_Search(item.ID, true);
					}

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Same ancestor-on, siblings-off logic as SetDisplayStateToParent, applied to the Print
		/// flag of the item.
		/// </summary>
		private void SetPrintStateToParent(MaskItem maskItem, Item item)
		{
			if (IsAllMask(maskItem) == false)
			{
				Mask mask = maskItem.GetMask(item.ExternalID);

				Mask allDisplayMask = this.allMask.GetMask(item.ExternalID);

				if (allDisplayMask.get_Print(item.ID) == false)
				{
					ChangePrintStateOfAllLayoutTabGroup(item, false);
					allDisplayMask.set_Print(item.ID, true);

					if (IsLayoutTabGroupMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.AllOffLayoutTabGroupOn);
						ChangePrintStateOfAllLayout(maskItem, item, true);
						mask.set_Print(item.ID, true);
					}
					else if (IsLayoutMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.AllOffLayoutOn);
						ChangePrintStateOfAllView(maskItem, item, true);
						mask.set_Print(item.ID, true);
						maskItem.Parent.GetMask(item.ExternalID).set_Print(item.ID, true);
					}
					else if (IsViewMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.AllOffViewOn);
						mask.set_Print(item.ID, true);
						MaskItem maskItemLayout = maskItem.Parent;
						maskItemLayout.GetMask(item.ExternalID).set_Print(item.ID, true);
						maskItemLayout.Parent.GetMask(item.ExternalID).set_Print(item.ID, true);
					}

					GC.KeepAlive(this);
				}
				else if (IsLayoutMask(maskItem) == true)
				{
					MaskItem maskItemLayoutTabGroup = maskItem.Parent;
					Mask maskLayoutTabGroup = maskItemLayoutTabGroup.GetMask(item.ExternalID);

					// Sibling layouts and their views lose Print; this layout, all of its views
					// and the parent tab group end with Print on.
					ChangePrintStateOfAllLayout(maskItemLayoutTabGroup, item, false);
					mask.set_Print(item.ID, true);
					ChangePrintStateOfAllView(maskItem, item, true);
					maskLayoutTabGroup.set_Print(item.ID, true);

					GC.KeepAlive(this);
				}
				else
				{
					if (IsViewMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.LayoutOffViewOn);
						// 親候補の取得
						MaskItem maskItemLayout = maskItem.Parent;
						MaskItem maskItemLayoutTabGroup = maskItemLayout.Parent;
						Mask maskLayout = maskItemLayoutTabGroup.GetMask(item.ExternalID);
						if (maskLayout.get_Print(item.ID) == false)
						{
							ChangePrintStateOfAllLayout(maskItemLayoutTabGroup, item, false);
							maskLayout.set_Print(item.ID, true);
						}
						Mask maskView = maskItemLayout.GetMask(item.ExternalID);
						// Only the views of this view's own layout are cleared, so views in other
						// layouts keep their Print flag.
						ChangePrintStateOfAllView(maskItemLayout, item, false);
						mask.set_Print(item.ID, true);
						maskView.set_Print(item.ID, true);
					}

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Same ancestor-on, siblings-off logic as SetDisplayStateToParent, applied to the Paint
		/// flag of the item.
		/// </summary>
		private void SetPaintStateToParent(MaskItem maskItem, Item item)
		{
			if (IsAllMask(maskItem) == false)
			{
				Mask mask = maskItem.GetMask(item.ExternalID);

				Mask allDisplayMask = this.allMask.GetMask(item.ExternalID);

				if (allDisplayMask.get_Paint(item.ID) == false)
				{
					ChangePaintStateOfAllLayoutTabGroup(item, false);
					allDisplayMask.set_Paint(item.ID, true);

					if (IsLayoutTabGroupMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.AllOffLayoutTabGroupOn);
						ChangePaintStateOfAllLayout(maskItem, item, true);
						mask.set_Paint(item.ID, true);
					}
					else if (IsLayoutMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.AllOffLayoutOn);
						ChangePaintStateOfAllView(maskItem, item, true);
						mask.set_Paint(item.ID, true);
						maskItem.Parent.GetMask(item.ExternalID).set_Paint(item.ID, true);
					}
					else if (IsViewMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.AllOffViewOn);
						mask.set_Paint(item.ID, true);
						MaskItem maskItemLayout = maskItem.Parent;
						maskItemLayout.GetMask(item.ExternalID).set_Paint(item.ID, true);
						maskItemLayout.Parent.GetMask(item.ExternalID).set_Paint(item.ID, true);
					}

					GC.KeepAlive(this);
				}
				else if (IsLayoutMask(maskItem) == true)
				{
					MaskItem maskItemLayoutTabGroup = maskItem.Parent;
					Mask maskLayoutTabGroup = maskItemLayoutTabGroup.GetMask(item.ExternalID);

					// Sibling layouts and their views lose Paint; this layout, all of its views
					// and the parent tab group end with Paint on.
					ChangePaintStateOfAllLayout(maskItemLayoutTabGroup, item, false);
					mask.set_Paint(item.ID, true);
					ChangePaintStateOfAllView(maskItem, item, true);
					maskLayoutTabGroup.set_Paint(item.ID, true);

					GC.KeepAlive(this);
				}
				else
				{
					if (IsViewMask(maskItem) == true)
					{
						ShowInformationDialog(LayersSettingInformationMessagePattern.LayoutOffViewOn);
						// 親候補の取得
						MaskItem maskItemLayout = maskItem.Parent;
						MaskItem maskItemLayoutTabGroup = maskItemLayout.Parent;
						Mask maskLayout = maskItemLayoutTabGroup.GetMask(item.ExternalID);
						if (maskLayout.get_Paint(item.ID) == false)
						{
							ChangePaintStateOfAllLayout(maskItemLayoutTabGroup, item, false);
							maskLayout.set_Paint(item.ID, true);
						}
						Mask maskView = maskItemLayout.GetMask(item.ExternalID);
						// Clears Paint on every view of the parent layout before this view and the
						// layout are set on.
						ChangePaintStateOfAllView(maskItemLayout, item, false);
						mask.set_Paint(item.ID, true);
						maskView.set_Paint(item.ID, true);
					}

					GC.KeepAlive(this);
				}
			}
		}


		/// <summary>
		/// Sets the item's Display flag on each view whose Parent equals targetLayoutMask, found by
		/// scanning the whole viewMasks list. The layout's own flag is not touched. A null target
		/// does nothing, and a layout with no views changes nothing.
		/// </summary>
		private void ChangeDisplayStateOfAllView(MaskItem targetLayoutMask, Item item, bool state)
		{
			if (targetLayoutMask != null)
			{
				foreach (MaskItem maskItem in viewMasks)
				{
					if (maskItem.Parent == targetLayoutMask)
					{
						maskItem.GetMask(item.ExternalID).set_Display(item.ID, state);
					}
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Search counterpart of ChangeDisplayStateOfAllView, with the same null and Parent rules.
		/// </summary>
		private void ChangeSearchStateOfAllView(MaskItem targetLayoutMask, Item item, bool state)
		{
			if (targetLayoutMask != null)
			{
				foreach (MaskItem maskItem in viewMasks)
				{
					if (maskItem.Parent == targetLayoutMask)
					{
						maskItem.GetMask(item.ExternalID).set_Search(item.ID, state);
					}
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Print counterpart of ChangeDisplayStateOfAllView, with the same null and Parent rules.
		/// </summary>
		private void ChangePrintStateOfAllView(MaskItem targetLayoutMask, Item item, bool state)
		{
			if (targetLayoutMask != null)
			{
				foreach (MaskItem maskItem in viewMasks)
				{
					if (maskItem.Parent == targetLayoutMask)
					{
						maskItem.GetMask(item.ExternalID).set_Print(item.ID, state);
					}
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Paint counterpart of ChangeDisplayStateOfAllView, with the same null and Parent rules.
		/// </summary>
		private void ChangePaintStateOfAllView(MaskItem targetLayoutMask, Item item, bool state)
		{
			if (targetLayoutMask != null)
			{
				foreach (MaskItem maskItem in viewMasks)
				{
					if (maskItem.Parent == targetLayoutMask)
					{
						maskItem.GetMask(item.ExternalID).set_Paint(item.ID, state);
					}
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Sets the flag on each layout whose Parent is the given tab group and, through
		/// ChangeDisplayStateOfAllView, on each of that layout's views. The tab group itself is
		/// left unchanged, and a null tab group does nothing.
		/// </summary>
		private void ChangeDisplayStateOfAllLayout(MaskItem targetLayoutTabGroupMask, Item item, bool state)
		{
			if (targetLayoutTabGroupMask != null)
			{
				foreach (MaskItem maskItem in layoutMasks)
				{
					if (maskItem.Parent == targetLayoutTabGroupMask)
					{
						maskItem.GetMask(item.ExternalID).set_Display(item.ID, state);
						ChangeDisplayStateOfAllView(maskItem, item, state);
					}
				}
			}
		}

		/// <summary>
		/// Search counterpart of ChangeDisplayStateOfAllLayout: sets the flag on the layouts and
		/// then on their views.
		/// </summary>
		private void ChangeSearchStateOfAllLayout(MaskItem targetLayoutTabGroupMask, Item item, bool state)
		{
			if (targetLayoutTabGroupMask != null)
			{
				foreach (MaskItem maskItem in layoutMasks)
				{
					if (maskItem.Parent == targetLayoutTabGroupMask)
					{
						maskItem.GetMask(item.ExternalID).set_Search(item.ID, state);
						ChangeSearchStateOfAllView(maskItem, item, state);
					}
				}
			}
		}

		/// <summary>
		/// Print counterpart of ChangeDisplayStateOfAllLayout: sets the flag on the layouts and
		/// then on their views.
		/// </summary>
		private void ChangePrintStateOfAllLayout(MaskItem targetLayoutTabGroupMask, Item item, bool state)
		{
			if (targetLayoutTabGroupMask != null)
			{
				foreach (MaskItem maskItem in layoutMasks)
				{
					if (maskItem.Parent == targetLayoutTabGroupMask)
					{
						maskItem.GetMask(item.ExternalID).set_Print(item.ID, state);
						ChangePrintStateOfAllView(maskItem, item, state);
					}
				}
			}
		}
		/// <summary>
		/// Paint counterpart of ChangeDisplayStateOfAllLayout: sets the flag on the layouts and
		/// then on their views.
		/// </summary>
		private void ChangePaintStateOfAllLayout(MaskItem targetLayoutTabGroupMask, Item item, bool state)
		{
			if (targetLayoutTabGroupMask != null)
			{
				foreach (MaskItem maskItem in layoutMasks)
				{
					if (maskItem.Parent == targetLayoutTabGroupMask)
					{
						maskItem.GetMask(item.ExternalID).set_Paint(item.ID, state);
						ChangePaintStateOfAllView(maskItem, item, state);
					}
				}
			}
		}

		/// <summary>
		/// Sets the flag on every tab group and, through ChangeDisplayStateOfAllLayout, on every
		/// layout and view beneath them. The All mask is not changed, so callers set it separately.
		/// </summary>
		private void ChangeDisplayStateOfAllLayoutTabGroup(Item item, bool state)
		{
			foreach (MaskItem maskItem in layoutTabGroupMasks)
			{
				maskItem.GetMask(item.ExternalID).set_Display(item.ID, state);
				ChangeDisplayStateOfAllLayout(maskItem, item, state);
			}
		}

		/// <summary>
		/// Search counterpart of ChangeDisplayStateOfAllLayoutTabGroup; it leaves the All mask
		/// unchanged.
		/// </summary>
		private void ChangeSearchStateOfAllLayoutTabGroup(Item item, bool state)
		{
			foreach (MaskItem maskItem in layoutTabGroupMasks)
			{
				maskItem.GetMask(item.ExternalID).set_Search(item.ID, state);
				ChangeSearchStateOfAllLayout(maskItem, item, state);
			}
		}

		/// <summary>
		/// Print counterpart of ChangeDisplayStateOfAllLayoutTabGroup; it leaves the All mask
		/// unchanged.
		/// </summary>
		private void ChangePrintStateOfAllLayoutTabGroup(Item item, bool state)
		{
			foreach (MaskItem maskItem in layoutTabGroupMasks)
			{
				maskItem.GetMask(item.ExternalID).set_Print(item.ID, state);
				ChangePrintStateOfAllLayout(maskItem, item, state);
			}
		}

		/// <summary>
		/// Paint counterpart of ChangeDisplayStateOfAllLayoutTabGroup; it leaves the All mask
		/// unchanged.
		/// </summary>
		private void ChangePaintStateOfAllLayoutTabGroup(Item item, bool state)
		{
			foreach (MaskItem maskItem in layoutTabGroupMasks)
			{
				maskItem.GetMask(item.ExternalID).set_Paint(item.ID, state);
				ChangePaintStateOfAllLayout(maskItem, item, state);
			}
		}

		/// <summary>
		/// Sets an external group's display flag on maskItem and cascades it to its descendants.
		/// When a non-All node is switched on, ancestors that are off are first switched on, and
		/// their other children are switched off. Example: All is off and the group is turned on
		/// for view V under layout L under tab group T. All goes on and every tab group off; T goes
		/// on and its layouts off; L goes on and its views off; then V goes on.
		/// </summary>
		private void SetExternalGroupDisplay(MaskItem maskItem, uint externalGroupID, bool state)
		{
			// All 以外を ON にする場合
			if (state == true
			&& IsAllMask(maskItem) == false)
			{
				// All にライブラリ区分非表示が設定されている場合
				if (this.allMask.ExternalGroupMask.get_Display(externalGroupID) == false)
				{
					// All の表示を ON にする
					this.allMask.ExternalGroupMask.set_Display(externalGroupID, true);

					// レイアウトタブグループを割り出し、表示設定を反転する
					foreach (MaskItem tabGroupMaskItem in this.layoutTabGroupMasks)
					{
						// Only the tab-group level is cleared here; layouts and views keep their
						// flags until the later steps rewrite them.
						tabGroupMaskItem.ExternalGroupMask.set_Display(externalGroupID, false);
					}
				}

				// レイアウトタブグループ以外の場合
				if (IsLayoutTabGroupMask(maskItem) == false)
				{
					// 対象レイアウトタブグループを割り出す

					MaskItem tabGroupMaskItem;

					// レイアウトの場合
					if (IsLayoutMask(maskItem) == true)
					{
						// A layout's tab group is its Parent.
						tabGroupMaskItem = maskItem.Parent;
					}
					// レイアウト、レイアウトタブグループ以外の場合(ビュー)
					else
					{
						// A view's tab group is two Parent steps up.
						tabGroupMaskItem = maskItem.Parent.Parent;
					}

					// レイアウトタブグループに設定されているライブラリ区分外部参照区分表示が OFF の場合
					if (tabGroupMaskItem.ExternalGroupMask.get_Display(externalGroupID) == false)
					{
						// レイアウトタブグループのライブラリ区分外部参照区分表示を ON にする
						tabGroupMaskItem.ExternalGroupMask.set_Display(externalGroupID, true);

						// レイアウトを割り出し、
						foreach (MaskItem layoutMaskItem in this.layoutMasks)
						{
							// Every layout under the tab group goes off, including the target's
							// own layout; for a view, the next step turns that layout back on.
							if (layoutMaskItem.Parent == tabGroupMaskItem)
							{
								// 表示設定を反転する
								layoutMaskItem.ExternalGroupMask.set_Display(externalGroupID, false);
							}
						}
					}

					// ビューに対して
					if (IsViewMask(maskItem) == true)
					{

						// 対象レイアウトを割り出す
						MaskItem layoutDisplayAdjMaskItem = maskItem.Parent;

						// 対象レイアウトのライブラリ区分外部参照区分表示が OFF の場合
						if (layoutDisplayAdjMaskItem.ExternalGroupMask.get_Display(externalGroupID) == false)
						{
							// 対象レイアウトのライブラリ区分外部参照区分表示を ON にする
							layoutDisplayAdjMaskItem.ExternalGroupMask.set_Display(externalGroupID, true);

							// ビューを割り出し、同ライブラリ区分外部参照区分を OFF にする
							foreach (MaskItem viewMaskItem in this.viewMasks)
							{
								// Sibling views of the target go off, including the target itself,
								// which the assignment below sets again.
								if (viewMaskItem.Parent == layoutDisplayAdjMaskItem)
								{
									viewMaskItem.ExternalGroupMask.set_Display(externalGroupID, false);
								}
							}
						}
					}
				}
			}

			// 対象の区分を設定する
			maskItem.ExternalGroupMask.set_Display(externalGroupID, state);

			// オールマスクに対して
			if ( IsAllMask(maskItem) == true)
			{
				// レイアウトタブグループを割り出し、表示設定を反転する
				foreach (MaskItem tabGroupMaskItem in this.layoutTabGroupMasks)
				{
					// All passes its state to every node of every level straight from the flat
					// lists, with no Parent checks.
					tabGroupMaskItem.ExternalGroupMask.set_Display(externalGroupID, state);
				}

				// レイアウトを割り出し、表示設定を反転する
				foreach (MaskItem layoutMaskItem in this.layoutMasks)
				{
					layoutMaskItem.ExternalGroupMask.set_Display(externalGroupID, state);
				}

				// ビューを割り出し、表示設定を反転する
				foreach (MaskItem viewMaskItem in this.viewMasks)
				{
					viewMaskItem.ExternalGroupMask.set_Display(externalGroupID, state);
				}
			}
			// レイアウトタブグループに対して
			else
			if ( IsLayoutTabGroupMask(maskItem) == true)
			{
				// レイアウトを割り出し、
				foreach (MaskItem layoutMaskItem in this.layoutMasks)
				{
					// A tab group passes its state to its layouts, and each layout to its own
					// views.
					if (layoutMaskItem.Parent == maskItem)
					{
						// 表示設定を反転する
						layoutMaskItem.ExternalGroupMask.set_Display(externalGroupID, state);

						// ビューを割り出し、
						foreach (MaskItem viewMaskItem in this.viewMasks)
						{
							if (viewMaskItem.Parent == layoutMaskItem)
							{
								// 表示設定を反転する
								viewMaskItem.ExternalGroupMask.set_Display(externalGroupID, state);
							}
						}
					}
				}
			}
			// レイアウトに対して
			else
			if ( IsLayoutMask(maskItem) == true)
			{
				// ビューを割り出し、表示設定を反転する
				foreach (MaskItem viewMaskItem in this.viewMasks)
				{
					// A layout passes its state to its views; for a view, nothing is cascaded.
					if (viewMaskItem.Parent == maskItem)
					{
						viewMaskItem.ExternalGroupMask.set_Display(externalGroupID, state);
					}
				}
			}

			// Keeps the dialog reachable up to this point; no mask is changed here.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Applies SetExternalGroupDisplay to each mask in selectedMasks, one after another.
		/// Example: sibling views V1 and V2 with layout L off. The V1 call turns L on, clears V1
		/// and V2, then sets V1. The V2 call finds L on and just sets V2, so both end on.
		/// </summary>
		private void SetExternalGroupDisplay(uint externalGroupID, bool state)
		{
			foreach (MaskItem selectedMaskItem in this.selectedMasks)
			{
				SetExternalGroupDisplay(selectedMaskItem, externalGroupID, state);
			}
		}

		/// <summary>
		/// Same logic as SetExternalGroupDisplay, applied to the Search flags of ExternalGroupMask.
		/// </summary>
		private void SetExternalGroupSearch(MaskItem maskItem, uint externalGroupID, bool state)
		{
			// All 以外を ON にする場合
			if (state == true
			&& IsAllMask(maskItem) == false)
			{
				// All にライブラリ区分非表示が設定されている場合
				if (this.allMask.ExternalGroupMask.get_Search(externalGroupID) == false)
				{
					// All の表示を ON にする
					this.allMask.ExternalGroupMask.set_Search(externalGroupID, true);

					// レイアウトタブグループを割り出し、表示設定を反転する
					foreach (MaskItem tabGroupMaskItem in this.layoutTabGroupMasks)
					{
						// As in the display version, only tab groups are cleared when All's Search
						// flag is turned on here.
						tabGroupMaskItem.ExternalGroupMask.set_Search(externalGroupID, false);
					}
				}

				// レイアウトタブグループ以外の場合
				if (IsLayoutTabGroupMask(maskItem) == false)
				{
					// 対象レイアウトタブグループを割り出す

					MaskItem tabGroupMaskItem;

					// レイアウトの場合
					if (IsLayoutMask(maskItem) == true)
					{
						tabGroupMaskItem = maskItem.Parent;
					}
					// レイアウト、レイアウトタブグループ以外の場合(ビュー)
					else
					{
						// A view's tab group is two Parent steps up; a layout's is its Parent.
						tabGroupMaskItem = maskItem.Parent.Parent;
					}

					// レイアウトタブグループに設定されているライブラリ区分外部参照区分表示が OFF の場合
					if (tabGroupMaskItem.ExternalGroupMask.get_Search(externalGroupID) == false)
					{
						// レイアウトタブグループのライブラリ区分外部参照区分表示を ON にする
						tabGroupMaskItem.ExternalGroupMask.set_Search(externalGroupID, true);

						// レイアウトを割り出し、
						foreach (MaskItem layoutMaskItem in this.layoutMasks)
						{
							if (layoutMaskItem.Parent == tabGroupMaskItem)
							{
								// 表示設定を反転する
								layoutMaskItem.ExternalGroupMask.set_Search(externalGroupID, false);
							}
						}
					}

					// ビューに対して
					if (IsViewMask(maskItem) == true)
					{

						// 対象レイアウトを割り出す
						MaskItem layoutDisplayAdjMaskItem = maskItem.Parent;

						// 対象レイアウトのライブラリ区分外部参照区分表示が OFF の場合
						if (layoutDisplayAdjMaskItem.ExternalGroupMask.get_Search(externalGroupID) == false)
						{
							// 対象レイアウトのライブラリ区分外部参照区分表示を ON にする
							layoutDisplayAdjMaskItem.ExternalGroupMask.set_Search(externalGroupID, true);

							// ビューを割り出し、同ライブラリ区分外部参照区分を OFF にする
							foreach (MaskItem viewMaskItem in this.viewMasks)
							{
								if (viewMaskItem.Parent == layoutDisplayAdjMaskItem)
								{
									// Sibling views lose Search, the target included, until the
									// assignment below sets the target again.
									viewMaskItem.ExternalGroupMask.set_Search(externalGroupID, false);
								}
							}
						}
					}
				}
			}

			// 対象の区分を設定する
			maskItem.ExternalGroupMask.set_Search(externalGroupID, state);

			// オールマスクに対して
			if ( IsAllMask(maskItem) == true)
			{
				// レイアウトタブグループを割り出し、表示設定を反転する
				foreach (MaskItem tabGroupMaskItem in this.layoutTabGroupMasks)
				{
					// All passes its Search state to every tab group, layout and view from the
					// flat lists.
					tabGroupMaskItem.ExternalGroupMask.set_Search(externalGroupID, state);
				}

				// レイアウトを割り出し、表示設定を反転する
				foreach (MaskItem layoutMaskItem in this.layoutMasks)
				{
					layoutMaskItem.ExternalGroupMask.set_Search(externalGroupID, state);
				}

				// ビューを割り出し、表示設定を反転する
				foreach (MaskItem viewMaskItem in this.viewMasks)
				{
					viewMaskItem.ExternalGroupMask.set_Search(externalGroupID, state);
				}
			}
			// レイアウトタブグループに対して
			else
			if ( IsLayoutTabGroupMask(maskItem) == true)
			{
				// レイアウトを割り出し、
				foreach (MaskItem layoutMaskItem in this.layoutMasks)
				{
					// A tab group passes its Search state to its layouts, and each layout to its
					// own views.
					if (layoutMaskItem.Parent == maskItem)
					{
						// 表示設定を反転する
						layoutMaskItem.ExternalGroupMask.set_Search(externalGroupID, state);

						// ビューを割り出し、
						foreach (MaskItem viewMaskItem in this.viewMasks)
						{
							if (viewMaskItem.Parent == layoutMaskItem)
							{
								// 表示設定を反転する
								viewMaskItem.ExternalGroupMask.set_Search(externalGroupID, state);
							}
						}
					}
				}
			}
			// レイアウトに対して
			else
			if ( IsLayoutMask(maskItem) == true)
			{
				// ビューを割り出し、表示設定を反転する
				foreach (MaskItem viewMaskItem in this.viewMasks)
				{
					// A layout passes its Search state to its views; a view has no children to
					// update.
					if (viewMaskItem.Parent == maskItem)
					{
						viewMaskItem.ExternalGroupMask.set_Search(externalGroupID, state);
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Applies SetExternalGroupSearch to each mask in selectedMasks in list order, so later
		/// calls see the ancestor changes made by earlier ones.
		/// </summary>
		private void SetExternalGroupSearch(uint externalGroupID, bool state)
		{
			foreach (MaskItem selectedMaskItem in this.selectedMasks)
			{
				SetExternalGroupSearch(selectedMaskItem, externalGroupID, state);
			}
		}
	}
}
