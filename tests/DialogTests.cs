/*
 * Drives the address details dialog of the modules opened as Current and Earlier, whose control
 * names come from the theory rows. Each test first hands OnDialog a callback that fills in or
 * reads the dialog and then presses one of its buttons. It then clicks the module's details button
 * to open the dialog, and afterwards asserts on the module's address box, markers or rows. Every
 * test runs inside Run and ends by closing the module.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Map.IProvider;
using PELDEBEX.Client.Map.Main;
using PELDEBEX.ServerCluster.Property;
using Xunit;

namespace PELDEBEX.Client.Map.Tests
{
    /// <summary>
    /// The address details dialog, opened through the location list's Details (Edit) button.
    /// </summary>
    public class DialogTests : Ui
    {
        /// <summary>
        /// Escape is not a button, so it is sent by calling the protected Control.OnKeyUp on the
        /// dialog through reflection with a Keys.Escape key event, and the dialog's own key-up
        /// handling decides what Escape does; any other name is found as a SimpleButton and
        /// clicked.
        /// </summary>
        private static void Press(Form dialog, string button)
        {
            if (button == "Escape")
                typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(dialog, new object[] { new KeyEventArgs(Keys.Escape) });
            else
                Find<SimpleButton>(dialog, button).PerformClick();
        }

        /// <summary>
        /// Each row maps the same roles onto one module's control names: details, add and OK
        /// buttons, then the street and label boxes; the city box name is chosen inside the test
        /// from the module name.
        /// </summary>
        [Theory]
        [InlineData(Current, "btnDetail", "btnAdd", "btnOK", "txtStreet1", "txtLocationLabel")]
        [InlineData(Earlier, "m_cmdEdit", "m_cmdAdd", "m_cmdOK", "m_txtStreetAddress", "m_txtLabel")]
        public void OK_puts_the_dialog_address_in_the_box_and_Add_keeps_its_label(string name, string details, string add, string ok, string street, string label) => Run(() =>
        {
            Control module = Open(name);
            OnDialog(dialog =>
            {
                Find<TextEdit>(dialog, street).Text = "12 Front Street";
                Find<TextEdit>(dialog, name == Current ? "txtCity" : "m_txtCity").Text = "Toronto";
                Find<TextEdit>(dialog, label).Text = "Office";
                Press(dialog, ok);
            });
            // Details opens the dialog, whose OK fills the module's address box; Add then places
            // that address after the own address, which is why the marker is numbered 2 and the
            // row index is 1.
            Find<SimpleButton>(module, details).PerformClick();
            Find<SimpleButton>(module, add).PerformClick();

            // The marker joins street and city with a comma and puts the label in brackets, while
            // the row keeps only the address.
            Assert.Equal("2. 12 Front Street, Toronto [Office]", Markers(module).Last());
            Assert.Equal("12 Front Street, Toronto", Rows(module)[1].Address);
            Close(module);
        });

        /// <summary>
        /// The first dialog gets a street and a suite and is accepted; the second is accepted
        /// untouched, so the suite survives only if the reopened dialog is filled from the address
        /// the first one produced.
        /// </summary>
        [Fact]
        public void The_earlier_dialog_keeps_the_suite_when_opened_again() => Run(() =>
        {
            Control module = Open(Earlier);
            OnDialog(dialog =>
            {
                Find<TextEdit>(dialog, "m_txtStreetAddress").Text = "12 Front Street";
                Find<TextEdit>(dialog, "m_txtAdditional").Text = "Suite 5";
                Press(dialog, "m_cmdOK");
            });
            Find<SimpleButton>(module, "m_cmdEdit").PerformClick();
            OnDialog(dialog => Press(dialog, "m_cmdOK"));
            Find<SimpleButton>(module, "m_cmdEdit").PerformClick();

            Assert.Equal("12 Front Street, Suite 5", Find<TextEdit>(module, "m_txtLocation").Text);
            Close(module);
        });

        /// <summary>
        /// The street is edited every time, yet Close and Escape must leave both the box text and
        /// its Tag object unchanged, and OK with no edits must keep the text.
        /// </summary>
        [Theory]
        [InlineData(Current, "m_cmbAddress", "btnDetail", "btnClose", "btnOK", "txtStreet1")]
        [InlineData(Earlier, "m_txtLocation", "m_cmdEdit", "m_cmdCancel", "m_cmdOK", "m_txtStreetAddress")]
        public void Close_Escape_and_untouched_OK_keep_the_address(string name, string box, string details, string close, string ok, string street) => Run(() =>
        {
            Control module = Open(name);
            // Selecting the first driving fills the box and its Tag, giving the dialog a real
            // address to start from.
            Find<ListBox>(module, "m_lstDrivings").SelectedIndex = 0;
            TextEdit address = Find<TextEdit>(module, box);
            // Kept by reference so Assert.Same can show the dialog did not replace the Tag object.
            object tag = address.Tag;
            // Each pass sets a fresh callback that edits the street and then leaves by that pass's
            // way out.
            foreach (string button in new[] { close, "Escape" })
            {
                OnDialog(dialog =>
                {
                    Find<TextEdit>(dialog, street).Text = "12 Front Street";
                    Press(dialog, button);
                });
                Find<SimpleButton>(module, details).PerformClick();

                Assert.Equal("290 Bremner Boulevard, Toronto, ON, M5V 3L9, Canada", address.Text);
                Assert.Same(tag, address.Tag);
            }
            // OK with no edits, so the text must pass through the dialog and come back unchanged.
            OnDialog(dialog => Press(dialog, ok));
            Find<SimpleButton>(module, details).PerformClick();

            Assert.Equal("290 Bremner Boulevard, Toronto, ON, M5V 3L9, Canada", address.Text);
            Close(module);
        });

        /// <summary>
        /// Picks Canada and then Germany and records the province list each one fills; it switches
        /// to abbreviations before picking the United States; finally it sets an address with a
        /// lower-case country and province to see which entries the combos select.
        /// </summary>
        [Fact]
        public void A_picked_country_fills_its_provinces_and_an_address_picks_the_list_spelling() => Run(() =>
        {
            Control module = Open(Current);
            var provinces = new Dictionary<string, string[]>();
            object country = null, province = null;
            OnDialog(form =>
            {
                var dialog = (FrmAddressDetail)form;
                var cboCountry = Find<ComboBoxEdit>(dialog, "cboCountry");
                var cboProvince = Find<ComboBoxEdit>(dialog, "cboProvince");
                foreach (string pick in new[] { "Canada", "Germany" })
                {
                    cboCountry.EditValue = pick;
                    provinces[pick] = cboProvince.Properties.Items.Cast<string>().ToArray();
                }
                // The setting is turned on only after the Canada list was recorded, so Canada
                // shows full names while the United States list shows codes; it is still on for
                // the address below, so the province comes back as ON.
                Global.Global.PostAddressStateUseAbbreviation = true;
                cboCountry.EditValue = "United States";
                provinces["United States"] = cboProvince.Properties.Items.Cast<string>().ToArray();

                // Country and province are given in lower case, and the asserts expect the list's
                // own spelling, Canada and ON, so the match ignores case.
                dialog.Address = new Location(new PostAddress { Country = "canada", Province = "on" });
                country = cboCountry.EditValue;
                province = cboProvince.EditValue;
                Press(dialog, "btnClose");
            });
            Find<SimpleButton>(module, "btnDetail").PerformClick();

            Assert.Equal(new[] { "Alberta", "British Columbia", "Ontario", "Quebec" }, provinces["Canada"]);
            Assert.Empty(provinces["Germany"]);
            Assert.Equal(new[] { "CA", "NY", "TX", "WA" }, provinces["United States"]);
            Assert.Equal("Canada", country);
            Assert.Equal("ON", province);
            Close(module);
        });
    }
}
