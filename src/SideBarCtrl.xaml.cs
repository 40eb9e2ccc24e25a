/*
 * Shows the palette's categories as a vertical list of clickable rows built from
 * PaletteWindow.CurrentCategories. Clicking a row passes its category to
 * PaletteWindow.SelectCategory. UpdateCategories rebuilds the whole list on every call, so it has
 * to be called again whenever the categories or the selection change. IsMinimized collapses the
 * scroll viewer that holds the list and asks the hide button to refresh.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Advance.AdvPalette
{
    /// <summary>
    /// Interaction logic for SideBarCtrl.xaml: the palette's categories, one button each, with a
    /// button that collapses the bar and a "new item" control that adds a user category.
    /// </summary>
    public partial class SideBarCtrl : UserControl
    {
        /// <summary>
        /// Supplies the categories, the highlight brush, the image loader and the resource library
        /// names used for every row.
        /// </summary>
        private PaletteWindow m_PaletteWindow;
        private HideButton m_HideButton;
        private bool m_bIsMinimized;

        public SideBarCtrl(PaletteWindow pw)
        {
            InitializeComponent();

            m_PaletteWindow = pw;
            // The same HideButton type is built with the side bar here, and with a category for
            // each delete button in UpdateCategories.
            m_HideButton = new HideButton(this, pw) { Width = 16, Height = 16 };
            ccHideButton.Content = m_HideButton;
        }

        /// <summary>
        /// A minimized side bar shows only its button.
        /// </summary>
        public bool IsMinimized
        {
            get { return m_bIsMinimized; }
            set
            {
                // The field is stored before the button refresh, so anything the refresh reads
                // through IsMinimized sees the new value.
                m_bIsMinimized = value;
                svCategories.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                m_HideButton.UpdateMinimizeButton();
            }
        }

        /// <summary>
        /// Lists the categories again, the selected one highlighted; user categories get a delete
        /// button.
        /// </summary>
        public void UpdateCategories(PaletteCategory selected)
        {
            // Clearing first keeps repeated calls from adding duplicate rows, and drops the old
            // rows together with their handlers.
            spCategories.Children.Clear();
            foreach (PaletteCategory pc in m_PaletteWindow.CurrentCategories)
            {
                StackPanel content = new StackPanel { Orientation = Orientation.Horizontal };
                content.Children.Add(new Image
                {
                    Source = m_PaletteWindow.BitmapUtils.GetImage(pc.Image, m_PaletteWindow.PaletteData.ResourceDll, true),
                    Width = 16,
                    Height = 16,
                    Margin = new Thickness(2)
                });
                // The right margin of 20 leaves room for the delete button, which sits
                // right-aligned in the same grid cell on top of the row.
                content.Children.Add(new TextBlock { Text = pc.Name, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 20, 0) });

                // Tag carries the category, so the single shared click handler knows which row was
                // clicked.
                Grid category = new Grid { Margin = new Thickness(0, 1, 0, 1), Cursor = Cursors.Hand, Tag = pc };
                // This is a reference comparison; passing null leaves every row unhighlighted.
                category.Background = pc == selected ? m_PaletteWindow.PaletteItemBrush : Brushes.Transparent;
                category.Children.Add(content);
                if (pc.IsUserCategory)
                    category.Children.Add(new HideButton(m_PaletteWindow, pc) { Width = 18, Height = 18, HorizontalAlignment = HorizontalAlignment.Right });

                category.MouseLeftButtonDown += Category_MouseLeftButtonDown;
                spCategories.Children.Add(category);
            }

            // The new-item control is always added after the rows, even when there are no
            // categories.
            spCategories.Children.Add(new NewPaletteItemCtrl(m_PaletteWindow, true) { HorizontalAlignment = HorizontalAlignment.Left });
        }

        private void Category_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The handler is attached to each row's Grid, so sender is that Grid. Clicks on its
            // image or text bubble up to it.
            m_PaletteWindow.SelectCategory((PaletteCategory)((FrameworkElement)sender).Tag);
        }
    }
}
