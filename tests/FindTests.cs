/*
 * Checks two ways into the map module. One is the find action, performed with a
 * FindLocationEventArgs of entities and their addresses; the other is the driving list, whose
 * selection fills the address box. The find test performs the action three times on one module to
 * show that each call replaces markers, rows and route rather than adding to them. The selection
 * test also removes one driving's addresses from the server and captures both Console.Error and a
 * log4net memory appender, so the failed read can be found wherever it is reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using log4net.Appender;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Map.EventArgs;
using PELDEBEX.Client.Map.IProvider;
using PELDEBEX.Client.Map.Main;
using PELDEBEX.ServerCluster.Property;
using Xunit;

namespace PELDEBEX.Client.Map.Tests
{
    /// <summary>
    /// Selecting drivings, and finding addresses on the map.
    /// </summary>
    public class FindTests : Ui
    {
        /// <summary>
        /// Two fixed entities whose names label the found markers.
        /// </summary>
        private static readonly EntityItem Morning = new EntityItem("Morning delivery", "D1");
        private static readonly EntityItem Airport = new EntityItem("Airport run", "D2");

        /// <summary>
        /// Pairs street i with Morning when i is even and with Airport when it is odd, all in
        /// Toronto, and adds the own address only when withOwn is set; three streets give Morning,
        /// Airport, Morning.
        /// </summary>
        private static FindLocationEventArgs FindArgs(bool withOwn, params string[] streets)
        {
            return new FindLocationEventArgs
            {
                PanelType = "Driving",
                Entities = streets.Select((s, i) => i % 2 == 0 ? Morning : Airport).ToList(),
                EntityAddresses = streets.Select(s => new PostAddress { Street = s, City = "Toronto" }).ToArray(),
                MyAddress = withOwn ? new PostAddress { Street = "100 Queen Street West", City = "Toronto" } : null,
            };
        }

        /// <summary>
        /// The action key differs by module, and only the Current module drops a repeated address,
        /// which skipsRepeats selects in the expected lists.
        /// </summary>
        [Theory]
        [InlineData(Current, "Find.Address", true)]
        [InlineData(Earlier, "Map.SupportedKeys.FindLocation", false)]
        public void Finding_replaces_the_markers_own_address_first_with_a_route_for_two_or_more(string name, string action, bool skipsRepeats) => Run(() =>
        {
            Control module = Open(name);
            Func<string[]> rows = () => Rows(module).Select(l => l.Address).ToArray();
            string own = "100 Queen Street West, Toronto";

            ((IModule)module).PerformAction(action, this, FindArgs(true, "1 Front Street", "2 Bay Street", "3 King Street"));
            ((IModule)module).PerformAction(action, this, FindArgs(true, "4 Bloor Street", "4 Bloor Street"));

            // The own address comes first, then the found ones; when repeats are skipped, the two
            // identical Bloor Street entries collapse to one.
            string[] expected = skipsRepeats
                ? new[] { own, "4 Bloor Street, Toronto" }
                : new[] { own, "4 Bloor Street, Toronto", "4 Bloor Street, Toronto" };
            // Markers count from 1 and carry a bracketed label: the own address's fixed label
            // first, then the entity names in order, so entry 2 is Morning delivery and entry 3 is
            // Airport run.
            Assert.Equal(expected.Select((a, i) => $"{i + 1}. {a} [{(i == 0 ? "Anna Berg" : i == 1 ? "Morning delivery" : "Airport run")}]"), Markers(module));
            Assert.Equal(expected, rows());
            Assert.Equal(string.Join(" -> ", expected), MapLine(module, "Route: "));

            ((IModule)module).PerformAction(action, this, FindArgs(false, "5 Queen Street"));
            Assert.Equal(new[] { "1. 5 Queen Street, Toronto [Morning delivery]" }, Markers(module));
            Assert.Equal("", MapLine(module, "Route: "));

            ((IModule)module).PerformAction(action, this, FindArgs(false));
            Assert.Empty(Markers(module));
            Assert.Empty(rows());
            Close(module);
        });

        [Theory]
        [InlineData(Current, "m_cmbAddress")]
        [InlineData(Earlier, "m_txtLocation")]
        public void Selecting_one_driving_puts_its_first_address_in_the_box_none_or_a_failed_read_leave_it_empty(string name, string box) => Run(() =>
        {
            Control module = Open(name);
            ListBox drivings = Find<ListBox>(module, "m_lstDrivings");
            TextEdit address = Find<TextEdit>(module, box);

            // Index 0 is Morning delivery; the Tag holds a Location labelled with the driving's
            // name.
            drivings.SelectedIndex = 0;
            Assert.Equal("290 Bremner Boulevard, Toronto, ON, M5V 3L9, Canada", address.Text);
            Assert.Equal("Morning delivery", ((Location)address.Tag).Label);

            drivings.ClearSelected();
            Assert.Equal("", address.Text);
            Assert.Null(address.Tag);

            // The address table is keyed by entity id, so removing D2 makes reading the second
            // driving fail; finally puts it back so other tests see the data unchanged.
            Dictionary<string, List<PostAddress>> held = ServerProvider.Server.Addresses;
            List<PostAddress> saved = held["D2"];
            held.Remove("D2");
            // The error may go to Console.Error or to log4net, so both are captured and joined
            // before the Contains check.
            var console = new StringWriter();
            TextWriter error = Console.Error;
            var memory = new MemoryAppender();
            // Attaches the memory appender to the repository of ctrlMain's assembly;
            // ResetConfiguration in finally removes it again.
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(ctrlMain).Assembly), memory);
            Console.SetError(console);
            try
            {
                drivings.SelectedIndex = 1;
            }
            finally
            {
                Console.SetError(error);
                held["D2"] = saved;
                log4net.LogManager.GetRepository(typeof(ctrlMain).Assembly).ResetConfiguration();
            }
            Assert.Equal("", address.Text);
            string logged = console + string.Join("", memory.GetEvents().Select(e => e.RenderedMessage + e.ExceptionObject));
            Assert.Contains("The server holds no entity D2", logged);
            Close(module);
        });
    }
}
