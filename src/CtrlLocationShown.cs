/*
 * A DevExpress user control that shows an ordered list of map locations and mirrors each edit to
 * an IMapProvider. Side buttons move the selected entry up or down or remove it. Bottom buttons
 * draw or clear a route through all entries, or print. The m_isUpdating flag silences the
 * selection handler while nodes change; the handler is then called once by hand to refresh the
 * buttons and center the map on the selection. m_isRouteShown records whether a route is drawn,
 * and the language event relabels the bottom buttons on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Map.IProvider;

namespace PELDEBEX.Client.Map.Main;

/// <summary>
/// UserControl: CtrlLocationShown
/// </summary>
public class CtrlLocationShown : XtraUserControl
{
    private readonly IContainer components = default;
    private Panel m_pnlLocation;
    private SimpleButton m_btnMoveDown;
    private SimpleButton m_btnMoveUp;
    private TreeListColumn m_colLocation;
    private TreeList m_lvwLocationShown;
    private SimpleButton m_btnShowRoute;
    private SimpleButton m_btnClearRoute;
    /// <summary>
    /// Set true by ShowRoute and false by ClearRoute_Click; EnableButtons reads it to enable Clear
    /// Route, and Remove_Click reads it to decide whether to redraw.
    /// </summary>
    private bool m_isRouteShown;
    private SimpleButton m_btnRemove;
    /// <summary>
    /// While true, LocationShown_SelectionChanged returns at once, so selection changes made in
    /// code do not recenter the map part-way through an edit.
    /// </summary>
    private bool m_isUpdating = default;
    private SimpleButton m_btnPrint;
    private readonly IMapProvider m_mapProvider = default;

    /// <summary>
    /// Initializes a new instance of the <see cref="CtrlLocationShown"/> class.
    /// </summary>
    /// <param name="mapProvider">The map provider.</param>
    public CtrlLocationShown(
        IMapProvider mapProvider)
    {
        // InitializeComponent must run before the next two calls, because they use the controls it
        // creates.
        this.m_mapProvider = mapProvider;
        this.InitializeComponent();
        this.InitializeControls();
        this.SubscribeEvents();
    }

    #region Methods

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // LanguageService is static, so without this unsubscribe its event would keep a
            // reference to this control after disposal.
            LanguageService.LanguageChanged -= this.LanguageService_LanguageChanged;

            this.components?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Initializes the components.
    /// </summary>
    private void InitializeControls()
    {
        this.SuspendLayout();

        this.m_btnMoveUp.Image = ControlIconList.ImageList.Images[ControlIconList.MoveUp];
        this.m_btnMoveDown.Image = ControlIconList.ImageList.Images[ControlIconList.MoveDown];
        this.m_btnRemove.Image = ControlIconList.ImageList.Images[ControlIconList.RemoveBlack];

        this.m_lvwLocationShown.StateImageList = this.m_lvwLocationShown.SelectImageList = ControlIconList.ImageList;

        this.EnableButtons();
        this.SetLanguage();

        this.ResumeLayout(false);
    }

    /// <summary>
    /// Used to subscribe to events, performed last in the constructor.
    /// </summary>
    private void SubscribeEvents()
    {
        this.m_btnMoveUp.Click += new EventHandler(this.MoveUp_Click);
        this.m_btnMoveDown.Click += new EventHandler(this.MoveDown_Click);
        this.m_btnRemove.Click += new EventHandler(this.Remove_Click);

        this.m_btnShowRoute.Click += new EventHandler(this.ShowRoute_Click);
        this.m_btnClearRoute.Click += new EventHandler(this.ClearRoute_Click);
        this.m_btnPrint.Click += new EventHandler(this.Print_Click);

        this.m_lvwLocationShown.SelectionChanged += new EventHandler(this.LocationShown_SelectionChanged);

        LanguageService.LanguageChanged += new LanguageChangedDlg(this.LanguageService_LanguageChanged);
    }

    #region Properties

    /// <summary>
    /// Builds new Location objects from each node's first column, the address text, rather than
    /// returning the Location objects stored in the node Tags.
    /// </summary>
    public Location[] Locations
    {
        get
        {
            Location[] locations = new Location[this.m_lvwLocationShown.Nodes.Count];
            for (int i = 0; i < locations.Length; i++)
            {
                locations[i] = new Location((string)this.m_lvwLocationShown.Nodes[i][0]);
            }
            return locations;
        }
    }

    #endregion Properties

    #region EventHandlers

    private void MoveUp_Click(object sender, EventArgs e)
    {
        // Selection[0] needs a selected node; EnableButtons disables this button when nothing is
        // selected or the first node is selected.
        int index = this.m_lvwLocationShown.Nodes.IndexOf(this.m_lvwLocationShown.Selection[0]);

        if (index < 1) return;
        // The provider is asked first, and the list row moves only if the provider returns true.
        if (!this.m_mapProvider.MoveUp(index)) return;

        // Example: a node at index 2 moves to index 1 and gets focus; the handler is then called
        // by hand to update the buttons and recenter the map.
        this.m_lvwLocationShown.SetNodeIndex(this.m_lvwLocationShown.Nodes[index], index - 1);
        this.m_lvwLocationShown.SetFocusedNode(this.m_lvwLocationShown.Nodes[index - 1]);
        this.LocationShown_SelectionChanged(this, null);
    }

    private void MoveDown_Click(object sender, EventArgs e)
    {
        int index = this.m_lvwLocationShown.Nodes.IndexOf(this.m_lvwLocationShown.Selection[0]);

        if (index >= this.m_lvwLocationShown.Nodes.Count) return;
        if (!this.m_mapProvider.MoveDown(index)) return;

        // The list follows the provider only after it accepted the move; the node then moves down
        // one place and takes focus.
        this.m_lvwLocationShown.SetNodeIndex(this.m_lvwLocationShown.Nodes[index], index + 1);
        this.m_lvwLocationShown.SetFocusedNode(this.m_lvwLocationShown.Nodes[index + 1]);
        this.LocationShown_SelectionChanged(this, null);
    }

    private void Remove_Click(object sender, EventArgs e)
    {
        // Set before removing the node so the selection change caused by the removal does not run
        // the handler part-way through.
        m_isUpdating = true;
        try
        {
            int index = this.m_lvwLocationShown.Nodes.IndexOf(this.m_lvwLocationShown.Selection[0]);
            this.m_mapProvider.RemoveLocation(index);

            this.m_lvwLocationShown.Nodes.RemoveAt(index);

            // A drawn route is cleared and redrawn only while at least two locations remain.
            // Example: three locations minus one redraws a route through two; two minus one leaves
            // the route cleared.
            if (m_isRouteShown)
            {
                this.ClearRoute_Click(this, null);
                if (this.m_lvwLocationShown.Nodes.Count > 1)
                {
                    this.ShowRoute_Click(this, null);
                }
            }
        }
        finally
        {
            m_isUpdating = false;
        }
        // Runs after the flag is reset, so buttons and map center reflect the final state once.
        this.LocationShown_SelectionChanged(this, null);
    }

    private void ShowRoute_Click(object sender, EventArgs e)
    {
        this.ShowRoute();
    }

    private void ClearRoute_Click(object sender, EventArgs e)
    {
        this.m_mapProvider.ClearRoute();

        m_isRouteShown = false;
        this.EnableButtons();
    }

    private void Print_Click(object sender, EventArgs e)
    {
        this.m_mapProvider.Print();
    }

    private void LocationShown_SelectionChanged(object sender, EventArgs e)
    {
        if (m_isUpdating)
        {
            return;
        }

        this.EnableButtons();

        if (this.m_lvwLocationShown.Selection.Count != 0)
        {
            // The Tag holds the Location object that AddLocation stored.
            Location location = (Location)this.m_lvwLocationShown.Selection[0].Tag;

            this.m_mapProvider.CenterLocation(location);
        }
    }

    private void LanguageService_LanguageChanged(object sender, string language)
    {
        if (this.InvokeRequired)
        {
            // The event may arrive on another thread; BeginInvoke queues SetLanguage on the UI
            // thread without waiting for it.
            this.BeginInvoke((Action)(SetLanguage));
            return;
        }
        this.SetLanguage();
    }

    #endregion EventHandlers

    #region Methods

    /// <summary>
    /// Adds a location at the end of the locations list.
    /// </summary>
    public void AddLocation(Location location)
    {
        m_isUpdating = true;
        try
        {
            // The single column holds the address text, which the Locations property later reads
            // back.
            TreeListNode node = this.m_lvwLocationShown.AppendNode(new object[] { location.Address }, null);
            node.Tag = location;
            node.ImageIndex = node.SelectImageIndex = ControlIconList.Address;
            // The new node becomes the only selection, so the map centers on it below.
            m_lvwLocationShown.Selection.Clear();
            m_lvwLocationShown.Selection.Add(node);
        }
        finally
        {
            m_isUpdating = false;
        }

        this.LocationShown_SelectionChanged(this, null);
        // A route needs at least two locations.
        this.m_btnShowRoute.Enabled = (this.m_lvwLocationShown.Nodes.Count > 1);
    }

    public void Clear()
    {
        // Only the tree list is emptied here; nothing is sent to the map provider.
        m_lvwLocationShown.Nodes.Clear();
        this.m_btnShowRoute.Enabled = (this.m_lvwLocationShown.Nodes.Count > 1);
    }

    /// <summary>
    /// Enables/disables buttons.
    /// </summary>
    private void EnableButtons()
    {
        m_btnRemove.Enabled = (m_lvwLocationShown.Selection.Count != 0);
        // Move Up is off for the first node and Move Down is off for the last, so with one node
        // both are off. The count test runs first, so Nodes[0] is never read on an empty list.
        this.m_btnMoveUp.Enabled = (this.m_lvwLocationShown.Selection.Count != 0 && this.m_lvwLocationShown.Selection[0] != this.m_lvwLocationShown.Nodes[0]);
        this.m_btnMoveDown.Enabled = (this.m_lvwLocationShown.Selection.Count != 0 && this.m_lvwLocationShown.Selection[0] != this.m_lvwLocationShown.Nodes[this.m_lvwLocationShown.Nodes.Count - 1]);
        this.m_btnClearRoute.Enabled = m_isRouteShown;
        this.m_btnShowRoute.Enabled = (this.m_lvwLocationShown.Nodes.Count > 1);
    }

    public void ShowRoute()
    {
        // With fewer than two locations nothing is drawn and m_isRouteShown keeps its value.
        if (this.m_lvwLocationShown.Nodes.Count < 2)
        {
            return;
        }

        Location[] locations = new Location[this.m_lvwLocationShown.Nodes.Count];
        for (int i = 0; i < locations.Length; i++)
        {
            // Uses the stored Tag objects in list order, so the route follows the order set with
            // the move buttons.
            locations[i] = (Location)this.m_lvwLocationShown.Nodes[i].Tag;
        }

        this.m_mapProvider.ShowRoute(locations);

        m_isRouteShown = true;
        this.EnableButtons();
    }

    private void SetLanguage()
    {
        // nameof passes the field name as the lookup key for the translated text.
        m_btnShowRoute.Text = LanguageService.GetString(nameof(m_btnShowRoute));
        m_btnClearRoute.Text = LanguageService.GetString(nameof(m_btnClearRoute));
        this.m_btnPrint.Text = LanguageService.GetString(nameof(m_btnPrint));
    }
    #endregion Methods

    #region Windows Form Designer generated code

    /// <summary>
    /// Lays out the panel with the list and the three 24-pixel side buttons, plus the three
    /// 80-pixel buttons anchored along the bottom edge.
    /// </summary>
    private void InitializeComponent()
    {
        this.m_pnlLocation = new Panel();
        this.m_btnRemove = new SimpleButton();
        this.m_btnMoveDown = new SimpleButton();
        this.m_btnMoveUp = new SimpleButton();
        this.m_lvwLocationShown = new TreeList();
        this.m_colLocation = new TreeListColumn();
        this.m_btnShowRoute = new SimpleButton();
        this.m_btnClearRoute = new SimpleButton();
        this.m_btnPrint = new SimpleButton();
        m_pnlLocation.SuspendLayout();
        ((ISupportInitialize)(m_lvwLocationShown)).BeginInit();
        this.SuspendLayout();
        //
        // m_pnlLocation
        //
        m_pnlLocation.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
        m_pnlLocation.Controls.Add(this.m_btnRemove);
        m_pnlLocation.Controls.Add(this.m_btnMoveDown);
        m_pnlLocation.Controls.Add(this.m_btnMoveUp);
        m_pnlLocation.Controls.Add(m_lvwLocationShown);
        m_pnlLocation.Location = new Point(0, 0);
        m_pnlLocation.Name = "m_pnlLocation";
        m_pnlLocation.Size = new Size(280, 252);
        m_pnlLocation.TabIndex = 4;
        //
        // m_btnRemove
        //
        this.m_btnRemove.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
        this.m_btnRemove.Location = new Point(256, 56);
        this.m_btnRemove.Name = "m_btnRemove";
        this.m_btnRemove.Size = new Size(24, 24);
        this.m_btnRemove.TabIndex = 16;
        this.m_btnRemove.ToolTip = "Remove";
        //
        // m_btnMoveDown
        //
        this.m_btnMoveDown.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
        this.m_btnMoveDown.Location = new Point(256, 28);
        this.m_btnMoveDown.Name = "m_btnMoveDown";
        this.m_btnMoveDown.Size = new Size(24, 24);
        this.m_btnMoveDown.TabIndex = 15;
        this.m_btnMoveDown.ToolTip = "Move Down";
        //
        // m_btnMoveUp
        //
        this.m_btnMoveUp.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
        this.m_btnMoveUp.Location = new Point(256, 0);
        this.m_btnMoveUp.Name = "m_btnMoveUp";
        this.m_btnMoveUp.Size = new Size(24, 24);
        this.m_btnMoveUp.TabIndex = 14;
        this.m_btnMoveUp.ToolTip = "Move Up";
        //
        // m_lvwLocationShown
        //
        this.m_lvwLocationShown.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
        this.m_lvwLocationShown.Appearance.Empty.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.Empty.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.EvenRow.BackColor = SystemColors.Window;
        this.m_lvwLocationShown.Appearance.EvenRow.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.EvenRow.Options.UseBackColor = true;
        this.m_lvwLocationShown.Appearance.EvenRow.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.FocusedCell.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.FocusedCell.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.FocusedRow.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.FocusedRow.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.FooterPanel.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.FooterPanel.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.GroupButton.BackColor = SystemColors.Window;
        this.m_lvwLocationShown.Appearance.GroupButton.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.GroupButton.ForeColor = SystemColors.ControlDark;
        this.m_lvwLocationShown.Appearance.GroupButton.Options.UseBackColor = true;
        this.m_lvwLocationShown.Appearance.GroupButton.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.GroupButton.Options.UseForeColor = true;
        this.m_lvwLocationShown.Appearance.GroupFooter.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.GroupFooter.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.HideSelectionRow.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.HideSelectionRow.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.HorzLine.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.HorzLine.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.OddRow.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.OddRow.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.Preview.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.Preview.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.Row.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.Row.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.SelectedRow.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.SelectedRow.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.TreeLine.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.TreeLine.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.VertLine.Font = new Font("Segoe UI", 8F);
        this.m_lvwLocationShown.Appearance.VertLine.Options.UseFont = true;
        this.m_lvwLocationShown.Appearance.VertLine.Options.UseTextOptions = true;
        this.m_lvwLocationShown.Appearance.VertLine.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
        this.m_lvwLocationShown.Columns.AddRange(new TreeListColumn[] { this.m_colLocation });
        this.m_lvwLocationShown.Font = new Font("Segoe UI", 7F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.m_lvwLocationShown.Location = new Point(0, 0);
        this.m_lvwLocationShown.Name = "m_lvwLocationShown";
        this.m_lvwLocationShown.OptionsBehavior.Editable = false;
        this.m_lvwLocationShown.OptionsBehavior.ShowToolTips = false;
        this.m_lvwLocationShown.OptionsMenu.EnableColumnMenu = false;
        this.m_lvwLocationShown.OptionsMenu.EnableFooterMenu = false;
        this.m_lvwLocationShown.OptionsSelection.MultiSelect = true;
        this.m_lvwLocationShown.OptionsView.ShowButtons = false;
        this.m_lvwLocationShown.OptionsView.ShowColumns = false;
        this.m_lvwLocationShown.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
        this.m_lvwLocationShown.OptionsView.ShowIndicator = false;
        this.m_lvwLocationShown.OptionsView.ShowRoot = false;
        this.m_lvwLocationShown.OptionsView.ShowVertLines = false;
        this.m_lvwLocationShown.Size = new Size(252, 252);
        this.m_lvwLocationShown.TabIndex = 13;
        //
        // m_colLocation
        //
        this.m_colLocation.Caption = "Location";
        this.m_colLocation.FieldName = "m_colLocation";
        this.m_colLocation.Name = "m_colLocation";
        this.m_colLocation.OptionsColumn.AllowFocus = false;
        this.m_colLocation.VisibleIndex = 0;
        //
        // m_btnShowRoute
        //
        this.m_btnShowRoute.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
        this.m_btnShowRoute.Location = new Point(84, 260);
        this.m_btnShowRoute.Name = "m_btnShowRoute";
        this.m_btnShowRoute.Size = new Size(80, 22);
        this.m_btnShowRoute.TabIndex = 11;
        this.m_btnShowRoute.Text = "&Show Route";
        //
        // m_btnClearRoute
        //
        this.m_btnClearRoute.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
        this.m_btnClearRoute.Location = new Point(168, 260);
        this.m_btnClearRoute.Name = "m_btnClearRoute";
        this.m_btnClearRoute.Size = new Size(80, 22);
        this.m_btnClearRoute.TabIndex = 12;
        this.m_btnClearRoute.Text = "Clear &Route";
        //
        // m_btnPrint
        //
        this.m_btnPrint.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
        this.m_btnPrint.Location = new Point(0, 260);
        this.m_btnPrint.Name = "m_btnPrint";
        this.m_btnPrint.Size = new Size(80, 22);
        this.m_btnPrint.TabIndex = 13;
        this.m_btnPrint.Text = "&Print";
        //
        // CtrlLocationShown
        //
        this.Controls.Add(this.m_btnPrint);
        this.Controls.Add(this.m_btnClearRoute);
        this.Controls.Add(m_pnlLocation);
        this.Controls.Add(this.m_btnShowRoute);
        this.Name = "CtrlLocationShown";
        this.Size = new Size(280, 288);
        m_pnlLocation.ResumeLayout(false);
        ((ISupportInitialize)(m_lvwLocationShown)).EndInit();
        this.ResumeLayout(false);
    }

    #endregion Windows Form Designer generated code
    #endregion
}
