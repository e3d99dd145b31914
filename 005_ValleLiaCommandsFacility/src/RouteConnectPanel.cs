using System;
using System.Windows.Forms;
using ValleLia.Tools;
using Button = System.Windows.Forms.Button;
using ListBox = System.Windows.Forms.ListBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The first child panel of RouteConnect: the ways the two picked routes can be joined. Picking
	/// one shows it (TypeChanged, with the chosen RouteConnectInfo as sender); the button joins
	/// them that way (EnterButton, the same sender).
	/// </summary>
	public class RouteConnectPanel : FacilityChildPanel
	{
		private ListBox listBoxType;

		private Button buttonEnter;

		private RouteConnectInfo[] infos = new RouteConnectInfo[0];

		public event EventHandler TypeChanged;

		public event EventHandler EnterButton;

		public RouteConnectPanel() : base("接続の種類")
		{
			listBoxType = AddRow(new ListBox { Width = 168, Height = 96, IntegralHeight = false });
			AddSpace(listBoxType.Height - RowHeight);
			buttonEnter = AddRow(new Button { Text = "接続", Width = 80, Enabled = false }, 94);
			listBoxType.SelectedIndexChanged += (sender, e) =>
			{
				buttonEnter.Enabled = Selected != null;
				TypeChanged?.Invoke(Selected, EventArgs.Empty);
			};
			buttonEnter.Click += (sender, e) => EnterButton?.Invoke(Selected, EventArgs.Empty);
		}

		/// <summary>The chosen way, or null.</summary>
		private RouteConnectInfo Selected
		{
			get { return listBoxType.SelectedIndex < 0 ? null : infos[listBoxType.SelectedIndex]; }
		}

		/// <summary>The ways the picked routes can be joined (null: none, the list is emptied).</summary>
		public void SetRouteConnectInfos(RouteConnectInfo[] connectInfos)
		{
			infos = connectInfos ?? new RouteConnectInfo[0];
			listBoxType.BeginUpdate();
			listBoxType.Items.Clear();
			foreach (RouteConnectInfo info in infos)
			{
				listBoxType.Items.Add(string.IsNullOrEmpty(info.BtnText) ? info.Title : info.BtnText);
			}
			listBoxType.EndUpdate();
			buttonEnter.Enabled = false;
		}
	}
}
