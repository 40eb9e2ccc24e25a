using System.Collections.Generic;

namespace Advance.AdvPalette
{
    /// <summary>
    /// A named group of palette items; user categories can be edited in the palette.
    /// </summary>
    public class PaletteCategory
    {
        public string Name { get; set; } = "";

        public string Image { get; set; } = "";

        public bool IsUserCategory { get; set; }

        public List<PaletteItem> Items { get; } = new List<PaletteItem>();
    }
}
