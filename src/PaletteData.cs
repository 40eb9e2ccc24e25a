using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Advance.AdvPalette
{
    /// <summary>
    /// A palette as kept in its file, "&lt;dataPath&gt;&lt;PaletteName&gt;.xml": the way its items are drawn, its
    /// side bar, pictures, colours and categories. Missing attributes take their defaults.
    /// </summary>
    public class PaletteData
    {
        /// <summary>
        /// Values of PaletteDisplayStyle, as stored in the file's DisplayStyle attribute.
        /// </summary>
        public static class DisplayStyle
        {
            /// <summary>Items in rows of icons.</summary>
            public const int kIconRows = 0;
            /// <summary>Rows of icons; each item also shows its preview picture and description.</summary>
            public const int kIconRowsWithPreview = 1;
            /// <summary>One item per row, icon and name.</summary>
            public const int kSingleItemOnly = 2;
        }

        public int PaletteDisplayStyle { get; set; } = DisplayStyle.kIconRows;

        /// <summary>
        /// Index of the favorites category, -1 when there is none.
        /// </summary>
        public int FavoritesCategoryId { get; set; } = -1;

        public bool HasSideBar { get; set; }

        /// <summary>
        /// Background picture of the palette.
        /// </summary>
        public string Image { get; set; } = "";

        /// <summary>
        /// Libraries that hold the pictures, separated by commas or spaces.
        /// </summary>
        public string ResourceDll { get; set; } = "";

        public string PreviewResourceDll { get; set; } = "";

        public GeneralSettings GeneralSettings { get; } = new GeneralSettings();

        public List<PaletteCategory> Categories { get; } = new List<PaletteCategory>();

        public static PaletteData Load(string fileName)
        {
            // A missing file or malformed XML throws from here and reaches the caller. The root
            // element's name is never checked.
            XElement palette = XDocument.Load(fileName).Root;
            PaletteData data = new PaletteData();
            // The value is not checked against the DisplayStyle constants, so any integer is kept.
            data.PaletteDisplayStyle = ReadInt(palette, "DisplayStyle", DisplayStyle.kIconRows);
            // Only exactly 1 turns the side bar on. "true", "2" or an unparseable value all read
            // as off.
            data.HasSideBar = ReadInt(palette, "SideBar", 0) == 1;
            data.FavoritesCategoryId = ReadInt(palette, "FavoritesCategoryId", -1);
            data.Image = Read(palette, "Image", "");
            data.ResourceDll = Read(palette, "ResourceDll", "");
            data.PreviewResourceDll = Read(palette, "PreviewResourceDll", "");

            GeneralSettings gs = data.GeneralSettings;
            // A missing GeneralSettings element is replaced by an empty one, so every setting
            // below falls back to its default.
            XElement settings = palette.Element("GeneralSettings") ?? new XElement("GeneralSettings");
            // Passing the current value as the default keeps the GeneralSettings default when the
            // attribute is absent.
            gs.TextColor = Read(settings, "TextColor", gs.TextColor);
            gs.BkgColor = Read(settings, "BkgColor", gs.BkgColor);
            gs.PaletteItemBkgColor = Read(settings, "PaletteItemBkgColor", gs.PaletteItemBkgColor);
            // Opacities are neither clamped nor range-checked.
            gs.Opacity = ReadDouble(settings, "Opacity", gs.Opacity);
            gs.PaletteItemOpacity = ReadDouble(settings, "PaletteItemOpacity", gs.PaletteItemOpacity);

            foreach (XElement category in palette.Elements("Category"))
            {
                PaletteCategory pc = new PaletteCategory();
                pc.Name = Read(category, "Name", "");
                pc.Image = Read(category, "Image", "");
                pc.IsUserCategory = ReadInt(category, "User", 0) == 1;

                foreach (XElement item in category.Elements("Item"))
                {
                    PaletteItemType type;
                    // Matching is case-sensitive, and a numeric string is accepted as the enum's
                    // value. A missing or unknown name makes the item a Command.
                    if (!Enum.TryParse(Read(item, "Type", ""), out type))
                        type = PaletteItemType.Command;

                    PaletteItem pi = new PaletteItem();
                    pi.Type = type;
                    pi.Id = Read(item, "Id", "");
                    pi.Name = Read(item, "Name", "");
                    pi.Image = Read(item, "Image", "");
                    pi.PreviewImage = Read(item, "PreviewImage", "");
                    pi.Command = Read(item, "Command", "");
                    pi.Description = Read(item, "Description", "");
                    pc.Items.Add(pi);
                }
                data.Categories.Add(pc);
            }
            return data;
        }

        /// <summary>
        /// Writes the palette back in the form Load reads.
        /// </summary>
        public void Save(string fileName)
        {
            XElement palette = new XElement("Palette",
                new XAttribute("DisplayStyle", PaletteDisplayStyle),
                new XAttribute("SideBar", HasSideBar ? 1 : 0),
                new XAttribute("FavoritesCategoryId", FavoritesCategoryId),
                new XAttribute("Image", Image),
                new XAttribute("ResourceDll", ResourceDll),
                new XAttribute("PreviewResourceDll", PreviewResourceDll),
                new XElement("GeneralSettings",
                    new XAttribute("TextColor", GeneralSettings.TextColor),
                    new XAttribute("BkgColor", GeneralSettings.BkgColor),
                    new XAttribute("PaletteItemBkgColor", GeneralSettings.PaletteItemBkgColor),
                    new XAttribute("Opacity", GeneralSettings.Opacity),
                    new XAttribute("PaletteItemOpacity", GeneralSettings.PaletteItemOpacity)));

            foreach (PaletteCategory pc in Categories)
            {
                XElement category = new XElement("Category",
                    new XAttribute("Name", pc.Name),
                    new XAttribute("Image", pc.Image),
                    new XAttribute("User", pc.IsUserCategory ? 1 : 0));

                foreach (PaletteItem pi in pc.Items)
                {
                    // The type is written by name, which is what Load's Enum.TryParse reads back.
                    XElement item = new XElement("Item", new XAttribute("Type", pi.Type.ToString()));
                    // Separators and row enders carry nothing but their type.
                    if (pi.Type == PaletteItemType.Command)
                    {
                        // Fields of non-Command items are dropped here, so after a reload they
                        // read as "".
                        item.Add(new XAttribute("Id", pi.Id),
                            new XAttribute("Name", pi.Name),
                            new XAttribute("Image", pi.Image),
                            new XAttribute("PreviewImage", pi.PreviewImage),
                            new XAttribute("Command", pi.Command),
                            new XAttribute("Description", pi.Description));
                    }
                    category.Add(item);
                }
                palette.Add(category);
            }

            // Overwrites an existing file at fileName.
            new XDocument(palette).Save(fileName);
        }

        private static string Read(XElement element, string name, string defaultValue)
        {
            // Casting a missing attribute gives null, so the default applies. An attribute present
            // but empty stays "".
            return (string)element.Attribute(name) ?? defaultValue;
        }

        private static int ReadInt(XElement element, string name, int defaultValue)
        {
            int value;
            // An empty or unparseable value gives the default, for example SideBar="yes" reads as
            // 0.
            return int.TryParse(Read(element, name, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private static double ReadDouble(XElement element, string name, double defaultValue)
        {
            double value;
            // Invariant culture makes "0.5" parse the same on every machine. A comma decimal such
            // as "0,5" fails and gives the default.
            return double.TryParse(Read(element, name, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
