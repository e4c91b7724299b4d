/*
 * A WinForms user control where the user types an address and adds it as a Location to a map
 * provider and to an embedded CtrlLocationShown list. The address box's Tag holds a Location set
 * by LoadLocations or the detail dialog. Any edit to the box clears the Tag, so Add and Details
 * then build a new Location from the raw text. Language-change events relabel the texts, switching
 * to the UI thread when needed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Map.IProvider;

namespace PELDEBEX.Client.Map.Main
{
	public class CtrlLocationList : DevExpress.XtraEditors.XtraUserControl
	{

        private Panel m_pnlLocationShown;
        private Label m_lblLocations;
        private DevExpress.XtraEditors.SimpleButton btnAdd;
        private DevExpress.XtraEditors.SimpleButton btnDetail;
        private DevExpress.XtraEditors.TextEdit m_cmbAddress;
        /// <summary>
        /// The same provider is handed to the embedded CtrlLocationShown, and every add goes
        /// through it before the list shows the location.
        /// </summary>
        private readonly IMapProvider m_mapProvider;
        private readonly System.ComponentModel.IContainer components;
        private CtrlLocationShown m_ctrlLocationShown;

		public CtrlLocationList(IMapProvider mapProvider)
		{
			InitializeComponent();

			m_mapProvider = mapProvider;

			// Runs after InitializeComponent because it adds the list to m_pnlLocationShown, which
			// the designer code creates.
			GenerateControls(mapProvider);

			// Handlers are attached only after the controls exist and the first refresh has run.
			InitEvents();
		}

		void GenerateControls(IMapProvider mapProvider)
		{
            this.SuspendLayout();
			m_ctrlLocationShown = new CtrlLocationShown(mapProvider);
			m_ctrlLocationShown.Dock = DockStyle.Fill;
			m_pnlLocationShown.Controls.Add(m_ctrlLocationShown);
			RefreshControls();
            RefreshLanguage();
            this.ResumeLayout(false);
		}

        private void InitEvents()
        {
            m_cmbAddress.EditValueChanged += new EventHandler(m_cmbAddress_EditValueChanged);
            m_cmbAddress.Leave += new EventHandler(m_cmbAddress_Leave);
            btnAdd.Click += new EventHandler(btnAdd_Click);
            btnDetail.Click += new EventHandler(btnDetail_Click);

            LanguageService.LanguageChanged += LanguageService_LanguageChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // LanguageService is used as a static event source, so the handler is removed here
                // or it would keep being called for this disposed control.
                LanguageService.LanguageChanged -= LanguageService_LanguageChanged;
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        void RefreshControls()
		{
            // Whitespace-only text counts as empty, so "   " leaves Add disabled.
            btnAdd.Enabled = !string.IsNullOrEmpty(m_cmbAddress.Text.Trim());
		}

        /// <summary>
        /// Load locations
        /// </summary>
        public void LoadLocations(IList<Location> locations, int selectIndex, bool ifAddLocation, bool ifShowRoute)
        {
            // Clamps an index that is too large to the last item, e.g. 3 locations with
            // selectIndex 5 gives 2; an empty list gives -1, which the next check keeps from being
            // used.
            if (locations.Count <= selectIndex) selectIndex = locations.Count - 1;

            // An empty list leaves the box as it is.
            if (locations.Count > 0)
            {
                m_cmbAddress.Text = locations[selectIndex].Address;
                // Tag is set after Text because the EditValueChanged handler clears Tag when the
                // text changes.
                m_cmbAddress.Tag = locations[selectIndex];
            }
            if (ifAddLocation)
            {
                // The shown list is emptied but the provider is not, so it may already hold
                // earlier locations.
                m_ctrlLocationShown.Clear();
                foreach (Location location in locations)
                {
                    // Only locations the provider accepts reach the shown list.
                    if (m_mapProvider.AddLocation(location))
                    {
                        m_ctrlLocationShown.AddLocation(location);
                    }

                }
            }
            if (ifShowRoute) m_ctrlLocationShown.ShowRoute();
        }

        /// <summary>
        /// Clear all location
        /// </summary>
        public void Clear()
        {
            m_cmbAddress.Tag = null;
            m_cmbAddress.Text = null;
        }

        /// <summary>
        /// Locations
        /// </summary>
        public Location[] Locations
        {
            get
            {
                // Reflects only locations the provider accepted, not what is typed in the box.
                return m_ctrlLocationShown.Locations;
            }
        }

        #region Component Designer generated code
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CtrlLocationList));
            this.m_lblLocations = new System.Windows.Forms.Label();
            this.m_pnlLocationShown = new System.Windows.Forms.Panel();
            this.btnAdd = new DevExpress.XtraEditors.SimpleButton();
            this.btnDetail = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmbAddress = new DevExpress.XtraEditors.ComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cmbAddress.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lblLocations
            // 
            this.m_lblLocations.AutoSize = true;
            this.m_lblLocations.Location = new System.Drawing.Point(6, 6);
            this.m_lblLocations.Name = "m_lblLocations";
            this.m_lblLocations.Size = new System.Drawing.Size(197, 16);
            this.m_lblLocations.TabIndex = 1;
            this.m_lblLocations.Text = "Locations (right click to delete):";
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
            // btnAdd
            // 
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.Location = new System.Drawing.Point(8, 44);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 22);
            this.btnAdd.TabIndex = 10;
            this.btnAdd.Text = "Add";
            // 
            // btnDetail
            // 
            this.btnDetail.Image = ((System.Drawing.Image)(resources.GetObject("btnDetail.Image")));
            this.btnDetail.Location = new System.Drawing.Point(88, 44);
            this.btnDetail.Name = "btnDetail";
            this.btnDetail.Size = new System.Drawing.Size(75, 22);
            this.btnDetail.TabIndex = 11;
            this.btnDetail.Text = "Details";
            // 
            // m_cmbAddress
            // 
            this.m_cmbAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cmbAddress.Location = new System.Drawing.Point(8, 20);
            this.m_cmbAddress.Name = "m_cmbAddress";
            this.m_cmbAddress.Size = new System.Drawing.Size(198, 20);
            this.m_cmbAddress.TabIndex = 12;
            // 
            // CtrlLocationList
            // 
            this.Controls.Add(this.m_cmbAddress);
            this.Controls.Add(this.btnDetail);
            this.Controls.Add(this.m_pnlLocationShown);
            this.Controls.Add(this.m_lblLocations);
            this.Controls.Add(this.btnAdd);
            this.Name = "CtrlLocationList";
            this.Size = new System.Drawing.Size(213, 374);
            ((System.ComponentModel.ISupportInitialize)(this.m_cmbAddress.Properties)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        #region Events
        private void m_cmbAddress_EditValueChanged(object sender, EventArgs e)
        {
            // Typed text no longer matches the stored Location, so it is dropped.
            m_cmbAddress.Tag = null;
            RefreshControls();
        }

        private void m_cmbAddress_Leave(object sender, EventArgs e)
        {
            btnAdd.Enabled = !string.IsNullOrEmpty(m_cmbAddress.Text.Trim());
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Prefers the stored Location from LoadLocations or the detail dialog; otherwise
            // builds one from the typed text.
            Location loc = m_cmbAddress.Tag as Location ?? new Location(m_cmbAddress.Text);
            AddLocation(loc);
        }

        public void AddLocation(Location location)
        {
            if (m_mapProvider.AddLocation(location))
            {
                m_ctrlLocationShown.AddLocation(location);
                // The route is redrawn only after a successful add and only when the map config
                // asks for it.
                if (Config.Map.ShowRoute) m_ctrlLocationShown.ShowRoute();
            }
        }

        private void btnDetail_Click(object sender, EventArgs e)
        {
            Location loc = m_cmbAddress.Tag as Location ?? new Location(m_cmbAddress.Text);
            using (FrmAddressDetail fm = new FrmAddressDetail())
            {
                fm.Address = loc;
                if (fm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    m_cmbAddress.Text = fm.Address.Address;
                    // Set after Text so the edit handler does not clear the edited Location.
                    m_cmbAddress.Tag = fm.Address;
                }
            }
        }
        #endregion

        public DevExpress.XtraEditors.SimpleButton CmdAdd
        {
            get 
            { 
                return btnAdd; 
            }
        }

        #region Language
        private void LanguageService_LanguageChanged(object sender, string lang)
        {
            if (this.InvokeRequired)
            {
                // The event may fire on another thread; BeginInvoke posts the refresh to the UI
                // thread without waiting.
                this.BeginInvoke(new Action(RefreshLanguage));
                return;
            }
            RefreshLanguage();
        }

        private void RefreshLanguage()
        {
            m_lblLocations.Text = LanguageService.GetString("CtrlLocationList.Locations");
            btnAdd.Text = LanguageService.GetString("CtrlLocationList.Add");
            btnDetail.Text = LanguageService.GetString("CtrlLocationList.Details");
        }
        #endregion
    }
}
