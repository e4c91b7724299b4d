// Stand-in for the client shell's services the module uses: configuration, languages, the
// logged-in user, icons, progress form, address lists, address parsing and common utilities.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Microsoft.Extensions.Logging;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Config
{
    /// <summary>
    /// The map settings.
    /// </summary>
    public static class Map
    {
        public enum ProviderType { GoogleMap, VirtualEarth }

        public static ProviderType Provider { get; set; } = ProviderType.GoogleMap;
        public static bool ShowTraffic { get; set; } = true;
        public static bool ShowMyAddress { get; set; } = true;
        public static bool ShowRoute { get; set; } = true;

        // The earlier names of the same settings.
        public static bool IfShowMyAddress { get { return ShowMyAddress; } }
        public static bool IfShowRoute { get { return ShowRoute; } }
    }
}

namespace PELDEBEX.Client.Language
{
    public delegate void LanguageChangedDlg(object sender, string language);

    /// <summary>
    /// Captions of the current language, read from Language/{language}.txt as key=value lines.
    /// </summary>
    public static class LanguageService
    {
        private static Dictionary<string, string> s_strings;

        public static string Language { get; private set; } = "en";
        public static bool Enabled { get; set; } = true;

        public static event LanguageChangedDlg LanguageChanged;

        // The earlier name of the same event.
        public static event LanguageChangedDlg OnLanguageChanged
        {
            add { LanguageChanged += value; }
            remove { LanguageChanged -= value; }
        }

        /// <summary>
        /// The caption for the key, or the key itself when the language has none.
        /// </summary>
        public static string GetString(string key)
        {
            if (s_strings == null) s_strings = Load(Language);
            return s_strings.TryGetValue(key, out string text) ? text : key;
        }

        /// <summary>
        /// The shell switches language: the new table is loaded and the modules are told.
        /// </summary>
        public static void ChangeLanguage(string language)
        {
            Language = language;
            s_strings = Load(language);
            LanguageChanged?.Invoke(null, language);
        }

        private static Dictionary<string, string> Load(string language)
        {
            var strings = new Dictionary<string, string>();
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language", language + ".txt");
            if (!File.Exists(path)) return strings;
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (split > 0) strings[line.Substring(0, split)] = line.Substring(split + 1);
            }
            return strings;
        }
    }
}

namespace PELDEBEX.Client.Global
{
    /// <summary>
    /// The logged-in user: the server's first contact.
    /// </summary>
    public static class Global
    {
        public static string LoginContactId { get { return ServerProvider.Server.Contacts[0].Id; } }
        public static ContactItem LoginContact { get { return ContactDB.ContactFromContactId(LoginContactId); } }
        public static bool PostAddressStateUseAbbreviation { get; set; }
    }
}

namespace PELDEBEX.Client.Icon
{
    /// <summary>
    /// The shell's control icons; blank placeholders here.
    /// </summary>
    public static class ControlIconList
    {
        public const int MoveUp = 0;
        public const int MoveDown = 1;
        public const int RemoveBlack = 2;
        public const int Address = 3;

        public static ImageList ImageList { get; } = CreateImageList();

        private static ImageList CreateImageList()
        {
            var imageList = new ImageList();
            for (int i = 0; i <= Address; i++) imageList.Images.Add(new Bitmap(16, 16));
            return imageList;
        }
    }
}

namespace PELDEBEX.Library.FormLibrary
{
    public interface IProgressDialog
    {
        int Maximum { get; set; }
        void Step(string text);
        void close();
    }

    /// <summary>
    /// Shows a progress form while work runs.
    /// </summary>
    public class AsyncProgress
    {
        public AsyncProgress(bool topMost, bool showInTaskbar)
        {
            Frm = new frmProgress { TopMost = topMost, ShowInTaskbar = showInTaskbar };
            Frm.Show();
        }

        public frmProgress Frm { get; }
    }

