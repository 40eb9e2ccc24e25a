using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Advance.AdvPalette
{
    /// <summary>
    /// Interaction logic for PaletteWindow.xaml: one palette, built from
    /// "&lt;paletteDataPath&gt;&lt;paletteName&gt;.xml". A click on an item sends its command to the host
    /// through the AdvPalette that owns the window, which also keeps the window's layout.
    /// </summary>
    public partial class PaletteWindow : Window, IDisposable
    {
        // Every palette that is not disposed, so that a dropped palette can find the one above it.
        private static List<PaletteWindow> s_Palettes = new List<PaletteWindow>();

        private const double kIconSize = 32;
        private const double kButtonSize = 18;
        private const double kMagnetDistance = 15;
        private const double kDefaultSideBarWidth = 120;
        private const double kMinimizedSideBarWidth = 26;

        private AdvPalette m_Palette;
        private string m_strPaletteName;
        private string m_strUserDataPath;
        private PaletteCategory m_SelectedCategory;
        private double m_dRestoredHeight;
        private bool m_bDisposed;
        private PaletteWindow m_MagnetParent;
        private PaletteWindow m_MagnetChild;

        public PaletteWindow(string paletteDataPath, string userDataPath, string resourcePath, string paletteName, AdvPalette palette)
        {
            InitializeComponent();

            m_Palette = palette;
            m_strPaletteName = paletteName;
            m_strUserDataPath = userDataPath;
            DataPath = paletteDataPath;
            PaletteData = PaletteData.Load(paletteDataPath + paletteName + ".xml");
            BitmapUtils = new BitmapUtils(resourcePath, paletteDataPath);

            Title = paletteName;
            tbTitle.Text = paletteName;
            btnClose.Fill = new ImageBrush(BitmapUtils.GetImageFromAppResources("Close.png"));

            // The text colour is inherited by every label of the palette and its side bar.
            Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(GeneralSettings.TextColor));
            rcBkgItemsColor.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(GeneralSettings.BkgColor));
            rcBkgItemsColor.Opacity = GeneralSettings.Opacity;
            PaletteItemBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(GeneralSettings.PaletteItemBkgColor));
            PaletteItemBrush.Opacity = GeneralSettings.PaletteItemOpacity;

            ImageSource bkgPicture = BitmapUtils.GetImage(PaletteData.Image, PreviewResourceDll, true);
            if (bkgPicture != null)
                rcBkgItemsImage.Fill = new ImageBrush(bkgPicture);
            rcBkgItemsImage.Opacity = GeneralSettings.Opacity;

            if (CurrentCategories.Count > 0)
                m_SelectedCategory = CurrentCategories[0];

            if (HasSideBar)
            {
                SideBar = new SideBarCtrl(this);
                ccSideBar.Content = SideBar;
                cdRightColumn.Width = new GridLength(kDefaultSideBarWidth);
            }

            ShowCategory();
            s_Palettes.Add(this);
        }

        public IntPtr HwndParent { get; set; }

        /// <summary>
        /// Set once the window has been shown and laid out for the first time.
        /// </summary>
        public bool HasLoaded { get; private set; }

        /// <summary>
        /// Minimizes the palette while the pointer is outside it.
        /// </summary>
        public bool AutoHide { get; set; }

        /// <summary>
        /// Only the title bar is shown. Set before loading, it is applied on load.
        /// </summary>
        public bool IsMinimized { get; set; }

        public string DataPath { get; private set; }

        /// <summary>
        /// Name of the prompts file, "&lt;DataPath&gt;/&lt;PromptsXML&gt;.xml".
        /// </summary>
        public string PromptsXML
        {
            get { return "PalettePrompts"; }
        }

        public PaletteData PaletteData { get; private set; }

        public GeneralSettings GeneralSettings
        {
            get { return PaletteData.GeneralSettings; }
        }

        public BitmapUtils BitmapUtils { get; private set; }

        public bool HasSideBar
        {
            get { return PaletteData.HasSideBar; }
        }

        public SideBarCtrl SideBar { get; private set; }

        public List<PaletteCategory> CurrentCategories
        {
            get { return PaletteData.Categories; }
        }

        /// <summary>
        /// Background of the items and of the selected category.
        /// </summary>
        internal SolidColorBrush PaletteItemBrush { get; private set; }

        // In display style 1 the background and preview pictures come from the preview library
        // when one is named.
        private string PreviewResourceDll
        {
            get
            {
                if (PaletteData.PaletteDisplayStyle == PaletteData.DisplayStyle.kIconRowsWithPreview && !string.IsNullOrEmpty(PaletteData.PreviewResourceDll))
                    return PaletteData.PreviewResourceDll;
                return PaletteData.ResourceDll;
            }
        }

        /// <summary>
        /// 0 enabled, 1 disabled (a click does nothing), 2 greyed out (disabled and drawn faint),
        /// for every item with this id.
        /// </summary>
        public void SetItemState(string strId, int nState)
        {
            foreach (PaletteCategory pc in CurrentCategories)
            {
                foreach (PaletteItem pi in pc.Items)
                {
                    if (pi.Id == strId)
                        pi.State = nState;
                }
            }
            ShowItems();
        }

        internal void SelectCategory(PaletteCategory pc)
        {
            m_SelectedCategory = pc;
            ShowCategory();
        }

        // Lists the categories in the side bar again, then the items of the selected one. Item
        // states change neither, so SetItemState draws the items alone.
        private void ShowCategory()
        {
            if (SideBar != null)
                SideBar.UpdateCategories(m_SelectedCategory);
            ShowItems();
        }

        /// <summary>
        /// Shows the items of the selected category in MainGrid: rows of icons that separators and
        /// row enders end, or one item per row in single item palettes. User categories give each
        /// item a delete button and end with a "new item" control.
        /// </summary>
        private void ShowItems()
        {
            StackPanel rows = new StackPanel();
            WrapPanel row = new WrapPanel();
            rows.Children.Add(row);
            MainGrid.Children.Clear();
            MainGrid.Children.Add(rows);

            if (m_SelectedCategory == null)
                return;

            bool bUserCategory = m_SelectedCategory.IsUserCategory;
            foreach (PaletteItem pi in m_SelectedCategory.Items)
            {
                if (pi.Type == PaletteItemType.Command)
                {
                    if (PaletteData.PaletteDisplayStyle == PaletteData.DisplayStyle.kSingleItemOnly)
                        rows.Children.Add(CreateItem(pi, bUserCategory));
                    else
                        row.Children.Add(CreateItem(pi, bUserCategory));
                    continue;
                }

                if (bUserCategory)
                    row.Children.Add(new HideButton(this, pi) { Width = kButtonSize, Height = kButtonSize });

                if (pi.Type == PaletteItemType.Separator)
                    rows.Children.Add(new Rectangle { Height = 1, Margin = new Thickness(2, 3, 2, 3), Fill = Foreground });

                row = new WrapPanel();
                rows.Children.Add(row);
            }

            if (bUserCategory)
                row.Children.Add(new NewPaletteItemCtrl(this, false));
        }

        private FrameworkElement CreateItem(PaletteItem pi, bool bUserCategory)
        {
            StackPanel content = new StackPanel { Orientation = Orientation.Horizontal };
            content.Children.Add(new Image
            {
                Source = BitmapUtils.GetImage(pi.Image, PaletteData.ResourceDll, true),
                Width = kIconSize,
                Height = kIconSize,
                Margin = new Thickness(4)
            });
            if (PaletteData.PaletteDisplayStyle == PaletteData.DisplayStyle.kSingleItemOnly)
                content.Children.Add(new TextBlock { Text = pi.Name, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) });

            Grid item = new Grid { Background = PaletteItemBrush, Margin = new Thickness(2), Cursor = Cursors.Hand, Tag = pi };
            item.Children.Add(content);
            if (bUserCategory)
            {
                item.Children.Add(new HideButton(this, pi)
                {
                    Width = kButtonSize,
                    Height = kButtonSize,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top
                });
            }

            string text = pi.Description != "" ? pi.Description : pi.Name;
            if (PaletteData.PaletteDisplayStyle == PaletteData.DisplayStyle.kIconRowsWithPreview)
            {
                StackPanel tip = new StackPanel();
                tip.Children.Add(new Image { Source = BitmapUtils.GetImage(pi.PreviewImage, PreviewResourceDll, true), Stretch = Stretch.None });
                tip.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 300 });
                item.ToolTip = tip;
            }
            else
                item.ToolTip = text;

            if (pi.State == 2)
                item.Opacity = 0.4;

            item.MouseLeftButtonDown += Item_MouseLeftButtonDown;
            return item;
        }

        private void Item_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Disabled and greyed out items do nothing.
            PaletteItem pi = (PaletteItem)((FrameworkElement)sender).Tag;
            if (pi.State == 0)
                m_Palette.IssueCommand(pi.Command);
        }

        /// <summary>
        /// Adds a command (through NewItemWindow), a separator or a row ender to the selected user
        /// category, or adds a user category (through NewItemWindow). The file is saved afterwards.
        /// </summary>
        public void AddNewItem(HideButton.NewItemType itemType)
        {
            PaletteItem pi = new PaletteItem();
            if (itemType == HideButton.NewItemType.kSeparator)
                pi.Type = PaletteItemType.Separator;
            else if (itemType == HideButton.NewItemType.kRowEnder)
                pi.Type = PaletteItemType.RowEnder;
            else if (itemType == HideButton.NewItemType.kNone)
                return;
            else
            {
                NewItemWindow nw = new NewItemWindow(this, itemType);
                nw.Owner = this;
                if (nw.ShowDialog() != true)
                    return;

                if (itemType == HideButton.NewItemType.kCategory)
                {
                    PaletteCategory pc = new PaletteCategory { Name = nw.ItemName, Image = nw.PicturePath, IsUserCategory = true };
                    CurrentCategories.Add(pc);
                    m_SelectedCategory = pc;
                    SavePalette();
                    return;
                }

                pi.Id = Guid.NewGuid().ToString();
                pi.Name = nw.ItemName;
                pi.Command = nw.Command;
                pi.Image = nw.PicturePath;
                pi.PreviewImage = nw.PreviewPicturePath;
                pi.Description = nw.Description;
            }

            m_SelectedCategory.Items.Add(pi);
            SavePalette();
        }

        public void DeletePaletteItem(PaletteItem pi)
        {
            foreach (PaletteCategory pc in CurrentCategories)
                pc.Items.Remove(pi);
            SavePalette();
        }

        public void DeletePaletteCategory(PaletteCategory pc)
        {
            CurrentCategories.Remove(pc);
            if (m_SelectedCategory == pc)
                m_SelectedCategory = CurrentCategories.Count > 0 ? CurrentCategories[0] : null;
            SavePalette();
        }

        // Saves the palette to the user data path and draws it again, side bar included.
        private void SavePalette()
        {
            try
            {
                PaletteData.Save(m_strUserDataPath + m_strPaletteName + ".xml");
            }
            catch (Exception)
            {
            }
            ShowCategory();
        }

        /// <summary>
        /// Collapses the side bar to its button, or expands it to its width, and saves the layout.
        /// </summary>
        public void MinimizeSideBar(bool bMinimize)
        {
            SideBar.IsMinimized = bMinimize;
            ApplySideBar();
            SaveLocation();
        }

        private void ApplySideBar()
        {
            double width = m_Palette.SideBarWidth > 0 ? m_Palette.SideBarWidth : kDefaultSideBarWidth;
            cdRightColumn.Width = new GridLength(SideBar.IsMinimized ? kMinimizedSideBarWidth : width);
            SideBarSplitter.Visibility = SideBar.IsMinimized ? Visibility.Collapsed : Visibility.Visible;
        }

        private void SideBarSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            m_Palette.SideBarWidth = cdRightColumn.ActualWidth;
            SaveLocation();
        }

        // Keeps the position, the restored height and the side bar in the settings.
        private void SaveLocation()
        {
            if (!HasLoaded)
                return;

            double height = IsMinimized ? m_dRestoredHeight : ActualHeight;
            int sideBarVisible = (SideBar != null && !SideBar.IsMinimized) ? 1 : 0;
            m_Palette.SaveLocationInfo((int)Top, (int)(Top + height), (int)Left, (int)(Left + ActualWidth), (int)m_Palette.SideBarWidth, sideBarVisible);
        }

        private void Minimize(bool bMinimize)
        {
            IsMinimized = bMinimize;
            ApplyMinimized();
            m_Palette.SaveMinimizeInfo(bMinimize ? 1 : 0);
        }

        private void ApplyMinimized()
        {
            bool bContentShown = ContentGrid.Visibility == Visibility.Visible;
            if (IsMinimized && bContentShown)
            {
                m_dRestoredHeight = ActualHeight;
                ContentGrid.Visibility = Visibility.Collapsed;
                ResizeMode = ResizeMode.NoResize;
                Height = MinHeight;
            }
            else if (!IsMinimized && !bContentShown)
            {
                ContentGrid.Visibility = Visibility.Visible;
                ResizeMode = ResizeMode.CanResizeWithGrip;
                Height = m_dRestoredHeight;
            }
            UpdateTitleButtons();
        }

        private void UpdateTitleButtons()
        {
            btnMinimize.Text = IsMinimized ? "+" : "\u2013";
            btnAutoHide.Text = AutoHide ? "\u25CF" : "\u25CB";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // From now on the main grid fills its column; SetLocationInfo gave it its first width.
            MainGrid.Width = double.NaN;
            if (SideBar != null)
            {
                SideBar.IsMinimized = !m_Palette.SideBarVisible;
                ApplySideBar();
            }
            ApplyMinimized();

            HasLoaded = true;
            RestoreMagnetization();
        }

        // Closing the window in any other way than Dispose hides it, as the close glyph does.
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!m_bDisposed)
            {
                e.Cancel = true;
                m_Palette.ShowPaletteWindow(false, true);
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            MoveMagnetChild();
            SaveLocation();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MoveMagnetChild();
            SaveLocation();
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            if (AutoHide && IsMinimized)
                Minimize(false);
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            if (AutoHide && !IsMinimized)
                Minimize(true);
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The window has no system frame, so dragging the title bar is the only way to move
            // it. DragMove returns when the palette is dropped.
            DragMove();
            Magnetize();
        }

        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            m_Palette.ShowPaletteWindow(false, true);
        }

        private void btnMinimize_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            Minimize(!IsMinimized);
        }

        private void btnAutoHide_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            AutoHide = !AutoHide;
            m_Palette.SaveAutoHideInfo(AutoHide ? 1 : 0);
            UpdateTitleButtons();
        }

        private void TitleButton_MouseEnter(object sender, MouseEventArgs e)
        {
            ((UIElement)sender).RenderTransform = new TranslateTransform(-1, -1);
        }

        private void TitleButton_MouseLeave(object sender, MouseEventArgs e)
        {
            ((UIElement)sender).RenderTransform = new TranslateTransform(0, 0);
        }

        /// <summary>
        /// A palette dropped with its top edge near the bottom edge of another open palette snaps
        /// under it and becomes its magnet child; dropped anywhere else, it leaves its parent.
        /// </summary>
        private void Magnetize()
        {
            PaletteWindow parent = null;
            foreach (PaletteWindow pw in s_Palettes)
            {
                if (pw != this && pw.HasLoaded && pw.IsVisible && (pw.m_MagnetChild == null || pw.m_MagnetChild == this) &&
                    !IsMagnetDescendant(pw) && Math.Abs(Top - (pw.Top + pw.ActualHeight)) <= kMagnetDistance &&
                    Left < pw.Left + pw.ActualWidth && pw.Left < Left + ActualWidth)
                {
                    parent = pw;
                    break;
                }
            }
            SetMagnetParent(parent);
        }

        // A palette's own children cannot become its parent, or moving them would never end.
        private bool IsMagnetDescendant(PaletteWindow pw)
        {
            for (PaletteWindow child = m_MagnetChild; child != null; child = child.m_MagnetChild)
            {
                if (child == pw)
                    return true;
            }
            return false;
        }

        private void SetMagnetParent(PaletteWindow parent)
        {
            if (m_MagnetParent != null)
            {
                m_MagnetParent.m_MagnetChild = null;
                m_MagnetParent.SaveMagnetization();
            }

            m_MagnetParent = parent;
            if (parent != null)
            {
                parent.m_MagnetChild = this;
                parent.SaveMagnetization();
                parent.MoveMagnetChild();
            }
            SaveMagnetization();
        }

        private void SaveMagnetization()
        {
            m_Palette.SaveMagnetizationInfo(m_MagnetParent != null ? m_MagnetParent.m_strPaletteName : "",
                m_MagnetChild != null ? m_MagnetChild.m_strPaletteName : "");
        }

        // The parent moves its child along, right under its bottom edge.
        private void MoveMagnetChild()
        {
            if (m_MagnetChild != null)
            {
                m_MagnetChild.Left = Left;
                m_MagnetChild.Top = Top + ActualHeight;
            }
        }

        /// <summary>
        /// Cuts this palette's links to its magnet parent and child.
        /// </summary>
        public void MagnetDetach()
        {
            SetMagnetParent(null);
            if (m_MagnetChild != null)
                m_MagnetChild.SetMagnetParent(null);
        }

        // Links kept in the settings are restored with whichever of the two palettes opens last.
        private void RestoreMagnetization()
        {
            string parentId, childId;
            m_Palette.ReadMagnetizationInfo(out parentId, out childId);

            PaletteWindow parent = FindOpenPalette(parentId);
            if (parent != null && parent.m_MagnetChild == null)
                SetMagnetParent(parent);

            PaletteWindow child = FindOpenPalette(childId);
            if (child != null && child.m_MagnetParent == null)
                child.SetMagnetParent(this);
        }

        private PaletteWindow FindOpenPalette(string paletteName)
        {
            return s_Palettes.Find(pw => pw != this && pw.HasLoaded && pw.IsVisible && pw.m_strPaletteName == paletteName);
        }

        /// <summary>
        /// Releases the pictures and closes the window for good.
        /// </summary>
        public void Dispose()
        {
            m_bDisposed = true;
            s_Palettes.Remove(this);
            BitmapUtils.Dispose();
            Close();
        }
    }
}
