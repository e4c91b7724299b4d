// Stand-in for the web maps (Google Maps, Virtual Earth), which are renderers and web services
// not rebuilt here: one map that keeps its markers, centre, route and traffic, and shows them as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PELDEBEX.Client.Map.IProvider;

namespace PELDEBEX.Client.Map
{
    public class StandInMap : IMapProvider
    {
        private readonly TextBox m_ctrl = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        private readonly List<Location> m_markers = new List<Location>();
        private Location m_centre;
        private Location[] m_route;
        private bool m_isTrafficShown;
        private bool m_isClosed;

        protected StandInMap(string name)
        {
            Name = name;
            ShowState();
        }

        public string Name { get; }

        public Control Ctrl { get { return m_ctrl; } }

        public bool IsMapLoaded { get { return m_ctrl.IsHandleCreated && !m_isClosed; } }

        public void ShowTraffic()
        {
            m_isTrafficShown = true;
            ShowState();
        }

        public bool AddLocation(Location location)
        {
            if (string.IsNullOrWhiteSpace(location.Address)) return false;
            m_markers.Add(location);
            ShowState();
            return true;
        }

        public void CenterLocation(Location location)
        {
            m_centre = location;
            ShowState();
        }

        public void RemoveLocation(int index)
        {
            m_markers.RemoveAt(index);
            ShowState();
        }

        public bool RemoveLocation(Location location)
        {
            int index = m_markers.FindIndex(marker => marker.Address == location.Address);
            if (index < 0) return false;
            RemoveLocation(index);
            return true;
        }

        public bool MoveUp(int index)
        {
            if (index < 1 || index >= m_markers.Count) return false;
            Swap(index, index - 1);
            return true;
        }

        public bool MoveDown(int index)
        {
            if (index < 0 || index >= m_markers.Count - 1) return false;
            Swap(index, index + 1);
            return true;
        }

        public void ShowRoute(Location[] locations)
        {
            m_route = locations;
            ShowState();
        }

        public void ClearRoute()
        {
            m_route = null;
            ShowState();
        }

        public void Print()
        {
            Console.WriteLine(m_ctrl.Text);
        }

        public void Close()
        {
            m_isClosed = true;
            m_markers.Clear();
            m_route = null;
            m_centre = null;
            ShowState();
        }

        private void Swap(int a, int b)
        {
            Location location = m_markers[a];
            m_markers[a] = m_markers[b];
            m_markers[b] = location;
            ShowState();
        }

        private void ShowState()
        {
            var text = new StringBuilder(Name + (m_isClosed ? " (closed)" : "") + Environment.NewLine);
            text.AppendLine("Traffic: " + (m_isTrafficShown ? "shown" : "hidden"));
            text.AppendLine("Centre: " + m_centre?.Address);
            text.AppendLine("Markers:");
            for (int i = 0; i < m_markers.Count; i++)
                text.AppendLine($"{i + 1}. {m_markers[i].Address} [{m_markers[i].Label}]");
            text.AppendLine("Route: " + (m_route == null ? "" : string.Join(" -> ", m_route.Select(location => location.Address))));
            m_ctrl.Text = text.ToString();
        }
    }
}

namespace PELDEBEX.Client.Map.GoogleMap
{
    public class Provider : StandInMap
    {
        public Provider() : base("Google Maps") { }
    }
}

namespace PELDEBEX.Client.Map.VirtualEarth
{
    public class Provider : StandInMap
    {
        public Provider() : base("Virtual Earth") { }
    }
}
