/*
 * Holds the program's settings in one shared instance and stores them as an XML file. The instance
 * is built the first time the class is used. Its constructor reads the file if it exists and
 * otherwise writes the defaults, so the file exists after the first start. Errors during reading
 * and writing are swallowed.
 */
using System.Windows.Forms;
using System.IO;
using System.Xml.Linq;
using System.Drawing;

namespace G19PerfMon
{
    public class SettingsMgr
    {
        public static SettingsMgr Instance = new SettingsMgr();
        /// <summary>
        /// This is a relative path, so it resolves against the process's current working directory.
        /// </summary>
        private const string Path = "Settings.xml";

        public Color BGColor1 = Color.LightSkyBlue;
        public Color BGColor2 = Color.Black;
        public int TimerIntervalInMS = 1000;
        public bool UseTrayIcon = true;
        public bool IsFirstRun = true;

        public SettingsMgr()
        {
            if (File.Exists(Path)) Load(); else Save();
        }

        public void Save()
        {
            try
            {
                XDocument xml = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), new XElement("root"));

                XElement settings = new XElement("Settings");
                xml.Root.Add(settings);

                // Colours are stored as signed ARGB integers and booleans as True or False text,
                // which are the forms Load parses back.
                settings.Add(new XElement("BGColor1", BGColor1.ToArgb()),
                                new XElement("BGColor2", BGColor2.ToArgb()),
                                new XElement("TimerIntervalInMS", TimerIntervalInMS),
                                new XElement("UseTrayIcon", UseTrayIcon.ToString()),
                                new XElement("IsFirstRun", IsFirstRun.ToString()));

                xml.Save(Path);
            }
            catch { }
        }

        public void Load()
        {
            try
            {
                XDocument xml = XDocument.Load(Path);
                XElement sets = xml.Root.Element("Settings");

                // Fields are assigned in order. A missing element or a value that cannot be parsed
                // stops loading there, so fields before it take the new values and fields after it
                // keep their old ones.
                BGColor1 = Color.FromArgb(int.Parse(sets.Element("BGColor1").Value));
                BGColor2 = Color.FromArgb(int.Parse(sets.Element("BGColor2").Value));
                TimerIntervalInMS = int.Parse(sets.Element("TimerIntervalInMS").Value);
                UseTrayIcon = bool.Parse(sets.Element("UseTrayIcon").Value);
                IsFirstRun = bool.Parse(sets.Element("IsFirstRun").Value);
            }
            catch { }
        }
    }
}
