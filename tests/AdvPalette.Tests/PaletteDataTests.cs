/*
 * Tests PaletteData.Load and Save against small XML palettes, each written to its own temporary
 * file. One file sets every attribute, one sets almost none to pin down the defaults, and one is
 * saved with an added user category and then reloaded. The temporary files are not deleted
 * afterwards.
 */
using System.IO;
using Advance.AdvPalette;
using Xunit;

namespace AdvPalette.Tests
{
    public class PaletteDataTests
    {
        /// <summary>
        /// GetTempFileName creates an empty file with a unique name, which the write then
        /// overwrites.
        /// </summary>
        private static string WriteFile(string xml)
        {
            string fileName = Path.GetTempFileName();
            File.WriteAllText(fileName, xml);
            return fileName;
        }

        [Fact]
        public void LoadsCategoriesItemsStyleAndSettings()
        {
            // DisplayStyle "1" and SideBar "1" are numeric codes. FavoritesCategoryId "0" is
            // checked to load as 0, which differs from the default of -1.
            string fileName = WriteFile(
                "<Palette DisplayStyle=\"1\" SideBar=\"1\" FavoritesCategoryId=\"0\" Image=\"bkg.png\" ResourceDll=\"a.dll b.dll\" PreviewResourceDll=\"p.dll\">" +
                "<GeneralSettings TextColor=\"#FF000000\" BkgColor=\"#FF111111\" PaletteItemBkgColor=\"#FF222222\" Opacity=\"0.5\" PaletteItemOpacity=\"0.25\" />" +
                "<Category Name=\"Tools\" Image=\"tools.png\" User=\"0\">" +
                "<Item Type=\"Command\" Id=\"T1\" Name=\"Plate\" Image=\"plate.png\" PreviewImage=\"big.png\" Command=\"_PLATE\" Description=\"Creates a plate\" />" +
                "<Item Type=\"Separator\" /><Item Type=\"RowEnder\" />" +
                "</Category><Category Name=\"Mine\" User=\"1\" /></Palette>");

            PaletteData data = PaletteData.Load(fileName);

            // The numeric code 1 maps to kIconRowsWithPreview; the round-trip test shows that 2
            // maps to kSingleItemOnly.
            Assert.Equal(PaletteData.DisplayStyle.kIconRowsWithPreview, data.PaletteDisplayStyle);
            Assert.True(data.HasSideBar);
            Assert.Equal(0, data.FavoritesCategoryId);
            Assert.Equal("bkg.png", data.Image);
            // The space-separated library names are kept as one unsplit string.
            Assert.Equal("a.dll b.dll", data.ResourceDll);
            Assert.Equal("p.dll", data.PreviewResourceDll);
            Assert.Equal("#FF000000", data.GeneralSettings.TextColor);
            Assert.Equal("#FF111111", data.GeneralSettings.BkgColor);
            Assert.Equal("#FF222222", data.GeneralSettings.PaletteItemBkgColor);
            // The opacity texts "0.5" and "0.25" are binary-exact doubles, so exact equality
            // holds.
            Assert.Equal(0.5, data.GeneralSettings.Opacity);
            Assert.Equal(0.25, data.GeneralSettings.PaletteItemOpacity);

            Assert.Equal(2, data.Categories.Count);
            PaletteCategory tools = data.Categories[0];
            Assert.Equal("Tools", tools.Name);
            Assert.Equal("tools.png", tools.Image);
            Assert.False(tools.IsUserCategory);
            Assert.True(data.Categories[1].IsUserCategory);
            // Items keep their file order; the Separator and RowEnder entries carry no other
            // attributes yet still load.
            Assert.Equal(new[] { PaletteItemType.Command, PaletteItemType.Separator, PaletteItemType.RowEnder },
                tools.Items.ConvertAll(pi => pi.Type));

            PaletteItem plate = tools.Items[0];
            Assert.Equal("T1", plate.Id);
            Assert.Equal("Plate", plate.Name);
            Assert.Equal("plate.png", plate.Image);
            Assert.Equal("big.png", plate.PreviewImage);
            Assert.Equal("_PLATE", plate.Command);
            Assert.Equal("Creates a plate", plate.Description);
        }

