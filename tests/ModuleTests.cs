/*
 * Tests open the map module by its registered name, check its title, driving list, location list
 * and the text its map panel shows, then close it. Each test body runs inside Run on its own STA
 * thread and starts from the settings the Ui constructor resets. The current and earlier module
 * versions are held to the same expectations.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Map.EventArgs;
using PELDEBEX.Client.Map.Main;
using PELDEBEX.ServerCluster.Property;
using Xunit;

namespace PELDEBEX.Client.Map.Tests
{
    /// <summary>
    /// Opening, loading and closing the module as the shell does.
    /// </summary>
    public class ModuleTests : Ui
    {
        /// <summary>
        /// Expected centre, first marker and only location row while own address display is on. The
        /// blank-address case changes the first contact's address to remove it.
        /// </summary>
        internal const string Own = "100 Queen Street West, Toronto, ON, M5H 2N2, Canada";

        [Fact]
        public void Opens_by_module_name_with_selecting_panel_location_list_map_and_title() => Run(() =>
        {
            Control module = Open(Current);

            Assert.IsType<CtrlMain>(module);
            Assert.Equal("Map", module.Text);
            Assert.Equal(new[] { "Morning delivery", "Airport run", "Border trip" },
                Find<ListBox>(module, "m_lstDrivings").Items.Cast<object>().Select(item => item.ToString()));
            Assert.NotNull(Find<CtrlLocationList>(module, "CtrlLocationList"));
            // The first line of the map panel's text names the provider.
            Assert.Equal("Google Maps", Map(module)[0]);
            Close(module);
        });

        [Fact]
        public void On_load_shows_traffic_and_centres_on_own_address_unless_blank_or_switched_off() => Run(() =>
        {
            Control module = Open(Current);
            Assert.Equal("shown", MapLine(module, "Traffic: "));
            Assert.Equal(Own, MapLine(module, "Centre: "));
            // Markers are numbered and end with a bracketed name; the earlier module leaves the
            // brackets empty.
            Assert.Equal(new[] { $"1. {Own} [Anna Berg]" }, Markers(module));
            Assert.Equal(new[] { Own }, Rows(module).Select(l => l.Address));
            Close(module);

            ContactItem user = ServerProvider.Server.Contacts[0];
            PostAddress saved = user.PostAddress;
            // A city of only whitespace counts as no address, so no marker or row appears. The
            // finally block restores the shared contact so later tests see the original address.
            user.PostAddress = new PostAddress { City = " " };
            try
            {
                module = Open(Current);
                Assert.Empty(Markers(module));
                Assert.Empty(Rows(module));
                Close(module);
            }
            finally
            {
                user.PostAddress = saved;
            }

            // No restore is needed, because xUnit builds a new instance per test and the Ui
            // constructor turns these settings back on.
            Config.Map.ShowTraffic = Config.Map.ShowMyAddress = false;
            module = Open(Current);
            Assert.Equal("hidden", MapLine(module, "Traffic: "));
            Assert.Empty(Markers(module));
            Close(module);
        });

        [Fact]
        public void IsMapLoaded_action_answers_the_map_state() => Run(() =>
        {
            // The form is left hidden, so the map has not loaded until the form is shown and
            // messages are pumped.
            Control module = Open(Current, show: false);
            Func<bool> isMapLoaded = () =>
                ((IsMapLoadedEventArgs)((IModule)module).PerformAction("IsMapLoaded", this, EventArgs.Empty)).IsMapLoaded;

            Assert.False(isMapLoaded());
            module.FindForm().Show();
            Pump();
            Assert.True(isMapLoaded());
            Close(module);
        });

        [Fact]
        public void Earlier_module_opens_with_the_user_address_from_UserDB() => Run(() =>
        {
            Control module = Open(Earlier);

            Assert.IsType<ctrlMain>(module);
            Assert.Equal("Map", module.Text);
            Assert.Equal(new[] { Own }, Rows(module).Select(l => l.Address));
            Assert.Equal(Own, MapLine(module, "Centre: "));
            Assert.Equal(new[] { $"1. {Own} []" }, Markers(module));
            Close(module);
        });

        [Fact]
        public void Both_versions_hold_the_configured_provider() => Run(() =>
        {
            Config.Map.Provider = Config.Map.ProviderType.VirtualEarth;
            foreach (string name in new[] { Current, Earlier })
            {
                Control module = Open(name);
                Assert.Equal("Virtual Earth", Map(module)[0]);
                Close(module);
            }
        });
    }
}
