namespace Advance.AdvPalette
{
    /// <summary>
    /// Colours (strings that ColorConverter reads) and opacities of a palette.
    /// </summary>
    public class GeneralSettings
    {
        public string TextColor { get; set; } = "#FFFFFFFF";

        public string BkgColor { get; set; } = "#FF404040";

        public string PaletteItemBkgColor { get; set; } = "#FF606060";

        public double Opacity { get; set; } = 1;

        public double PaletteItemOpacity { get; set; } = 0.8;
    }
}
