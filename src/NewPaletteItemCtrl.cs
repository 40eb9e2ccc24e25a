using System.Windows;
using System.Windows.Controls;

namespace Advance.AdvPalette
{
    /// <summary>
    /// The "new item" control: its button's menu adds an item to the selected user category or,
    /// in the side bar (IsCategory), adds a user category.
    /// </summary>
    public class NewPaletteItemCtrl : UserControl
    {
        public NewPaletteItemCtrl(PaletteWindow pw, bool bIsCategory)
        {
            // HideButton builds its menu from IsCategory, so it is set first.
            IsCategory = bIsCategory;
            Margin = new Thickness(2);
            VerticalAlignment = VerticalAlignment.Center;
            Content = new HideButton(pw, this) { Width = 18, Height = 18 };
        }

        public bool IsCategory { get; set; }
    }
}
