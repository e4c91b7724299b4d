/*
 * Checks that a LanguageService change re-captions the open module, its buttons and the details
 * dialog, that the Earlier module follows only while LanguageService.Enabled is true, and that a
 * closed module no longer follows changes.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Language;
using Xunit;

namespace PELDEBEX.Client.Map.Tests
{
    /// <summary>
    /// Language changes, and closing the module.
    /// </summary>
    public class LanguageTests : Ui
    {
        /// <summary>
        /// Switches to German inside the dialog callback, so the dialog title is read after the
        /// change and the module and button captions after the dialog closes; returns the module
        /// title, Add, Print and dialog title in that order.
        /// </summary>
        private static string[] Captions(Control module, string add, string print, string details)
        {
            string dialogTitle = null;
            OnDialog(dialog =>
            {
                LanguageService.ChangeLanguage("de");
                dialogTitle = dialog.Text;
                dialog.Close();
            });
            Find<SimpleButton>(module, details).PerformClick();
            return new[] { module.Text, Find<SimpleButton>(module, add).Text, Find<SimpleButton>(module, print).Text, dialogTitle };
        }

        [Fact]
        public void A_language_change_recaptions_the_module_lists_and_dialog_the_earlier_only_while_enabled() => Run(() =>
        {
            string[] german = { "Karte", "Hinzufügen", "Drucken", "Adressdetails" };
            Control module = Open(Current);
            Assert.Equal(german, Captions(module, "btnAdd", "m_btnPrint", "btnDetail"));
            Close(module);

            // Captions left the language German, so English is restored before the Earlier module
            // opens.
            LanguageService.ChangeLanguage("en");
            module = Open(Earlier);
            // While disabled, the German switch inside Captions must leave the English captions.
            LanguageService.Enabled = false;
            Assert.Equal(new[] { "Map", "&Add", "&Print", "Address Details" }, Captions(module, "m_cmdAdd", "m_cmdPrint", "m_cmdEdit"));
            LanguageService.Enabled = true;
            Assert.Equal(german, Captions(module, "m_cmdAdd", "m_cmdPrint", "m_cmdEdit"));
            Close(module);
        });

        [Theory]
        [InlineData(Current, "CtrlMapPanel", "btnAdd")]
        [InlineData(Earlier, "ctrlMapPanel", "m_cmdAdd")]
        public void Closing_closes_the_map_releases_its_control_and_stops_language_changes(string name, string panel, string add) => Run(() =>
        {
            Control module = Open(name);
            Control map = Find<Control>(module, panel).Controls[0];
            SimpleButton button = Find<SimpleButton>(module, add);
            string caption = button.Text;

            // After Close, the map control shows its closed text and has left its parent without
            // being disposed, and a later switch to German leaves the module title and the button
            // caption as they were.
            Close(module);
            Assert.StartsWith("Google Maps (closed)", map.Text);
            Assert.Null(map.Parent);
            Assert.False(map.IsDisposed);

            LanguageService.ChangeLanguage("de");
            Assert.Equal("Map", module.Text);
            Assert.Equal(caption, button.Text);
        });
    }
}
