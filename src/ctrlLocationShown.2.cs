/*
 * A user control that keeps an ordered list of map locations and mirrors each change to the map
 * provider passed to the constructor. addLocation appends a node whose Tag holds the Location and
 * selects it, and selecting a node centres the map on it. The move, delete, route and print
 * buttons call the provider first, and a move changes the list only if the provider accepts it.
 * While the list is being changed, m_isBuildingList silences the selection handler, which is then
 * called once by hand. m_isShowRoute records whether a route is drawn, so button states and
 * deletes can act on it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using PELDEBEX.Client.Map.IProvider;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Client.Map.Main
{
	public class ctrlLocationShown : DevExpress.XtraEditors.XtraUserControl
	{
		#region Controls	
		private System.Windows.Forms.Panel m_pnlLocation;
		private DevExpress.XtraEditors.SimpleButton m_cmdShowRoute;
		private DevExpress.XtraEditors.SimpleButton m_cmdClearRoute;
		
		#endregion
		private DevExpress.XtraTreeList.Columns.TreeListColumn m_colLocation;
		private DevExpress.XtraTreeList.TreeList m_lvwLocationShown;
		private DevExpress.XtraEditors.SimpleButton m_cmdMoveUp;
		private DevExpress.XtraEditors.SimpleButton m_cmdMoveDown;
		private DevExpress.XtraEditors.SimpleButton m_cmdDelete;
		private DevExpress.XtraEditors.SimpleButton m_cmdPrint;
		
		#region Fields
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Set once in the constructor; it receives every centring, route, reorder, removal and
		/// print request made by this control.
		/// </summary>
		private IMapProvider m_mapProvider;
		/// <summary>
		/// While true, m_lvwLocationShown_SelectionChanged returns at once, so selection changes in
		/// the middle of an add or delete neither recentre the map nor reset the buttons.
		/// </summary>
		private bool m_isBuildingList = false;
		/// <summary>
		/// Set to true after ShowRoute sends a route and false after Clear Route; it enables Clear
		/// Route and makes a delete redraw the route.
		/// </summary>
		private bool m_isShowRoute = false;
		#endregion
		#region Constructor
		public ctrlLocationShown(IMapProvider mapProvider)
		{
			m_mapProvider = mapProvider;
			InitializeComponent();

			// Must follow InitializeComponent, because setButtons reads the tree list and its
			// nodes.
			initControls();
			initEvents();
		}
		#endregion
		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Removes the handler added in initEvents, so the language service no longer calls
				// into this control once it is disposed.
				LanguageService.OnLanguageChanged -= new PELDEBEX.Client.Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);
				if( components != null )
					components.Dispose();
			}

			base.Dispose( disposing );
		}
		#endregion
		#region Private Functions
		private void initControls()
		{
			this.SuspendLayout();

			m_cmdMoveUp.Image = ControlIconList.ImageList.Images[ControlIconList.MoveUp];
			m_cmdMoveDown.Image = ControlIconList.ImageList.Images[ControlIconList.MoveDown];
			m_cmdDelete.Image = ControlIconList.ImageList.Images[ControlIconList.RemoveBlack];
			
            //init icons
            m_lvwLocationShown.StateImageList = m_lvwLocationShown.SelectImageList = ControlIconList.ImageList;
		
			setButtons();
			changeUILanguage();
			this.ResumeLayout(false);
		}

		private void initEvents()
		{
			m_cmdMoveUp.Click += new EventHandler(m_cmdMoveUp_Click);
			m_cmdMoveDown.Click += new EventHandler(m_cmdMoveDown_Click);
			m_cmdDelete.Click += new EventHandler(m_cmdDelete_Click);
			m_cmdShowRoute.Click += new EventHandler(m_cmdShowRoute_Click);
			m_cmdClearRoute.Click += new EventHandler(m_cmdClearRoute_Click);
			m_cmdPrint.Click += new EventHandler(m_cmdPrint_Click);
			m_lvwLocationShown.SelectionChanged += new EventHandler(m_lvwLocationShown_SelectionChanged);

			LanguageService.OnLanguageChanged += new PELDEBEX.Client.Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);
		}

		/// <summary>
		/// Only Selection[0] decides Move Up and Move Down, even with multi-select on. The count
		/// test short-circuits first, so an empty list never indexes Nodes[0]. Example: with three
		/// nodes and the middle one selected, every list button is enabled.
		/// </summary>
		private void setButtons()
		{
			m_cmdDelete.Enabled = (m_lvwLocationShown.Selection.Count != 0);
			m_cmdMoveUp.Enabled = (m_lvwLocationShown.Selection.Count != 0 && m_lvwLocationShown.Selection[0] != m_lvwLocationShown.Nodes[0]);
			m_cmdMoveDown.Enabled = (m_lvwLocationShown.Selection.Count != 0 && m_lvwLocationShown.Selection[0] != m_lvwLocationShown.Nodes[m_lvwLocationShown.Nodes.Count - 1]);
			m_cmdClearRoute.Enabled = m_isShowRoute;
			m_cmdShowRoute.Enabled = (m_lvwLocationShown.Nodes.Count > 1);
		}
		#endregion	
		#region Public Functions
		public void addLocation(Location location)
		{
			// The finally resets the flag even if appending fails. The handler call after it then
			// updates the buttons and centres the map on the new location.
			m_isBuildingList = true;
			try
			{
                DevExpress.XtraTreeList.Nodes.TreeListNode node = m_lvwLocationShown.AppendNode(new object[] { location.Address }, null);
				node.Tag = location;
				node.ImageIndex = node.SelectImageIndex = ControlIconList.Address;
				
				m_lvwLocationShown.Selection.Clear();
				m_lvwLocationShown.Selection.Add(node);
				
			}
			finally
			{
				m_isBuildingList = false;
			}
			m_lvwLocationShown_SelectionChanged(this, null);
			m_cmdShowRoute.Enabled = (m_lvwLocationShown.Nodes.Count > 1);
		} // addLocation

		public void clear()
		{
			// Only the list is emptied: the provider is not called and m_isShowRoute keeps its
			// value.
			m_lvwLocationShown.Nodes.Clear();
			m_cmdShowRoute.Enabled = (m_lvwLocationShown.Nodes.Count > 1);
		} // clear
		
		public void showRoute()
		{
			// Same path as pressing Show Route.
			m_cmdShowRoute_Click(this, null);
		} // showRoute
		#endregion	
		#region Public Properties
		/// <summary>
		/// Builds new Location objects from the text in column 0 of each node, in display order,
		/// instead of returning the Tag objects that ShowRoute sends. An empty list gives an empty
		/// array.
		/// </summary>
		public Location[] Locations
		{
			get
			{
				Location[] locations = new Location[m_lvwLocationShown.Nodes.Count];

				for (int ix = 0; ix < locations.Length; ix++)
					locations[ix] = new Location((string)m_lvwLocationShown.Nodes[ix][0]);
				
				return locations;
			}
		}
		#endregion	
		#region Control Event Handler
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_pnlLocation = new System.Windows.Forms.Panel();
            this.m_cmdDelete = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmdMoveDown = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmdMoveUp = new DevExpress.XtraEditors.SimpleButton();
            this.m_lvwLocationShown = new DevExpress.XtraTreeList.TreeList();
            this.m_colLocation = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_cmdShowRoute = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmdClearRoute = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmdPrint = new DevExpress.XtraEditors.SimpleButton();
            this.m_pnlLocation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_lvwLocationShown)).BeginInit();
            this.SuspendLayout();
            // 
            // m_pnlLocation
            // 
            this.m_pnlLocation.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.m_pnlLocation.Controls.Add(this.m_cmdDelete);
            this.m_pnlLocation.Controls.Add(this.m_cmdMoveDown);
            this.m_pnlLocation.Controls.Add(this.m_cmdMoveUp);
            this.m_pnlLocation.Controls.Add(this.m_lvwLocationShown);
            this.m_pnlLocation.Location = new System.Drawing.Point(0, 0);
            this.m_pnlLocation.Name = "m_pnlLocation";
            this.m_pnlLocation.Size = new System.Drawing.Size(280, 252);
            this.m_pnlLocation.TabIndex = 4;
            // 
            // m_cmdDelete
            // 
            this.m_cmdDelete.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.m_cmdDelete.Location = new System.Drawing.Point(256, 56);
            this.m_cmdDelete.Name = "m_cmdDelete";
            this.m_cmdDelete.Size = new System.Drawing.Size(24, 24);
            this.m_cmdDelete.TabIndex = 16;
            this.m_cmdDelete.ToolTip = "Delete Location";
            // 
            // m_cmdMoveDown
            // 
            this.m_cmdMoveDown.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.m_cmdMoveDown.Location = new System.Drawing.Point(256, 28);
            this.m_cmdMoveDown.Name = "m_cmdMoveDown";
            this.m_cmdMoveDown.Size = new System.Drawing.Size(24, 24);
            this.m_cmdMoveDown.TabIndex = 15;
            this.m_cmdMoveDown.ToolTip = "Move Down";
            // 
            // m_cmdMoveUp
            // 
            this.m_cmdMoveUp.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.m_cmdMoveUp.Location = new System.Drawing.Point(256, 0);
            this.m_cmdMoveUp.Name = "m_cmdMoveUp";
            this.m_cmdMoveUp.Size = new System.Drawing.Size(24, 24);
            this.m_cmdMoveUp.TabIndex = 14;
            this.m_cmdMoveUp.ToolTip = "Move Up";
            // 
            // m_lvwLocationShown
            // 
            this.m_lvwLocationShown.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.m_lvwLocationShown.Appearance.Empty.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.Empty.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.EvenRow.BackColor = System.Drawing.SystemColors.Window;
            this.m_lvwLocationShown.Appearance.EvenRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.EvenRow.Options.UseBackColor = true;
            this.m_lvwLocationShown.Appearance.EvenRow.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.FocusedCell.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.FocusedCell.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.FocusedRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.FocusedRow.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.FooterPanel.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.FooterPanel.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.GroupButton.BackColor = System.Drawing.SystemColors.Window;
            this.m_lvwLocationShown.Appearance.GroupButton.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.GroupButton.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.m_lvwLocationShown.Appearance.GroupButton.Options.UseBackColor = true;
            this.m_lvwLocationShown.Appearance.GroupButton.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.GroupButton.Options.UseForeColor = true;
            this.m_lvwLocationShown.Appearance.GroupFooter.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.GroupFooter.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.HideSelectionRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.HideSelectionRow.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.HorzLine.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.HorzLine.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.OddRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.OddRow.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.Preview.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.Preview.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.Row.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.Row.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.SelectedRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.SelectedRow.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.TreeLine.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.TreeLine.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.VertLine.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwLocationShown.Appearance.VertLine.Options.UseFont = true;
            this.m_lvwLocationShown.Appearance.VertLine.Options.UseTextOptions = true;
            this.m_lvwLocationShown.Appearance.VertLine.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.m_lvwLocationShown.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.m_colLocation});
            this.m_lvwLocationShown.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lvwLocationShown.Location = new System.Drawing.Point(0, 0);
            this.m_lvwLocationShown.Name = "m_lvwLocationShown";
            this.m_lvwLocationShown.OptionsBehavior.Editable = false;
            this.m_lvwLocationShown.OptionsBehavior.ShowToolTips = false;
            this.m_lvwLocationShown.OptionsMenu.EnableColumnMenu = false;
            this.m_lvwLocationShown.OptionsMenu.EnableFooterMenu = false;
            this.m_lvwLocationShown.OptionsSelection.MultiSelect = true;
            this.m_lvwLocationShown.OptionsView.ShowButtons = false;
            this.m_lvwLocationShown.OptionsView.ShowColumns = false;
            this.m_lvwLocationShown.OptionsView.ShowFocusedFrame = false;
            this.m_lvwLocationShown.OptionsView.ShowIndicator = false;
            this.m_lvwLocationShown.OptionsView.ShowRoot = false;
            this.m_lvwLocationShown.OptionsView.ShowVertLines = false;
            this.m_lvwLocationShown.Size = new System.Drawing.Size(252, 252);
            this.m_lvwLocationShown.TabIndex = 13;
            // 
            // m_colLocation
            // 
            this.m_colLocation.Caption = "Location name";
            this.m_colLocation.FieldName = "location";
            this.m_colLocation.Name = "m_colLocation";
            this.m_colLocation.OptionsColumn.AllowFocus = false;
            this.m_colLocation.VisibleIndex = 0;
            // 
            // m_cmdShowRoute
            // 
            this.m_cmdShowRoute.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom;
            this.m_cmdShowRoute.Location = new System.Drawing.Point(84, 260);
            this.m_cmdShowRoute.Name = "m_cmdShowRoute";
            this.m_cmdShowRoute.Size = new System.Drawing.Size(80, 22);
            this.m_cmdShowRoute.TabIndex = 11;
            this.m_cmdShowRoute.Text = "&Show Route";
            // 
            // m_cmdClearRoute
            // 
            this.m_cmdClearRoute.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom;
            this.m_cmdClearRoute.Location = new System.Drawing.Point(168, 260);
            this.m_cmdClearRoute.Name = "m_cmdClearRoute";
            this.m_cmdClearRoute.Size = new System.Drawing.Size(80, 22);
            this.m_cmdClearRoute.TabIndex = 12;
            this.m_cmdClearRoute.Text = "Cl&ear Route";
            // 
            // m_cmdPrint
            // 
            this.m_cmdPrint.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom;
            this.m_cmdPrint.Location = new System.Drawing.Point(0, 260);
            this.m_cmdPrint.Name = "m_cmdPrint";
            this.m_cmdPrint.Size = new System.Drawing.Size(80, 22);
            this.m_cmdPrint.TabIndex = 13;
            this.m_cmdPrint.Text = "&Print";
            // 
            // ctrlLocationShown
            // 
            this.Controls.Add(this.m_cmdPrint);
            this.Controls.Add(this.m_cmdClearRoute);
            this.Controls.Add(this.m_pnlLocation);
            this.Controls.Add(this.m_cmdShowRoute);
            this.Name = "ctrlLocationShown";
            this.Size = new System.Drawing.Size(280, 288);
            this.m_pnlLocation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_lvwLocationShown)).EndInit();
            this.ResumeLayout(false);

		} // InitializeComponent

		#endregion			
		private void m_lvwLocationShown_SelectionChanged(object sender, System.EventArgs e)
		{
			// add, move and delete call this handler directly with null arguments once their
			// changes are done.
			if (m_isBuildingList) return;

			setButtons();
			if (m_lvwLocationShown.Selection.Count != 0)
			{
				Location location = (Location)m_lvwLocationShown.Selection[0].Tag;
				m_mapProvider.CenterLocation(location);
			}
		} // m_lvwLocationShown_SelectionChanged

		private void m_cmdShowRoute_Click(object sender, System.EventArgs e)
		{
			ShowRoute();
		} // m_cmdShowRoute_Click

		public void ShowRoute()
		{			
			// With fewer than two nodes nothing is sent and m_isShowRoute keeps its value.
			if (m_lvwLocationShown.Nodes.Count < 2) return;

			Location[] locations = new Location[m_lvwLocationShown.Nodes.Count];
			// Tags are read in display order, so moving a node changes the route order.
			for (int ix = 0; ix < locations.Length; ix++)
				locations[ix] = (Location)m_lvwLocationShown.Nodes[ix].Tag;

			m_mapProvider.ShowRoute(locations);
			m_isShowRoute = true;
			setButtons();
		} // ShowRoute

		private void m_cmdClearRoute_Click(object sender, System.EventArgs e)
		{
			m_mapProvider.ClearRoute();
			m_isShowRoute = false;
			setButtons();
		} // m_cmdClearRoute_Click

		private void m_cmdPrint_Click(object sender, System.EventArgs e)
		{
			m_mapProvider.Print();
		}

		private void m_cmdMoveUp_Click(object sender, EventArgs e)
		{
			// The button is enabled only when something is selected, so Selection[0] exists.
			// Example: with ix 2, the provider moves its entry first, then the node goes to index
			// 1.
			int ix = m_lvwLocationShown.Nodes.IndexOf(m_lvwLocationShown.Selection[0]);
			if (ix < 1) return;			
			
			if (!m_mapProvider.MoveUp(ix)) return;
			m_lvwLocationShown.SetNodeIndex(m_lvwLocationShown.Nodes[ix], ix - 1);
			// After SetNodeIndex the moved node sits at ix - 1. The handler call then re-checks
			// the buttons and recentres the map.
			m_lvwLocationShown.SetFocusedNode(m_lvwLocationShown.Nodes[ix - 1]);
			m_lvwLocationShown_SelectionChanged(this, null);
		} // m_cmdMoveUp_Click

		private void m_cmdMoveDown_Click(object sender, EventArgs e)
		{
			int ix = m_lvwLocationShown.Nodes.IndexOf(m_lvwLocationShown.Selection[0]);
			if (ix >= m_lvwLocationShown.Nodes.Count) return;	
		
			// The list is reordered only if the provider accepts the move. Example: with three
			// nodes and ix 0, the node goes to index 1.
			if (!m_mapProvider.MoveDown(ix)) return;
			m_lvwLocationShown.SetNodeIndex(m_lvwLocationShown.Nodes[ix], ix + 1);
			m_lvwLocationShown.SetFocusedNode(m_lvwLocationShown.Nodes[ix + 1]);
			m_lvwLocationShown_SelectionChanged(this, null);
		} // m_cmdMoveDown_Click

		private void m_cmdDelete_Click(object sender, EventArgs e)
		{
			// The provider drops the location before its node leaves the list. If a route was
			// shown, it is cleared and redrawn only when at least two nodes remain. With one node
			// left, it stays cleared and m_isShowRoute is false.
			m_isBuildingList = true;
			try
			{
				Location location = (Location)m_lvwLocationShown.Selection[0].Tag;
				m_mapProvider.RemoveLocation(location);
				m_lvwLocationShown.Nodes.Remove(m_lvwLocationShown.Selection[0]);
				if (m_isShowRoute)
				{
					m_cmdClearRoute_Click(this, null);
					if (m_lvwLocationShown.Nodes.Count > 1) m_cmdShowRoute_Click(this, null);
				}
			}
			finally
			{
				m_isBuildingList = false;
			}
			m_lvwLocationShown_SelectionChanged(this, null);
		} // m_cmdDelete_Click
		#endregion
		#region Language Support
		private delegate void changeUILanguageDlg();
		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{
			// The event may be raised off the UI thread. BeginInvoke queues the relabel on the
			// control's thread without blocking the caller.
			if (InvokeRequired)
				BeginInvoke(new changeUILanguageDlg(changeUILanguage));
			else
				changeUILanguage();
		} // LanguageService_OnLanguageChanged

		private void changeUILanguage()
		{
			// When the service is disabled, the designer texts stay. Print takes its label from a
			// shared common key.
			if (!LanguageService.Enabled) return;
			
			m_cmdShowRoute.Text = LanguageService.GetString("Form.Map.Main.ctrlLocationShown.m_cmdShowRoute");
			m_cmdClearRoute.Text = LanguageService.GetString("Form.Map.Main.ctrlLocationShown.m_cmdClearRoute");
			
			m_cmdPrint.Text = LanguageService.GetString("Common.Button.Print");
		} // changeUILanguage
		#endregion		
	} // ctrlLocationShown
} // PELDEBEX.Client.Map.Main
