namespace Advance.AdvPalette
{
    /// <summary>
    /// Kinds of palette items. Separators and row enders end a row of icons.
    /// </summary>
    public enum PaletteItemType
    {
        Command,
        Separator,
        RowEnder,
    }

    /// <summary>
    /// One item of a palette category, as read from the palette file.
    /// </summary>
    public class PaletteItem
    {
        private string m_strCommand = "";

        public string Id { get; set; } = "";

        public PaletteItemType Type { get; set; } = PaletteItemType.Command;

        public string Name { get; set; } = "";

        public string Image { get; set; } = "";

        public string PreviewImage { get; set; } = "";

        /// <summary>
        /// Never null, since GetJointsData lowercases every item's command.
        /// </summary>
        public string Command
        {
            get { return m_strCommand; }
            set { m_strCommand = value ?? ""; }
        }

        public string Description { get; set; } = "";

        /// <summary>
        /// 0 enabled, 1 disabled, 2 greyed out; set by the host, not kept in the file.
        /// </summary>
        public int State { get; set; }
    }
}
