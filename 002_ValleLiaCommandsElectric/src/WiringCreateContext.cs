/*
 * Context form version of the wiring creation panels. The constructor copies each command panel's
 * current values into a new panel and adds the copies with separators between them. It forwards
 * the copies' events through this class's own events, and keeps the originals so that edits can be
 * written back.
 */
using System;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 配線作成のコンテキストパネル: copies of the command's article mark, article mark detail,
	/// construction division and (parts connect) direction panels for the context form. The article mark
	/// and detail copies mirror their panels themselves (InitContextPanel); the division and direction
	/// copies hand their values back here. Each change raises ParamChanged, after which the command
	/// builds the wires again from its own panels.
	/// </summary>
	public class WiringCreateContext : ContextPanel
	{
		/// <summary>
		/// These four are the copies shown in the context form. The main fields below are the
		/// command's own panels, which are written to when a copy changes.
		/// </summary>
		private readonly WiringCreateArticleMarkPanel articleMarkPanel;
		private readonly ArticleMarkDetailPanel articleMarkDetailPanel;
		private readonly WiringCreateConstructDivisionPanel constructDivisionPanel;
		private readonly PartsConnectDirectionPanel directionPanel;
		private readonly WiringCreateArticleMarkPanel mainArticleMarkPanel;
		private readonly ArticleMarkDetailPanel mainArticleMarkDetailPanel;
		private readonly WiringCreateConstructDivisionPanel mainConstructDivisionPanel;
		private readonly PartsConnectDirectionPanel mainDirectionPanel;

		public event EventHandler ConfigureClick;
		public event EventHandler DropDownAddSettingClickedEvent;
		public event EventHandler DropDownCopyAndAddSettingClickedEvent;
		public event EventHandler ParamChanged;

		public WiringCreateContext(WiringCreatePanel panel, WiringCreateArticleMarkPanel panelArticleMark, ArticleMarkDetailPanel panelArticleMarkDetail,
			WiringCreateConstructDivisionPanel panelConstructDivision, WiringCreateHeightPanel panelHeight, PartsConnectDirectionPanel panelDirection,
			ElectricCommand command, bool isPartsConnectCmd)
		{
			this.mainArticleMarkPanel = panelArticleMark;
			this.mainArticleMarkDetailPanel = panelArticleMarkDetail;
			this.mainConstructDivisionPanel = panelConstructDivision;
			this.mainDirectionPanel = panelDirection;

			this.articleMarkPanel = new WiringCreateArticleMarkPanel(command);
			this.articleMarkPanel.ArticleMarkSetting = panelArticleMark.ArticleMarkSetting;
			this.articleMarkPanel.InitContextPanel(panelArticleMark);
			// Article changes and parameter changes both surface as ParamChanged, so a listener
			// only needs to handle one event.
			this.articleMarkPanel.ConfigureClick += (s, e) => this.Raise(this.ConfigureClick);
			this.articleMarkPanel.ArticleChanged += (s, e) => this.Raise(this.ParamChanged);
			this.articleMarkPanel.ParamChanged += (s, e) => this.Raise(this.ParamChanged);
			this.AddControl(this.articleMarkPanel);
			this.AddSeparator();

			this.articleMarkDetailPanel = new ArticleMarkDetailPanel(command, panelArticleMarkDetail.MaterialName, panelArticleMarkDetail.Detail);
			this.articleMarkDetailPanel.InitContextPanel(panelArticleMarkDetail);
			// A detail change renews the mark list of the copy only.
			this.articleMarkDetailPanel.ArticleMarkDetailChanged += this.articleMarkPanel.MarkComboBoxReNew;
			this.articleMarkDetailPanel.DropDownAddSettingClickedEvent += (s, e) => this.Raise(this.DropDownAddSettingClickedEvent);
			this.articleMarkDetailPanel.DropDownCopyAndAddSettingClickedEvent += (s, e) => this.Raise(this.DropDownCopyAndAddSettingClickedEvent);
			this.AddControl(this.articleMarkDetailPanel);
			this.AddSeparator();

			this.constructDivisionPanel = new WiringCreateConstructDivisionPanel(command);
			// The copy's division panel gets a clone of the command's setting, not the command's
			// own object.
			this.constructDivisionPanel.SetConstructDivisionSetting(command.ConstructDivisionSetting.Clone());
			this.constructDivisionPanel.OverrideConstructDivision = panelConstructDivision.OverrideConstructDivision;
			this.constructDivisionPanel.ConstructDivisionID = panelConstructDivision.ConstructDivisionID;
			this.constructDivisionPanel.ConstructDivisionChanged += delegate
			{
				// The main panel is updated before ParamChanged is raised, so the rebuild reads
				// the new values from the command's panels.
				this.mainConstructDivisionPanel.OverrideConstructDivision = this.constructDivisionPanel.OverrideConstructDivision;
				this.mainConstructDivisionPanel.ConstructDivisionID = this.constructDivisionPanel.ConstructDivisionID;
				this.Raise(this.ParamChanged);
			};
			this.AddControl(this.constructDivisionPanel);

			// Without parts connect, or without a command direction panel, no direction copy
			// exists and directionPanel stays null.
			if (isPartsConnectCmd && panelDirection != null)
			{
				this.AddSeparator();
				this.directionPanel = new PartsConnectDirectionPanel();
				this.directionPanel.IsHorizontal = panelDirection.IsHorizontal;
				this.AddControl(this.directionPanel);
				// The value is written back on Leave rather than on each click, and only when the
				// choice differs. ParamChanged is therefore raised at most once each time focus
				// leaves the panel, and not at all if the user restored the original choice.
				this.directionPanel.Leave += delegate
				{
					if (this.mainDirectionPanel.IsHorizontal != this.directionPanel.IsHorizontal)
					{
						this.mainDirectionPanel.IsHorizontal = this.directionPanel.IsHorizontal;
						this.Raise(this.ParamChanged);
					}
				};
			}
		}

		public ArticleMarkSetting ArticleMarkSetting
		{
			// These setters reach the copy only; the command's panels are not changed.
			set { this.articleMarkPanel.ArticleMarkSetting = value; }
		}

		public uint ArticleGroupID
		{
			set { this.articleMarkPanel.ArticleGroupID = value; }
		}

		public uint ArticleMarkID
		{
			set { this.articleMarkPanel.ArticleMarkID = value; }
		}

		public void SetConstructDivisionSetting(ValleLia.Tools.ConstructDivisionSetting setting)
		{
			this.constructDivisionPanel.SetConstructDivisionSetting(setting);
		}

		/// <summary>After the mark settings were edited from a button: the copies take the command panels' marks and detail again.</summary>
		public void UpdateDetailBySettingButtons(bool update)
		{
			if (!update)
			{
				return;
			}
			this.articleMarkPanel.UpdateDetailBySettingButtons(this.mainArticleMarkPanel);
			this.articleMarkDetailPanel.InitContextPanel(this.mainArticleMarkDetailPanel);
		}

		private void Raise(EventHandler handler)
		{
			// An event with no subscribers is null, hence the check. The sender is always this
			// context, never the inner panel.
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
