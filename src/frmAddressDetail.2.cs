/*
 * Edits a postal address in a dialog and exchanges it with callers as a Location. Address copies a
 * Location's fields into the editors, and reading it builds a fresh Location from their text. OK
 * and Cancel set DialogResult, and Escape closes the form. Captions are localized at construction
 * and again whenever LanguageService reports a language change; the handler is subscribed in
 * InitEvents and removed in Dispose.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.ComponentModel;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Map.IProvider;
using PELDEBEX.Library.FormLibrary;

namespace PELDEBEX.Client.Map.Main
{
	/// <summary>
	/// Summary description for frmAddressDetail.
	/// </summary>
	public class frmAddressDetail : XtraForm
	{
		private System.Windows.Forms.Label m_lblCity;
		private System.Windows.Forms.Label m_lblZipCode;
		private System.Windows.Forms.Label m_lblProvince;
		private System.Windows.Forms.Label m_lblStreetAddress;
		private System.Windows.Forms.Label m_lblCountry;
		private System.Windows.Forms.Label m_lblLabel;
		private System.Windows.Forms.GroupBox m_grpAddressDetail;
		private DevExpress.XtraEditors.TextEdit m_txtStreetAddress;
		private DevExpress.XtraEditors.ComboBoxEdit m_cboProvince;
		private DevExpress.XtraEditors.TextEdit m_txtCity;
		private DevExpress.XtraEditors.ComboBoxEdit m_cboCountry;
		private DevExpress.XtraEditors.TextEdit m_txtLabel;
		private DevExpress.XtraEditors.SimpleButton m_cmdOK;
		private DevExpress.XtraEditors.SimpleButton m_cmdCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraEditors.TextEdit m_txtAdditional;
		private System.Windows.Forms.Label m_lblSuite;
		private DevExpress.XtraEditors.TextEdit m_txtZipCode;

		public frmAddressDetail()
		{
			InitializeComponent();

			InitControls();
			InitEvents();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removing the handler added in InitEvents stops the language service from
				// referencing this form and calling it after disposal.
				LanguageService.OnLanguageChanged -= LanguageService_OnLanguageChanged;

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Private Region

		private void InitControls()
		{
			SuspendLayout();
			// m_cboProvince
			Common.fillProvinceList(m_cboProvince, "");
			// m_cboCountry
			Common.fillCountryList(m_cboCountry, "");

			// Reset runs after the lists are filled, so the combos keep their choices but show no
			// text and the dialog opens blank.
			Reset();

			// The default result is Cancel, so closing the form any way other than OK, such as
			// Escape or the title bar, reports Cancel.
			DialogResult = DialogResult.Cancel;

            // Captions are translated once here; later changes arrive through the
            // OnLanguageChanged handler.
            ChangeUILanguage();

			ResumeLayout(false);
		}

		private void InitEvents()
		{
			// KeyPreview is set in InitializeComponent, so this KeyUp handler sees Escape even
			// when an editor has focus.
			KeyUp += new KeyEventHandler(frmAddressDetail_KeyUp);
			m_cmdOK.Click += new System.EventHandler(m_cmdOK_Click);
			m_cmdCancel.Click += new System.EventHandler(m_cmdCancel_Click);

			LanguageService.OnLanguageChanged += LanguageService_OnLanguageChanged;
		}
		#endregion

		#region Public Region
		/// <summary>
		/// Only the text of the seven editors is cleared; the combo item lists stay filled.
		/// </summary>
		public void Reset()
		{
			m_cboCountry.Text = "";
			m_cboProvince.Text = "";
			m_txtCity.Text = "";
			m_txtLabel.Text = "";
			m_txtStreetAddress.Text = "";
			m_txtZipCode.Text = "";
			m_txtAdditional.Text = "";
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.m_lblCity = new System.Windows.Forms.Label();
			this.m_lblZipCode = new System.Windows.Forms.Label();
			this.m_lblProvince = new System.Windows.Forms.Label();
			this.m_lblStreetAddress = new System.Windows.Forms.Label();
			this.m_lblCountry = new System.Windows.Forms.Label();
			this.m_lblLabel = new System.Windows.Forms.Label();
			this.m_grpAddressDetail = new System.Windows.Forms.GroupBox();
			this.m_txtAdditional = new DevExpress.XtraEditors.TextEdit();
			this.m_txtLabel = new DevExpress.XtraEditors.TextEdit();
			this.m_txtZipCode = new DevExpress.XtraEditors.TextEdit();
			this.m_cboCountry = new DevExpress.XtraEditors.ComboBoxEdit();
			this.m_txtCity = new DevExpress.XtraEditors.TextEdit();
			this.m_cboProvince = new DevExpress.XtraEditors.ComboBoxEdit();
			this.m_txtStreetAddress = new DevExpress.XtraEditors.TextEdit();
			this.m_cmdOK = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
			this.m_lblSuite = new System.Windows.Forms.Label();
			this.m_grpAddressDetail.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_txtAdditional.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtLabel.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtZipCode.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_cboCountry.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtCity.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_cboProvince.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtStreetAddress.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// m_lblCity
			// 
			this.m_lblCity.Location = new System.Drawing.Point(142, 70);
			this.m_lblCity.Name = "m_lblCity";
			this.m_lblCity.Size = new System.Drawing.Size(36, 17);
			this.m_lblCity.TabIndex = 6;
			this.m_lblCity.Text = "City:";
			// 
			// m_lblZipCode
			// 
			this.m_lblZipCode.Location = new System.Drawing.Point(186, 118);
			this.m_lblZipCode.Name = "m_lblZipCode";
			this.m_lblZipCode.Size = new System.Drawing.Size(56, 13);
			this.m_lblZipCode.TabIndex = 10;
			this.m_lblZipCode.Text = "ZIP code:";
			// 
			// m_lblProvince
			// 
			this.m_lblProvince.Location = new System.Drawing.Point(12, 70);
			this.m_lblProvince.Name = "m_lblProvince";
			this.m_lblProvince.Size = new System.Drawing.Size(64, 17);
			this.m_lblProvince.TabIndex = 4;
			this.m_lblProvince.Text = "Province:";
			// 
			// m_lblStreetAddress
			// 
			this.m_lblStreetAddress.Location = new System.Drawing.Point(12, 26);
			this.m_lblStreetAddress.Name = "m_lblStreetAddress";
			this.m_lblStreetAddress.Size = new System.Drawing.Size(88, 17);
			this.m_lblStreetAddress.TabIndex = 2;
			this.m_lblStreetAddress.Text = "Street address:";
			// 
			// m_lblCountry
			// 
			this.m_lblCountry.Location = new System.Drawing.Point(12, 118);
			this.m_lblCountry.Name = "m_lblCountry";
			this.m_lblCountry.Size = new System.Drawing.Size(64, 17);
			this.m_lblCountry.TabIndex = 8;
			this.m_lblCountry.Text = "Country:";
			// 
			// m_lblLabel
			// 
			this.m_lblLabel.Location = new System.Drawing.Point(12, 163);
			this.m_lblLabel.Name = "m_lblLabel";
			this.m_lblLabel.Size = new System.Drawing.Size(36, 13);
			this.m_lblLabel.TabIndex = 12;
			this.m_lblLabel.Text = "Label:";
			// 
			// m_grpAddressDetail
			// 
			this.m_grpAddressDetail.Controls.Add(this.m_txtAdditional);
			this.m_grpAddressDetail.Controls.Add(this.m_txtLabel);
			this.m_grpAddressDetail.Controls.Add(this.m_txtZipCode);
			this.m_grpAddressDetail.Controls.Add(this.m_cboCountry);
			this.m_grpAddressDetail.Controls.Add(this.m_txtCity);
			this.m_grpAddressDetail.Controls.Add(this.m_cboProvince);
			this.m_grpAddressDetail.Controls.Add(this.m_lblZipCode);
			this.m_grpAddressDetail.Controls.Add(this.m_lblProvince);
			this.m_grpAddressDetail.Controls.Add(this.m_lblSuite);
			this.m_grpAddressDetail.Controls.Add(this.m_lblStreetAddress);
			this.m_grpAddressDetail.Controls.Add(this.m_lblCountry);
			this.m_grpAddressDetail.Controls.Add(this.m_lblLabel);
			this.m_grpAddressDetail.Controls.Add(this.m_lblCity);
			this.m_grpAddressDetail.Controls.Add(this.m_txtStreetAddress);
			this.m_grpAddressDetail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.m_grpAddressDetail.Location = new System.Drawing.Point(10, 9);
			this.m_grpAddressDetail.Name = "m_grpAddressDetail";
			this.m_grpAddressDetail.Size = new System.Drawing.Size(353, 211);
			this.m_grpAddressDetail.TabIndex = 16;
			this.m_grpAddressDetail.TabStop = false;
			this.m_grpAddressDetail.Text = "Address Details";
			// 
			// m_txtAdditional
			// 
			this.m_txtAdditional.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_txtAdditional.Location = new System.Drawing.Point(284, 43);
			this.m_txtAdditional.Name = "m_txtAdditional";
			this.m_txtAdditional.Size = new System.Drawing.Size(55, 20);
			this.m_txtAdditional.TabIndex = 25;
			// 
			// m_txtLabel
			// 
			this.m_txtLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_txtLabel.Location = new System.Drawing.Point(12, 178);
			this.m_txtLabel.Name = "m_txtLabel";
			this.m_txtLabel.Size = new System.Drawing.Size(327, 20);
			this.m_txtLabel.TabIndex = 24;
			// 
			// m_txtZipCode
			// 
			this.m_txtZipCode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_txtZipCode.Location = new System.Drawing.Point(188, 135);
			this.m_txtZipCode.Name = "m_txtZipCode";
			this.m_txtZipCode.Size = new System.Drawing.Size(151, 20);
			this.m_txtZipCode.TabIndex = 23;
			// 
			// m_cboCountry
			// 
			this.m_cboCountry.Location = new System.Drawing.Point(12, 135);
			this.m_cboCountry.Name = "m_cboCountry";
			this.m_cboCountry.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.m_cboCountry.Size = new System.Drawing.Size(166, 20);
			this.m_cboCountry.TabIndex = 22;
			// 
			// m_txtCity
			// 
			this.m_txtCity.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_txtCity.Location = new System.Drawing.Point(142, 87);
			this.m_txtCity.Name = "m_txtCity";
			this.m_txtCity.Size = new System.Drawing.Size(197, 20);
			this.m_txtCity.TabIndex = 21;
			// 
			// m_cboProvince
			// 
			this.m_cboProvince.Location = new System.Drawing.Point(12, 87);
			this.m_cboProvince.Name = "m_cboProvince";
			this.m_cboProvince.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.m_cboProvince.Size = new System.Drawing.Size(120, 20);
			this.m_cboProvince.TabIndex = 20;
			// 
			// m_txtStreetAddress
			// 
			this.m_txtStreetAddress.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_txtStreetAddress.Location = new System.Drawing.Point(12, 43);
			this.m_txtStreetAddress.Name = "m_txtStreetAddress";
			this.m_txtStreetAddress.Size = new System.Drawing.Size(266, 20);
			this.m_txtStreetAddress.TabIndex = 19;
			// 
			// m_cmdOK
			// 
			this.m_cmdOK.Location = new System.Drawing.Point(66, 227);
			this.m_cmdOK.Name = "m_cmdOK";
			this.m_cmdOK.Size = new System.Drawing.Size(75, 25);
			this.m_cmdOK.TabIndex = 19;
			this.m_cmdOK.Text = "&OK";
			// 
			// m_cmdCancel
			// 
			this.m_cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cmdCancel.Location = new System.Drawing.Point(150, 227);
			this.m_cmdCancel.Name = "m_cmdCancel";
			this.m_cmdCancel.Size = new System.Drawing.Size(75, 25);
			this.m_cmdCancel.TabIndex = 20;
			this.m_cmdCancel.Text = "&Cancel";
			// 
			// m_lblSuite
			// 
			this.m_lblSuite.Location = new System.Drawing.Point(281, 23);
			this.m_lblSuite.Name = "m_lblSuite";
			this.m_lblSuite.Size = new System.Drawing.Size(36, 17);
			this.m_lblSuite.TabIndex = 2;
			this.m_lblSuite.Text = "Suite:";
			// 
			// frmAddressDetail
			// 
			this.AcceptButton = this.m_cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.m_cmdCancel;
			this.ClientSize = new System.Drawing.Size(375, 268);
			this.Controls.Add(this.m_cmdCancel);
			this.Controls.Add(this.m_cmdOK);
			this.Controls.Add(this.m_grpAddressDetail);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.Name = "frmAddressDetail";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Address Details";
			this.m_grpAddressDetail.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_txtAdditional.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtLabel.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtZipCode.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_cboCountry.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtCity.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_cboProvince.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtStreetAddress.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public Location Address
		{
			get
			{
				// Each read builds a new PostAddress from the current editor text and wraps it in
				// a new Location, so changing the returned object does not update the dialog.
				ServerCluster.Property.PostAddress address = new ServerCluster.Property.PostAddress
				                                                 {
				                                                     City = m_txtCity.Text,
				                                                     Country = m_cboCountry.Text,
				                                                     PostalCode = m_txtZipCode.Text,
				                                                     Province = m_cboProvince.Text,
				                                                     Street = m_txtStreetAddress.Text,
				                                                     Label = m_txtLabel.Text,
				                                                     Additional = m_txtAdditional.Text
				                                                 };
				return new Location(address);
			}
			set
			{
				// The setter copies the same seven fields in the other direction, so a caller can
				// prefill the dialog before showing it.
				m_txtCity.Text = value.City;
				m_cboCountry.Text = value.Country;
				m_txtZipCode.Text = value.PostalCode;
				m_cboProvince.Text = value.Province;
				m_txtStreetAddress.Text = value.Street;
				m_txtLabel.Text = value.Label;
				m_txtAdditional.Text = value.Additional;
			}
		}

		#region Event handlers region

		private void m_cmdOK_Click(object sender, System.EventArgs e)
		{
			// On a modal dialog, assigning DialogResult closes the form and returns OK to
			// ShowDialog.
			DialogResult = DialogResult.OK;
		}

		private void m_cmdCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void frmAddressDetail_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Escape)
				Close();
		}

		#endregion

		#region Language Support

		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{
			// The language event may fire on another thread; BeginInvoke queues the caption update
			// onto the form's UI thread without blocking the caller.
			if (InvokeRequired) BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
			else ChangeUILanguage();
		}

		private delegate void ChangeUILanguageDlg();

		private void ChangeUILanguage()
		{
			// When the service is disabled, the English captions set in InitializeComponent are
			// left unchanged.
			if (!LanguageService.Enabled) return;

			m_lblSuite.Text = LanguageService.GetString("Common.Label.Suite");
			m_lblCity.Text = LanguageService.GetString("Common.Label.City");
			m_lblZipCode.Text = LanguageService.GetString("Common.Label.ZipCode");
			m_lblProvince.Text = LanguageService.GetString("Common.Label.Province");
			m_lblStreetAddress.Text = LanguageService.GetString("Common.Label.StreetAddress");
			m_lblCountry.Text = LanguageService.GetString("Common.Label.Country");
			m_lblLabel.Text = LanguageService.GetString("Form.Map.Main.frmAddressDetail.Label");
			m_grpAddressDetail.Text = LanguageService.GetString("Common.Group.AddressDetails");
			m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");
			m_cmdOK.Text = LanguageService.GetString("Common.Button.Ok");
			Text = LanguageService.GetString("Form.Map.Main.frmAddressDetail.Title");
		}

		#endregion
	}
}