        [Fact]
        public void MissingAttributesTakeDefaults()
        {
            // Only the item's Id is given, so every other value checked below is a default.
            string fileName = WriteFile("<Palette><Category><Item Id=\"T1\" /></Category></Palette>");

            PaletteData data = PaletteData.Load(fileName);

            // Without the attributes, loading gives kIconRows, no side bar, favourites id -1 and
            // empty strings for Image and ResourceDll.
            Assert.Equal(PaletteData.DisplayStyle.kIconRows, data.PaletteDisplayStyle);
            Assert.False(data.HasSideBar);
            Assert.Equal(-1, data.FavoritesCategoryId);
            Assert.Equal("", data.Image);
            Assert.Equal("", data.ResourceDll);
            // Missing colours default to white text on #FF404040, with item backgrounds of
            // #FF606060; opacity defaults to 1 and item opacity to 0.8.
            Assert.Equal("#FFFFFFFF", data.GeneralSettings.TextColor);
            Assert.Equal("#FF404040", data.GeneralSettings.BkgColor);
            Assert.Equal("#FF606060", data.GeneralSettings.PaletteItemBkgColor);
            Assert.Equal(1, data.GeneralSettings.Opacity);
            Assert.Equal(0.8, data.GeneralSettings.PaletteItemOpacity);

            PaletteItem item = data.Categories[0].Items[0];
            // An item without a Type loads as Command, with empty Command and Description; a
            // category without a Name gets an empty name.
            Assert.Equal(PaletteItemType.Command, item.Type);
            Assert.Equal("", item.Command);
            Assert.Equal("", item.Description);
            Assert.Equal("", data.Categories[0].Name);
        }

        [Fact]
        public void UserCategoryAndItemSurviveSaveAndReload()
        {
            string fileName = WriteFile("<Palette DisplayStyle=\"2\" SideBar=\"1\"><GeneralSettings Opacity=\"0.5\" /><Category Name=\"Tools\" /></Palette>");
            PaletteData data = PaletteData.Load(fileName);
            // Items is used right after construction, so a new category must already own an empty
            // list.
            PaletteCategory mine = new PaletteCategory { Name = "Mine", Image = "Samples.Sample1.png", IsUserCategory = true };
            mine.Items.Add(new PaletteItem { Id = "U1", Name = "Beam", Image = "c:\\beam.png", Command = "_BEAM", Description = "A beam" });
            mine.Items.Add(new PaletteItem { Type = PaletteItemType.RowEnder });
            data.Categories.Add(mine);

            // Save overwrites the file it was loaded from, and reloading checks what was written
            // rather than the objects in memory.
            data.Save(fileName);
            PaletteData reloaded = PaletteData.Load(fileName);

            Assert.Equal(PaletteData.DisplayStyle.kSingleItemOnly, reloaded.PaletteDisplayStyle);
            Assert.True(reloaded.HasSideBar);
            // The loaded opacity survives the save, so the general settings are written back
            // rather than rebuilt from defaults.
            Assert.Equal(0.5, reloaded.GeneralSettings.Opacity);
            // The loaded Tools category stays first and the added category second, so the count is
            // 2 and Mine is at index 1.
            Assert.Equal(2, reloaded.Categories.Count);
            PaletteCategory category = reloaded.Categories[1];
            Assert.Equal("Mine", category.Name);
            Assert.Equal("Samples.Sample1.png", category.Image);
            Assert.True(category.IsUserCategory);
            Assert.Equal(2, category.Items.Count);
            PaletteItem item = category.Items[0];
            Assert.Equal("U1", item.Id);
            Assert.Equal("Beam", item.Name);
            // An absolute path with a backslash survives unchanged, next to the embedded sample
            // name used for the category image.
            Assert.Equal("c:\\beam.png", item.Image);
            Assert.Equal("_BEAM", item.Command);
            Assert.Equal("A beam", item.Description);
            // A RowEnder created with only its Type still reloads as a RowEnder.
            Assert.Equal(PaletteItemType.RowEnder, category.Items[1].Type);
        }
    }
}
