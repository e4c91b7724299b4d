/*
 * Lets the user type an address and add it as a Location to both a map provider and an embedded
 * ctrlLocationShown list, which also shows the route. The combo box's Tag holds the Location
 * behind the current text; any edit clears it, so Add and Edit build a new Location from the raw
 * text unless one was loaded or confirmed in the detail dialog. InitializeComponent must run
 * before InitControls and InitEvents, which use the controls it creates. The control subscribes to
 * a static language-change event and unsubscribes in Dispose.
 */
namespace PELDEBEX.Client.Map.Main
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using PELDEBEX.Client.Map.IProvider;
    using DevExpress.XtraEditors;
    using System.Resources;

    public class ctrlLocationList : DevExpress.XtraEditors.XtraUserControl
	{
		/// <summary>
		/// Decides which locations are accepted; the list only shows locations this provider
		/// accepted.
		/// </summary>
		private readonly IMapProvider m_mapProvider = null;
		private Panel m_pnlLocationShown;
		private Label m_lblLocationList;
        private SimpleButton m_cmdAdd;
        private SimpleButton m_cmdEdit;
        /// <summary>
        /// Declared as TextEdit but InitializeComponent assigns a ComboBoxEdit to it.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit m_txtLocation;
        private ctrlLocationShown m_ctrlLocationShown;
		private readonly System.ComponentModel.IContainer components = null;
		public ctrlLocationList(IMapProvider mapProvider)
		{
			this.m_mapProvider = mapProvider;

            // Creates the designer controls first, because InitControls adds to m_pnlLocationShown
            // and InitEvents attaches handlers to the buttons and text box.
            this.InitializeComponent();

            this.InitControls(mapProvider);
            this.InitEvents();
		}

		#region Utility Functions [ InitControls ]
        private void InitControls(IMapProvider mapProvider)
        {
            this.SuspendLayout();

            // The shown list gets the same provider as this control.
            this.m_ctrlLocationShown = new PELDEBEX.Client.Map.Main.ctrlLocationShown(mapProvider);
            this.m_ctrlLocationShown.Dock = DockStyle.Fill;

            this.m_pnlLocationShown.Controls.Add(this.m_ctrlLocationShown);

            // Starts with Add disabled when the box is empty.
            this.SetButtons();

            this.ChangeUILanguage();

            this.ResumeLayout(false);
        }

        private void InitEvents()
        {
            this.m_txtLocation.EditValueChanged += new EventHandler(m_txtLocation_EditValueChanged);
            this.m_txtLocation.Leave += new EventHandler(m_txtLocation_Leave);
            this.m_cmdAdd.Click += new EventHandler(m_cmdAdd_Click);
            this.m_cmdEdit.Click += new EventHandler(m_cmdEdit_Click);

            // Static event; the reference it keeps to this control is released only by the
            // unsubscription in Dispose.
            Language.LanguageService.OnLanguageChanged += new Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                // A new delegate instance still removes the earlier subscription, because
                // delegates compare equal by target and method.
                Language.LanguageService.OnLanguageChanged -= new Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);

				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        private void SetButtons()
        {
            // Whitespace-only text such as "   " counts as empty and disables Add.
            this.m_cmdAdd.Enabled = !string.IsNullOrEmpty(this.m_txtLocation.Text.Trim());
        }
		#endregion

        public void LoadLocations(Location[] locations, int selectIndex, bool ifAddLocation, bool ifShowRoute)
        {
            // Clamps an index past the end to the last entry, so 3 locations with selectIndex 7
            // selects index 2. An empty array leaves the box as it is.
            if (locations.Length <= selectIndex) selectIndex = locations.Length - 1;
            if (locations.Length > 0)
            {
                this.m_txtLocation.Tag = locations[selectIndex];
                m_txtLocation.Text = locations[selectIndex].Address;
                // Setting Text raises EditValueChanged, which nulls Tag, so Tag is set again after
                // Text to keep the loaded Location.
                this.m_txtLocation.Tag = locations[selectIndex];
            }

            if (ifAddLocation)
            {
                // Rebuilds the shown list, keeping only the entries the provider accepts.
                this.m_ctrlLocationShown.clear();

                for (int i = 0; i < locations.Length; i++)
                {
                    if (this.m_mapProvider.AddLocation(locations[i])) this.m_ctrlLocationShown.addLocation(locations[i]);
                }
            }

            if (ifShowRoute) this.m_ctrlLocationShown.showRoute();
        }

        public void Clear()
        {
            this.m_txtLocation.Tag = null;
            this.m_txtLocation.Text = null;
        }

        public Location[] Locations
        {
            get { return this.m_ctrlLocationShown.Locations; }
        }

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ctrlLocationList));
            this.m_lblLocationList = new System.Windows.Forms.Label();
            this.m_pnlLocationShown = new System.Windows.Forms.Panel();
            this.m_cmdAdd = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmdEdit = new DevExpress.XtraEditors.SimpleButton();
            this.m_txtLocation = new DevExpress.XtraEditors.ComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtLocation.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lblLocationList
            // 
            this.m_lblLocationList.AutoSize = true;
            this.m_lblLocationList.Location = new System.Drawing.Point(6, 6);
            this.m_lblLocationList.Name = "m_lblLocationList";
            this.m_lblLocationList.Size = new System.Drawing.Size(197, 16);
            this.m_lblLocationList.TabIndex = 1;
            this.m_lblLocationList.Text = "Please type or select an address here:";
            // 
            // m_pnlLocationShown
            // 
            this.m_pnlLocationShown.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pnlLocationShown.Location = new System.Drawing.Point(8, 72);
            this.m_pnlLocationShown.Name = "m_pnlLocationShown";
            this.m_pnlLocationShown.Size = new System.Drawing.Size(198, 296);
            this.m_pnlLocationShown.TabIndex = 4;
            // 
            // m_cmdAdd
            // 
            this.m_cmdAdd.Image = ((System.Drawing.Image)(resources.GetObject("m_cmdAdd.Image")));
            this.m_cmdAdd.Location = new System.Drawing.Point(8, 44);
            this.m_cmdAdd.Name = "m_cmdAdd";
            this.m_cmdAdd.Size = new System.Drawing.Size(75, 22);
            this.m_cmdAdd.TabIndex = 10;
            this.m_cmdAdd.Text = "&Add";
            // 
            // m_cmdEdit
            // 
            this.m_cmdEdit.Image = ((System.Drawing.Image)(resources.GetObject("m_cmdEdit.Image")));
            this.m_cmdEdit.Location = new System.Drawing.Point(88, 44);
            this.m_cmdEdit.Name = "m_cmdEdit";
            this.m_cmdEdit.Size = new System.Drawing.Size(75, 22);
            this.m_cmdEdit.TabIndex = 11;
            this.m_cmdEdit.Text = "&Edit";
            // 
            // m_txtLocation
            // 
            this.m_txtLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtLocation.Location = new System.Drawing.Point(8, 20);
            this.m_txtLocation.Name = "m_txtLocation";
            this.m_txtLocation.Size = new System.Drawing.Size(198, 20);
            this.m_txtLocation.TabIndex = 12;
            // 
            // ctrlLocationList
            // 
            this.Controls.Add(this.m_txtLocation);
            this.Controls.Add(this.m_cmdEdit);
            this.Controls.Add(this.m_pnlLocationShown);
            this.Controls.Add(this.m_lblLocationList);
            this.Controls.Add(this.m_cmdAdd);
            this.Name = "ctrlLocationList";
            this.Size = new System.Drawing.Size(213, 374);
            ((System.ComponentModel.ISupportInitialize)(this.m_txtLocation.Properties)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        private void m_txtLocation_EditValueChanged(object sender, EventArgs e)
        {
            // Any edit detaches the text from its Location, so a typed address is never saved with
            // coordinates from an older selection.
            this.m_txtLocation.Tag = null;
            this.SetButtons();
        }

        private void m_txtLocation_Leave(object sender, EventArgs e)
        {
            this.m_cmdAdd.Enabled = !string.IsNullOrEmpty(this.m_txtLocation.Text.Trim());
        }

        private void m_cmdAdd_Click(object sender, EventArgs e)
        {
            // Reuses the loaded or dialog-confirmed Location when there is one, and otherwise
            // builds one from the current text.
            Location location = this.m_txtLocation.Tag as Location;
            if (location == null)
            {
                location = new Location(this.m_txtLocation.Text);
            }

            this.AddLocation(location);
        }

        public void AddLocation(Location location)
        {
            // The location reaches the list only if the provider reports that it accepted it; the
            // route is refreshed only in that case and only when enabled in the config.
            if (this.m_mapProvider.AddLocation(location))
            {
                this.m_ctrlLocationShown.addLocation(location);
                if (Config.Map.IfShowRoute) this.m_ctrlLocationShown.ShowRoute();
            }
        }

        private void m_cmdEdit_Click(object sender, EventArgs e)
        {
            Location location = this.m_txtLocation.Tag as Location;
            if (location == null)
            {
                location = new Location(this.m_txtLocation.Text);
            }

            // The dialog edits a copy seeded from the current Location; a Cancel leaves the box
            // unchanged.
            using (frmAddressDetail addDlg = new frmAddressDetail())
            {
                addDlg.Address = location;
                if (addDlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    this.m_txtLocation.Text = addDlg.Address.Address;
                    // Tag is set after Text because setting Text clears it through
                    // EditValueChanged.
                    this.m_txtLocation.Tag = addDlg.Address;
                }
            }
        }

        public SimpleButton CmdAdd
        {
            get { return m_cmdAdd; }
        }

        #region Language Support

        private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            // The event may be raised off the UI thread, so the update is queued to the control's
            // thread with BeginInvoke.
            if (this.InvokeRequired)
                this.BeginInvoke(new ChangeUILanguageDlg(this.ChangeUILanguage));
            else
                this.ChangeUILanguage();
        }

        private delegate void ChangeUILanguageDlg();
        private void ChangeUILanguage()
        {
            // With the language service disabled, the designer texts stay as they are.
            if (!Language.LanguageService.Enabled) return;

            this.m_lblLocationList.Text = Language.LanguageService.GetString("Form.Map.Main.ctrlLocationList.m_lblLocationList");
            this.m_cmdAdd.Text = Language.LanguageService.GetString("Common.Button.Add");
            this.m_cmdEdit.Text = Language.LanguageService.GetString("Common.Button.Edit");
        }
        #endregion
    }
}
