// Stand-in for the host program's settings handler, which keeps the palettes' settings in the
// Windows registry. This one keeps the same registry-style keys and values in one XML file in
// the user's local application data, so that they last between runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.AdvanceSteel.ASSettings
{
    public class ASSettingsHandler
    {
        private static readonly ASSettingsHandler s_Instance = new ASSettingsHandler(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AdvPalette", "Settings.xml"));

        private readonly string m_strFileName;
        private readonly XDocument m_Document;

        private ASSettingsHandler(string strFileName)
        {
            m_strFileName = strFileName;
            m_Document = File.Exists(strFileName) ? XDocument.Load(strFileName) : new XDocument(new XElement("Settings"));
        }

        public static ASSettingsHandler Instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// Names of the keys right under keyPath or, when recursive, the paths of all keys below it
        /// relative to it.
        /// </summary>
        public List<string> GetAllChildKeyNames(string keyPath, bool bRecursive)
        {
            string prefix = NormalizeKeyPath(keyPath) + "\\";
            lock (m_Document)
            {
                return m_Document.Root.Elements("Key")
                    .Select(key => (string)key.Attribute("Path"))
                    .Where(path => path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    .Select(path => bRecursive ? path.Substring(prefix.Length) : path.Substring(prefix.Length).Split('\\')[0])
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }
        }

        public object GetValue(string keyPath, string name)
        {
            return GetValue(keyPath, name, null);
        }

        public object GetValue(string keyPath, string name, object defaultValue)
        {
            lock (m_Document)
            {
                XElement value = FindValue(FindKey(keyPath), name);
                return value != null ? value.Value : defaultValue;
            }
        }

        public void SetValue(string keyPath, string name, object value)
        {
            lock (m_Document)
            {
                XElement key = FindKey(keyPath);
                if (key == null)
                {
                    key = new XElement("Key", new XAttribute("Path", NormalizeKeyPath(keyPath)));
                    m_Document.Root.Add(key);
                }

                XElement element = FindValue(key, name);
                if (element == null)
                {
                    element = new XElement("Value", new XAttribute("Name", name));
                    key.Add(element);
                }
                element.Value = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

                Directory.CreateDirectory(Path.GetDirectoryName(m_strFileName));
                m_Document.Save(m_strFileName);
            }
        }

        // Registry paths ignore case, and a trailing backslash names the same key.
        private static string NormalizeKeyPath(string keyPath)
        {
            return keyPath.TrimEnd('\\');
        }

        private XElement FindKey(string keyPath)
        {
            string path = NormalizeKeyPath(keyPath);
            return m_Document.Root.Elements("Key").FirstOrDefault(
                key => string.Equals((string)key.Attribute("Path"), path, StringComparison.OrdinalIgnoreCase));
        }

        private static XElement FindValue(XElement key, string name)
        {
            return key == null ? null : key.Elements("Value").FirstOrDefault(
                value => string.Equals((string)value.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