    public class frmProgress : Form, IProgressDialog
    {
        private readonly Label m_lblStatus = new Label { Dock = DockStyle.Top };
        private readonly ProgressBar m_barProgress = new ProgressBar { Dock = DockStyle.Bottom, Step = 1 };

        public frmProgress()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 50);
            Controls.Add(m_lblStatus);
            Controls.Add(m_barProgress);
        }

        public int Maximum
        {
            get { return m_barProgress.Maximum; }
            set { m_barProgress.Maximum = value; }
        }

        public void Step(string text)
        {
            m_lblStatus.Text = text;
            m_barProgress.PerformStep();
            Refresh();
        }

        public void step(string text) { Step(text); }

        public void close() { Close(); }
    }

    /// <summary>
    /// Fills the address combo boxes.
    /// </summary>
    public static class Common
    {
        private static readonly string[] s_countries = { "Canada", "Germany", "United States" };

        public static void FillCountryList(ComboBoxEdit combo, string selected)
        {
            FillList(combo, s_countries, selected);
        }

        public static void FillProvinceList(ComboBoxEdit combo, IList<string> provinces, string selected)
        {
            FillList(combo, provinces, selected);
        }

        public static void fillCountryList(ComboBoxEdit combo, string selected)
        {
            FillCountryList(combo, selected);
        }

        /// <summary>
        /// The provinces of every country.
        /// </summary>
        public static void fillProvinceList(ComboBoxEdit combo, string selected)
        {
            FillList(combo, Constants.CountryProvinces.Values.SelectMany(provinces => provinces).Select(LanguageService.GetString), selected);
        }

        private static void FillList(ComboBoxEdit combo, IEnumerable<string> items, string selected)
        {
            combo.Properties.Items.Clear();
            foreach (string item in items) combo.Properties.Items.Add(item);
            if (!string.IsNullOrEmpty(selected)) combo.EditValue = selected;
        }
    }
}

namespace PELDEBEX.Library.ClientLibrary
{
    public static class PostAddress
    {
        /// <summary>
        /// Reads the text UserDB gives for an address; null for text in another form.
        /// </summary>
        public static ServerCluster.Property.PostAddress ParsePostAddress(string text)
        {
            string[] f = text.Split('|');
            if (f.Length != 9) return null;
            return new ServerCluster.Property.PostAddress
            {
                Additional = f[0], Street1 = f[1], Street2 = f[2], Street3 = f[3], Street4 = f[4],
                City = f[5], Province = f[6], PostalCode = f[7], Country = f[8]
            };
        }
    }
}

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Loggers that write to the console's error stream.
    /// </summary>
    public static class AppLogger
    {
        public static ILogger CreateLogger(Type type)
        {
            return new ConsoleLogger(type?.FullName);
        }

        private class ConsoleLogger : ILogger
        {
            private readonly string m_category;

            public ConsoleLogger(string category) { m_category = category; }

            public bool IsEnabled(LogLevel logLevel) { return logLevel != LogLevel.None; }

            public IDisposable BeginScope<TState>(TState state) where TState : notnull { return null; }

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                Console.Error.WriteLine($"{logLevel} {m_category}: {formatter(state, exception)} {exception}");
            }
        }
    }

    public static class StringUtils
    {
        public static bool EqualsInvariant(string a, string b)
        {
            return string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Provinces by country: full names are language keys.
    /// </summary>
    public static class Constants
    {
        public static readonly Dictionary<string, IList<string>> CountryProvinces = new Dictionary<string, IList<string>>
        {
            { "Canada", new[] { "Province.Alberta", "Province.BritishColumbia", "Province.Ontario", "Province.Quebec" } },
            { "United States", new[] { "Province.California", "Province.NewYork", "Province.Texas", "Province.Washington" } },
        };

        public static readonly Dictionary<string, IList<string>> CountryAbbreviationProvinces = new Dictionary<string, IList<string>>
        {
            { "Canada", new[] { "AB", "BC", "ON", "QC" } },
            { "United States", new[] { "CA", "NY", "TX", "WA" } },
        };
    }
}
