/*
 * A modal address-entry dialog built on DevExpress editors: callers assign Address to load a
 * Location, show the form, and read Address back when it returns OK. The constructor lays out the
 * controls, fills the country list, clears the fields, sets a Cancel default and applies localized
 * captions, and only then wires the event handlers. Picking a country rebuilds the province list
 * from the Constants tables. The form stays subscribed to LanguageService.LanguageChanged until it
 * is disposed, and relabels its controls on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Map.IProvider;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.Library.FormLibrary;
using DevExpress.XtraEditors;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Map.Main
{
    public class FrmAddressDetail : XtraForm
    {
		#region Field

		private IContainer components;
        private Label lblCity;
        private Label lblLocationLabel;
        private Label lblCountry;
        private Label lblStreetNumber;
        private Label lblProvince;
        private Label lblZip;
        private GroupBox groupBox1;
        private TextEdit txtStreet1;
        private ComboBoxEdit cboProvince;
        private TextEdit txtCity;
        private ComboBoxEdit cboCountry;
        private TextEdit txtZip;
        private SimpleButton btnOK;
        private SimpleButton btnClose;
        private TextEdit txtLocationLabel;
        private Label lblStreetNumberOrName;
        private TextEdit txtStreet3;
        private Label lblStreetDirection;
        private TextEdit txtStreet2;
        private Label lblStreetType;
        private TextEdit txtStreet4;
        #endregion

		#region Constructors

		/// <summary>
		/// Setup runs before RegisterDomainEvent, so none of the form's handlers fire while
		/// FillControlData and Reset change the controls.
		/// </summary>
		public FrmAddressDetail()
		{
			InitializeComponent();
            FillControlData();
			RegisterDomainEvent();
		}

        /// <summary>
        /// Dispose removes the LanguageChanged subscription, which InitializeComponent does not
        /// track. Without it, a later language change would still reach RefreshLanguage on this
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing LanguageService Event
                LanguageService.LanguageChanged -= LanguageService_LanguageChanged;

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

		#endregion
		
		#region Method

		private void FillControlData()
		{
			SuspendLayout();

            Common.FillCountryList(cboCountry, string.Empty);
            // The country handler is not attached yet, so it is called directly to load the
            // provinces once for the country FillCountryList chose. If EditValue is null, the call
            // changes nothing.
            cboCountry_SelectedIndexChanged(cboCountry, EventArgs.Empty);

            Reset();

            // This sets the default so that closing by Escape, Close or the window frame reports
            // Cancel. Only btnOK_Click sets OK.
            DialogResult = DialogResult.Cancel;
            RefreshLanguage();
            
            ResumeLayout(false);
		}

        private void RegisterDomainEvent()
        {
            this.KeyUp += frmAddressDetail_KeyUp;
            btnOK.Click += btnOK_Click;
            btnClose.Click += btnClose_Click;
            cboCountry.SelectedIndexChanged += cboCountry_SelectedIndexChanged;
            LanguageService.LanguageChanged += LanguageService_LanguageChanged;
        }

        /// <summary>
        /// The global flag picks the table. If it is true, the abbreviation list is used as stored;
        /// otherwise each full province entry is passed through LanguageService.GetString. A
        /// country with no entry clears the province items but leaves any typed province text.
        /// </summary>
        private void cboCountry_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboCountry.EditValue != null)
            {
                IList<string> state;
                bool hasState;
                if (Global.Global.PostAddressStateUseAbbreviation)
                {
                    hasState = Constants.CountryAbbreviationProvinces.TryGetValue(cboCountry.EditValue.ToString(), out state);
                }
                else
                {
                    hasState = Constants.CountryProvinces.TryGetValue(cboCountry.EditValue.ToString(), out state);
                    if (hasState)
                    {
                        // Select and ToList build a new list, so the translation leaves the shared
                        // CountryProvinces entry unchanged.
                        state = state.Select(i => LanguageService.GetString(i)).ToList();
                    }
                }
                if (hasState)
                {
                    Common.FillProvinceList(cboProvince, state, string.Empty);
                }
                else
                {
                    cboProvince.Properties.Items.Clear();
                }
            }
        }

		/// <summary>
		/// This clears the text only. The country and province item lists stay loaded.
		/// </summary>
		public void Reset()
		{
			cboCountry.Text = "";
		    cboProvince.Text = "";
            txtCity.Text = "";
			txtLocationLabel.Text = "";
			txtStreet1.Text = "";
            txtZip.Text = "";
            txtStreet2.Text = "";
			txtStreet3.Text = "";
			txtStreet4.Text = "";
		}

        /// <summary>
        /// These captions are placeholders. RefreshLanguage replaces every label, button and form
        /// caption with localized text right after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            lblCity = new Label();
            lblZip = new Label();
            lblProvince = new Label();
            lblStreetNumber = new Label();
            lblCountry = new Label();
            lblLocationLabel = new Label();
            groupBox1 = new GroupBox();
            txtStreet4 = new TextEdit();
            txtStreet3 = new TextEdit();
            lblStreetNumberOrName = new Label();
            lblStreetDirection = new Label();
            txtStreet2 = new TextEdit();
            txtLocationLabel = new TextEdit();
            txtZip = new TextEdit();
            cboCountry = new ComboBoxEdit();
            txtCity = new TextEdit();
            cboProvince = new ComboBoxEdit();
            lblStreetType = new Label();
            txtStreet1 = new TextEdit();
            btnOK = new SimpleButton();
            btnClose = new SimpleButton();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(txtStreet4.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtStreet3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtStreet2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtLocationLabel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtZip.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cboCountry.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtCity.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cboProvince.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtStreet1.Properties)).BeginInit();
            SuspendLayout();
            // 
            // lblCity
            // 
            lblCity.Location = new Point(181, 158);
            lblCity.Name = "lblCity";
            lblCity.Size = new Size(36, 17);
            lblCity.TabIndex = 11;
            lblCity.Text = "Street2";
            // 
            // lblZip
            // 
            lblZip.Location = new Point(181, 202);
            lblZip.Name = "lblZip";
            lblZip.Size = new Size(56, 13);
            lblZip.TabIndex = 15;
            lblZip.Text = "Zip";
            // 
            // lblProvince
            // 
            lblProvince.Location = new Point(12, 158);
            lblProvince.Name = "lblProvince";
            lblProvince.Size = new Size(64, 17);
            lblProvince.TabIndex = 9;
            lblProvince.Text = "Province";
            // 
            // lblStreetNumber
            // 
            lblStreetNumber.Location = new Point(12, 26);
            lblStreetNumber.Name = "lblStreetNumber";
            lblStreetNumber.Size = new Size(88, 17);
            lblStreetNumber.TabIndex = 1;
            lblStreetNumber.Text = "Street Number";
            // 
            // lblCountry
            // 
            lblCountry.Location = new Point(12, 202);
            lblCountry.Name = "lblCountry";
            lblCountry.Size = new Size(64, 17);
            lblCountry.TabIndex = 13;
            lblCountry.Text = "Country";
            // 
            // lblLocationLabel
            // 
            lblLocationLabel.Location = new Point(12, 246);
            lblLocationLabel.Name = "lblLocationLabel";
            lblLocationLabel.Size = new Size(36, 13);
            lblLocationLabel.TabIndex = 17;
            lblLocationLabel.Text = "Label";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(txtStreet4);
            groupBox1.Controls.Add(txtStreet3);
            groupBox1.Controls.Add(lblStreetNumberOrName);
            groupBox1.Controls.Add(lblStreetDirection);
            groupBox1.Controls.Add(txtStreet2);
            groupBox1.Controls.Add(txtLocationLabel);
            groupBox1.Controls.Add(txtZip);
            groupBox1.Controls.Add(cboCountry);
            groupBox1.Controls.Add(txtCity);
            groupBox1.Controls.Add(cboProvince);
            groupBox1.Controls.Add(lblZip);
            groupBox1.Controls.Add(lblProvince);
            groupBox1.Controls.Add(lblStreetType);
            groupBox1.Controls.Add(lblStreetNumber);
            groupBox1.Controls.Add(lblCountry);
            groupBox1.Controls.Add(lblLocationLabel);
            groupBox1.Controls.Add(lblCity);
            groupBox1.Controls.Add(txtStreet1);
            groupBox1.Font = new Font("Tahoma", 8F, FontStyle.Regular, GraphicsUnit.Point, 134);
            groupBox1.Location = new Point(10, 9);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(353, 295);
            groupBox1.TabIndex = 16;
            groupBox1.TabStop = false;
            groupBox1.Text = "Address Details";
            // 
            // txtStreet4
            // 
            txtStreet4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtStreet4.Location = new Point(181, 131);
            txtStreet4.Name = "txtStreet4";
            txtStreet4.Size = new Size(158, 20);
            txtStreet4.TabIndex = 8;
            // 
            // txtStreet3
            // 
            txtStreet3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtStreet3.Location = new Point(12, 131);
            txtStreet3.Name = "txtStreet3";
            txtStreet3.Size = new Size(158, 20);
            txtStreet3.TabIndex = 6;
            // 
            // lblStreetNumberOrName
            // 
            lblStreetNumberOrName.Location = new Point(12, 114);
            lblStreetNumberOrName.Name = "lblStreetNumberOrName";
            lblStreetNumberOrName.Size = new Size(56, 13);
            lblStreetNumberOrName.TabIndex = 5;
            lblStreetNumberOrName.Text = "Street3";
            // 
            // lblStreetDirection
            // 
            lblStreetDirection.Location = new Point(181, 114);
            lblStreetDirection.Name = "lblStreetDirection";
            lblStreetDirection.Size = new Size(56, 13);
            lblStreetDirection.TabIndex = 7;
            lblStreetDirection.Text = "Street4";
            // 
            // txtStreet2
            // 
            txtStreet2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtStreet2.Location = new Point(12, 87);
            txtStreet2.Name = "txtStreet2";
            txtStreet2.Size = new Size(327, 20);
            txtStreet2.TabIndex = 4;
            // 
            // txtLocationLabel
            // 
            txtLocationLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtLocationLabel.Location = new Point(12, 263);
            txtLocationLabel.Name = "txtLocationLabel";
            txtLocationLabel.Size = new Size(327, 20);
            txtLocationLabel.TabIndex = 18;
            // 
            // txtZip
            // 
            txtZip.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtZip.Location = new Point(181, 219);
            txtZip.Name = "txtZip";
            txtZip.Size = new Size(158, 20);
            txtZip.TabIndex = 16;
            // 
            // cboCountry
            // 
            cboCountry.Location = new Point(12, 219);
            cboCountry.Name = "cboCountry";
            cboCountry.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cboCountry.Size = new Size(158, 20);
            cboCountry.TabIndex = 14;
            // 
            // txtCity
            // 
            txtCity.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtCity.Location = new Point(181, 175);
            txtCity.Name = "txtCity";
            txtCity.Size = new Size(158, 20);
            txtCity.TabIndex = 12;
            // 
            // cboProvince
            // 
            cboProvince.Location = new Point(12, 175);
            cboProvince.Name = "cboProvince";
            cboProvince.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cboProvince.Size = new Size(158, 20);
            cboProvince.TabIndex = 10;
            // 
            // lblStreetType
            // 
            lblStreetType.Location = new Point(12, 70);
            lblStreetType.Name = "lblStreetType";
            lblStreetType.Size = new Size(56, 17);
            lblStreetType.TabIndex = 3;
            lblStreetType.Text = "Street1";
            // 
            // txtStreet1
            // 
            txtStreet1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtStreet1.Location = new Point(12, 43);
            txtStreet1.Name = "txtStreet1";
            txtStreet1.Size = new Size(327, 20);
            txtStreet1.TabIndex = 2;
            // 
            // btnOK
            // 
            btnOK.Location = new Point(105, 316);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 25);
            btnOK.TabIndex = 19;
            btnOK.Text = "&OK";
            // 
            // btnClose
            // 
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(189, 316);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(75, 25);
            btnClose.TabIndex = 20;
            btnClose.Text = "Cl&ose";
            // 
            // FrmAddressDetail
            // 
            AcceptButton = btnOK;
            AutoScaleBaseSize = new Size(5, 14);
            CancelButton = btnClose;
            ClientSize = new Size(375, 356);
            Controls.Add(btnClose);
            Controls.Add(btnOK);
            Controls.Add(groupBox1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            KeyPreview = true;
            Name = "FrmAddressDetail";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Address Details";
            groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(txtStreet4.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtStreet3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtStreet2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtLocationLabel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtZip.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cboCountry.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtCity.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cboProvince.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtStreet1.Properties)).EndInit();
            ResumeLayout(false);
        }
		#endregion

		#region Property

        /// <summary>
        /// Editing goes through this property. Loading sets the controls, and reading snapshots
        /// them into a new Location.
        /// </summary>
        public Location Address
		{
			get
			{
                // A new Location is built on each read. Country and Province come from the combo
                // text, so values typed outside the lists pass through unchanged.
                return new Location(new PostAddress()
                    {
                        Street1 = txtStreet1.Text,
                        Street2 = txtStreet2.Text,
                        Street3 = txtStreet3.Text,
                        Street4 = txtStreet4.Text,
                        City = txtCity.Text,
                        Country = cboCountry.Text,
                        PostalCode = txtZip.Text,
                        Province = cboProvince.Text,
                        Label = txtLocationLabel.Text,
                    });
			}
			set
			{
                txtCity.Text = value.City;

                cboCountry.EditValue = value.Country;
                // The raw value is assigned first, so a country not in the list still shows. The
                // loop then swaps in the list's own spelling of the first item that
                // StringUtils.EqualsInvariant matches.
                foreach (string country in cboCountry.Properties.Items)
                {
                    if (StringUtils.EqualsInvariant(country, value.Country))
                    {
                        cboCountry.EditValue = country;
                        break;
                    }
                }

                cboProvince.EditValue = value.Province;
                foreach (string province in cboProvince.Properties.Items)
                {
                    if (StringUtils.EqualsInvariant(province, value.Province))
                    {
                        cboProvince.EditValue = province;
                        break;
                    }
                }

                txtZip.Text = value.PostalCode;
                txtStreet1.Text = value.Street1;
                txtStreet2.Text = value.Street2;
                txtStreet3.Text = value.Street3;
                txtStreet4.Text = value.Street4;
                txtLocationLabel.Text = value.Label;
			}
		}

		#endregion

		#region Event

		/// <summary>
		/// Setting DialogResult on a modal form closes it and returns OK to the caller of
		/// ShowDialog.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}
        private void btnClose_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
        /// <summary>
        /// KeyPreview lets the form see Escape even while an editor has focus. Close leaves
        /// DialogResult at its Cancel default.
        /// </summary>
        private void frmAddressDetail_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
		}

        /// <summary>
        /// LanguageChanged may be raised off the UI thread. BeginInvoke queues the refresh without
        /// blocking the thread that raised it.
        /// </summary>
        private void LanguageService_LanguageChanged(object sender, string language)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(RefreshLanguage));
                return;
            }
            RefreshLanguage();
        }
        /// <summary>
        /// Each caption is looked up by key every time, so this also serves as the initial
        /// localization from FillControlData.
        /// </summary>
        private void RefreshLanguage()
        {
            lblStreetNumber.Text = LanguageService.GetString("LblStreetNumber");
            lblStreetType.Text = LanguageService.GetString("LblStreetType");
            lblStreetNumberOrName.Text = LanguageService.GetString("LblNameOrNumber");
            lblStreetDirection.Text = LanguageService.GetString("LblStreetDirection");
            lblCity.Text = LanguageService.GetString("LblStreet2");
            lblZip.Text = LanguageService.GetString("LblPostalcode");
            lblProvince.Text = LanguageService.GetString("LblProvince");
            lblCountry.Text = LanguageService.GetString("LblCountry");
            lblLocationLabel.Text = LanguageService.GetString("LblLocationLabel");
            groupBox1.Text = LanguageService.GetString("LblGroupAddressDetail");
            btnClose.Text = LanguageService.GetString("LblClose");
            btnOK.Text = LanguageService.GetString("LblOK");
            Text = LanguageService.GetString("GroupAddressDetails");
        }

		#endregion
    }
}
