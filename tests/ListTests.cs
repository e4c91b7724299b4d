/*
 * Checks the typed-address box and the list of shown locations for both modules. Own, taken from
 * ModuleTests, is the own address that starts first in the list. Each test adds entries by typing
 * into the box and clicking Add, then checks the markers, the rows and the Route and Centre lines
 * read through MapLine.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using Xunit;

namespace PELDEBEX.Client.Map.Tests
{
    /// <summary>
    /// Adding typed addresses, and the list of shown locations.
    /// </summary>
    public class ListTests : Ui
    {
        private const string Own = ModuleTests.Own;

        [Theory]
        [InlineData(Current, "m_cmbAddress", "btnAdd")]
        [InlineData(Earlier, "m_txtLocation", "m_cmdAdd")]
        public void Add_puts_typed_text_on_the_map_redraws_the_route_and_is_off_for_blank_text(string name, string box, string add) => Run(() =>
        {
            Control module = Open(name);
            TextEdit address = Find<TextEdit>(module, box);
            SimpleButton button = Find<SimpleButton>(module, add);

            // Text of only spaces counts as blank and disables Add.
            address.Text = "  ";
            Assert.False(button.Enabled);
            address.Text = "1 Yonge Street";
            Assert.True(button.Enabled);
            button.PerformClick();
            // A typed address has no label, hence the empty brackets.
            Assert.Equal("2. 1 Yonge Street []", Markers(module).Last());
            Assert.Equal(new[] { Own, "1 Yonge Street" }, Rows(module).Select(l => l.Address));
            Assert.Equal($"{Own} -> 1 Yonge Street", MapLine(module, "Route: "));

            // With ShowRoute off the new marker still appears, but the route line keeps its
            // earlier value.
            Config.Map.ShowRoute = false;
            address.Text = "2 Bay Street";
            button.PerformClick();
            Assert.Equal("3. 2 Bay Street []", Markers(module).Last());
            Assert.Equal($"{Own} -> 1 Yonge Street", MapLine(module, "Route: "));
            Close(module);
        });

        [Theory]
        [InlineData(Current, "m_cmbAddress", "btnAdd", "m_btnMoveUp", "m_btnMoveDown", "m_btnRemove", "m_btnShowRoute", "m_btnClearRoute", "m_btnPrint")]
        [InlineData(Earlier, "m_txtLocation", "m_cmdAdd", "m_cmdMoveUp", "m_cmdMoveDown", "m_cmdDelete", "m_cmdShowRoute", "m_cmdClearRoute", "m_cmdPrint")]
        public void The_shown_list_centres_moves_removes_routes_and_prints(string name, string box, string add,
            string up, string down, string remove, string showRoute, string clearRoute, string print) => Run(() =>
        {
            Control module = Open(name);
            foreach (string street in new[] { "A Street", "B Street" })
            {
                Find<TextEdit>(module, box).Text = street;
                Find<SimpleButton>(module, add).PerformClick();
            }
            TreeList rows = Find<TreeList>(module, "m_lvwLocationShown");
            Func<string, SimpleButton> button = buttonName => Find<SimpleButton>(module, buttonName);
            // Takes each marker's fourth character, the first character of its address after the
            // one-digit number, dot and space, so the order can be compared as 1, A and B.
            Func<string> markers = () => string.Join("; ", Markers(module).Select(m => m.Substring(3, 1)));
            // Replaces the tree list's selection with the single node at the index.
            Action<int> select = index => { rows.Selection.Clear(); rows.Selection.Add(rows.Nodes[index]); };

            // Selecting the first row centres the map on it, and Up is off on the top row.
            select(0);
            Assert.Equal(Own, MapLine(module, "Centre: "));
            Assert.False(button(up).Enabled);
            // Moving the own address down swaps it with A Street in both markers and rows, while
            // the centre stays on it.
            button(down).PerformClick();
            Assert.Equal("A; 1; B", markers());
            Assert.Equal(new[] { "A Street", Own, "B Street" }, Rows(module).Select(l => l.Address));
            Assert.Equal(Own, MapLine(module, "Centre: "));
            button(up).PerformClick();
            Assert.Equal("1; A; B", markers());
            // Down is off on the last row.
            select(2);
            Assert.False(button(down).Enabled);

            // Removing B Street redraws the route over what is left; removing A Street then leaves
            // one location, so the route is empty and Show Route is off.
            button(remove).PerformClick();
            Assert.Equal("1; A", markers());
            Assert.Equal($"{Own} -> A Street", MapLine(module, "Route: "));
            select(1);
            button(remove).PerformClick();
            Assert.Equal("1", markers());
            Assert.Equal("", MapLine(module, "Route: "));
            Assert.False(button(showRoute).Enabled);

            Find<TextEdit>(module, box).Text = "C Street";
            Find<SimpleButton>(module, add).PerformClick();
            // Clear Route empties the line without removing locations, and Show Route draws it
            // again.
            button(clearRoute).PerformClick();
            Assert.Equal("", MapLine(module, "Route: "));
            button(showRoute).PerformClick();
            Assert.Equal($"{Own} -> C Street", MapLine(module, "Route: "));

            // The printed route is read from Console.Out, so output is redirected during the click
            // and restored in finally.
            var printed = new StringWriter();
            TextWriter output = Console.Out;
            Console.SetOut(printed);
            try { button(print).PerformClick(); }
            finally { Console.SetOut(output); }
            Assert.Contains($"Route: {Own} -> C Street", printed.ToString());
            Close(module);
        });
    }
}
