// Stand-in for the translations library that gives the palettes their labels. It reads a
// prompts file, <Prompts><Prompt Id="UXPalette_3">Command</Prompt>...</Prompts>, under the
// file's name without extension; without one, the callers' English defaults are used.
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Advance.AdvTranslations
{
    public static class Translations
    {
        private static readonly Dictionary<string, Dictionary<string, string>> s_Resources = new Dictionary<string, Dictionary<string, string>>();

        public static void AddResource(string fileName)
        {
            if (!File.Exists(fileName))
                return;

            Dictionary<string, string> prompts = new Dictionary<string, string>();
            foreach (XElement prompt in XDocument.Load(fileName).Root.Elements("Prompt"))
                prompts[(string)prompt.Attribute("Id")] = prompt.Value;

            lock (s_Resources)
                s_Resources[Path.GetFileNameWithoutExtension(fileName)] = prompts;
        }

        /// <summary>
        /// Returns whether the prompt was found; text is changed only then.
        /// </summary>
        public static bool ReadPrompt(string resourceName, string id, ref string text)
        {
            Dictionary<string, string> prompts;
            string prompt;
            lock (s_Resources)
            {
                if (!s_Resources.TryGetValue(resourceName, out prompts) || !prompts.TryGetValue(id, out prompt))
                    return false;
            }
            text = prompt;
            return true;
        }

        /// <summary>
        /// Gives the default text when the prompt is not found.
        /// </summary>
        public static bool ReadPrompt(string resourceName, string id, string defaultText, ref string text)
        {
            if (ReadPrompt(resourceName, id, ref text))
                return true;

            text = defaultText;
            return false;
        }
    }
}
