/*
 * Gives a small action button that behaves differently for a side bar, a palette item, a palette
 * category or the "new item" control. Each constructor stores one of these context objects along
 * with the PaletteWindow, and UpdateMinimizeButton picks the button's picture from that context. A
 * left click checks the context in a fixed order: delete the item, delete the category only if it
 * is empty, open a menu of new-item kinds, or toggle the side bar. For the new-item context,
 * UpdateContextMenu builds translated menu entries whose fixed tags the click handler turns into a
 * NewItemType for AddNewItem.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Advance.AdvTranslations;

namespace Advance.AdvPalette
{
    /// <summary>
    /// Interaction logic for HideButton.xaml
    /// </summary>
    public partial class HideButton : UserControl
    {
        /// <summary>
        /// Each constructor fills one of these four context fields plus m_PaletteWindow. Which of
        /// them is non-null decides both the picture and what a click does, so setting more than
        /// one changes behavior by the priority order in btnMinimize_MouseLeftButtonDown.
        /// </summary>
        private SideBarCtrl m_SideBar;
        private PaletteWindow m_PaletteWindow;
        private PaletteItem m_PaletteItem;
        private PaletteCategory m_PaletteCategory;
        private NewPaletteItemCtrl m_NewPaletteItemCtrl;

		/// <summary>
		/// Kinds of entry passed to PaletteWindow.AddNewItem; kNone is what the click handler sends
		/// when a menu item's tag matches no known kind.
		/// </summary>
		public enum NewItemType 
		{
			kCommand,
			kSeparator,
			kRowEnder,
            kCategory,
            kNone,
		};
        
        //returns or sets the palette category
        public PaletteCategory PaletteCategory
        {
            get { return m_PaletteCategory; }
            set { m_PaletteCategory = value; }
        }

		public HideButton(SideBarCtrl sb, PaletteWindow pw)
		{ 
			// InitializeComponent sits outside the try, so XAML load failures still propagate,
			// while errors from the picture update are swallowed.
			InitializeComponent();

			try
			{
                // Fields must be assigned before UpdateMinimizeButton, because that method
                // branches on which context field is set.
                m_SideBar = sb;
                m_PaletteWindow = pw;
			
                UpdateMinimizeButton();
			}
			catch(Exception)
			{
			}
		}

        public HideButton(PaletteWindow pw, PaletteItem pi)
		{ 
			InitializeComponent();

			try
			{
                m_PaletteItem = pi;
                m_PaletteWindow = pw;

                UpdateMinimizeButton();
			}
			catch(Exception)
			{
			}
		}

        public HideButton(PaletteWindow pw, PaletteCategory pc)
        {        
            InitializeComponent();

            try
            {           
                m_PaletteCategory = pc;
                m_PaletteWindow = pw;

                UpdateMinimizeButton();
            }
            catch (Exception)
            {
            }
        }

        public HideButton(PaletteWindow pw, NewPaletteItemCtrl pic)
        {
            InitializeComponent();

            try
            {
                m_NewPaletteItemCtrl = pic;
                m_PaletteWindow = pw;

                UpdateMinimizeButton();
                // Only this constructor builds the menu; the others leave any context menu in
                // place until UpdateContextMenu is called, which then removes it.
                UpdateContextMenu();
            }
            catch (Exception)
            {
            }
        }

        //Update context menu for the "New User Item" control
        public void UpdateContextMenu()
        {
            if (m_NewPaletteItemCtrl != null)
            {
                // Clearing first lets the method be called again, for example after the palette's
                // display style changes, without duplicating entries.
                ButtonContextMenu.Items.Clear();

                // The prompts file is DataPath plus separator plus PromptsXML plus ".xml"; for
                // DataPath "Data" and PromptsXML "Prompts" on Windows this gives
                // "Data\Prompts.xml".
                string strPromptFile = m_PaletteWindow.DataPath + System.IO.Path.DirectorySeparatorChar +
                    m_PaletteWindow.PromptsXML + ".xml";
                Translations.AddResource(strPromptFile);

                string str = "";
                Style rst = (Style)FindResource("MenuItemStyle");
                // A category control offers only "Category"; an item control offers "Command",
                // plus "Separator" and "Row ender" unless the palette shows single items only.
                if (!m_NewPaletteItemCtrl.IsCategory)
                {
                    MenuItem mi = new MenuItem();
                    Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_3", "Command", ref str);
                    mi.Header = str;
                    // The click handler compares these tag strings exactly, so a tag must stay
                    // identical to its check in NewPaletteItem_ContextMenuClick or the click falls
                    // back to kNone.
                    mi.Tag = "Command"; //do not translate
                    mi.Click += NewPaletteItem_ContextMenuClick;
                    mi.MouseEnter += NewPaletteItem_ContextMenuMouseEnter;
                    mi.MouseLeave += NewPaletteItem_ContextMenuMouseLeave;
                    mi.Style = rst;
                    ButtonContextMenu.Items.Add(mi);

                    //do not add separator and row ender to single item palette
                    if (m_PaletteWindow.PaletteData.PaletteDisplayStyle != PaletteData.DisplayStyle.kSingleItemOnly)
                    {
                        MenuItem mi1 = new MenuItem();
                        Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_4", "Separator", ref str);
                        mi1.Header = str;
                        mi1.Tag = "Separator"; //do not translate
                        mi1.Click += NewPaletteItem_ContextMenuClick;
                        mi1.MouseEnter += NewPaletteItem_ContextMenuMouseEnter;
                        mi1.MouseLeave += NewPaletteItem_ContextMenuMouseLeave;
                        mi1.Style = rst;

                        MenuItem mi2 = new MenuItem();
                        Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_5", "Row ender", ref str);
                        mi2.Header = str;
                        mi2.Tag = "RowEnder"; //do not translate
                        mi2.Click += NewPaletteItem_ContextMenuClick;
                        mi2.MouseEnter += NewPaletteItem_ContextMenuMouseEnter;
                        mi2.MouseLeave += NewPaletteItem_ContextMenuMouseLeave;
                        mi2.Style = rst;

                        ButtonContextMenu.Items.Add(mi1);
                        ButtonContextMenu.Items.Add(mi2);
                    }
                }
                else
                {
                    MenuItem mi = new MenuItem();
                    Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_16", "Category", ref str);
                    mi.Header = str;
                    mi.Tag = "Category"; //do not translate
                    mi.Click += NewPaletteItem_ContextMenuClick;
                    mi.MouseEnter += NewPaletteItem_ContextMenuMouseEnter;
                    mi.MouseLeave += NewPaletteItem_ContextMenuMouseLeave;
                    mi.Style = rst;
                    ButtonContextMenu.Items.Add(mi);
                }               

                // The menu is built closed; it is opened only by a left click on the button.
                ContextMenu.IsOpen = false;
            }
            else
                ContextMenu = null;
        }

        private void NewPaletteItem_ContextMenuMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The exact type test ignores senders of a class derived from MenuItem.
            if (sender != null && sender.GetType() == typeof(MenuItem))
            {
                ((MenuItem)sender).Icon = GetContextMenuPicture();
            }
        }

        private void NewPaletteItem_ContextMenuMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender != null && sender.GetType() == typeof(MenuItem))
            {
                ((MenuItem)sender).Icon = null;
            }
        }

        private static Image GetContextMenuPicture()
        {
            ImageSource bmpImg = BitmapUtils.GetImageFromAppResources("Add.png");
            // The 14 by 14 size keeps the picture within a menu icon column.
            return new Image
            {
                Stretch = Stretch.Fill,
                Height = 14,
                Width = 14,
                Source = bmpImg
            };
        }

        private void btnMinimize_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //delete palette item
            if (m_PaletteItem != null)
            {
                m_PaletteWindow.DeletePaletteItem(m_PaletteItem);
            }
            //delete category
            else if (m_PaletteCategory != null)
            {
                // Only an empty category is deleted; when it still holds items, the user gets a
                // translated warning instead and nothing is removed.
                if (m_PaletteCategory.Items.Count == 0)
                    m_PaletteWindow.DeletePaletteCategory(m_PaletteCategory);

                if (m_PaletteCategory.Items.Count > 0)
                {
                    string str = "";
                    Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_15",
                        "Only empty categories can be deleted!", ref str);
                    MessageBox.Show(str, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                // Returning here skips the shared handled line below, so it is marked handled
                // itself.
                e.Handled = true;
                return;
            }
            //open context menu for user item "New item"
            else if (m_NewPaletteItemCtrl != null)
            {
                // Opens the menu built by UpdateContextMenu on a left click, not only on a right
                // click.
                ContextMenu.IsOpen = true;
            }
            else //minimize palette
            {
                // The side bar is toggled to the opposite of its current state, and the picture is
                // refreshed afterwards so the arrow is chosen from the side bar's state after
                // MinimizeSideBar has run.
                bool bMinimize = !m_SideBar.IsMinimized;
                m_PaletteWindow.MinimizeSideBar(bMinimize);

                //update button
                UpdateMinimizeButton();
            }
            
            e.Handled = true; //prevent square to be scaled down on mouse click

            return;
        }

		/// <summary>
		/// Closes the menu, then turns the chosen entry's tag into a NewItemType. kNone is still
		/// passed to AddNewItem when the tag is missing or unknown, and any exception is swallowed.
		/// </summary>
		private void NewPaletteItem_ContextMenuClick(Object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
                if (m_NewPaletteItemCtrl != null)
                {
                    ContextMenu.IsOpen = false;

                    NewItemType nit = NewItemType.kNone;
                    if (sender != null && sender.GetType() == typeof(MenuItem))
					{
						MenuItem miSelectedItem = (MenuItem)sender;

						if (miSelectedItem.Tag != null)
						{
                            if (miSelectedItem.Tag.ToString() == "Command")
                                nit = NewItemType.kCommand;

                            if (miSelectedItem.Tag.ToString() == "Separator")
                                nit = NewItemType.kSeparator;

                            if (miSelectedItem.Tag.ToString() == "RowEnder")
                                nit = NewItemType.kRowEnder;

                            if (miSelectedItem.Tag.ToString() == "Category")
                                nit = NewItemType.kCategory;
						}
					}

                    m_PaletteWindow.AddNewItem(nit);
                }
			}
			catch(Exception)
			{
			}
		}

        private void btnMinimize_MouseEnter(object sender, MouseEventArgs e)
	    {
            // Shifts the button 0.7 units up and to the left on hover; MouseLeave puts it back at
            // zero offset.
            btnMinimize.RenderTransform = new TranslateTransform(-0.7, -0.7);
        }

        private void btnMinimize_MouseLeave(object sender, MouseEventArgs e)
        {
            btnMinimize.RenderTransform = new TranslateTransform(0.0, 0.0);
        }

        public void SetWidth(double dWidth)
        {
            try
            {
                // WPF rejects invalid widths such as negative or positive infinity with an
                // exception; it is swallowed here, so the previous width stays.
                Width = dWidth;
            }
            catch (Exception)
            {
            }
        }

        //updates user interface
        public void UpdateMinimizeButton()
		{
            // A new-item control always shows the Add picture at 70 percent around the point (9,
            // 9), so the side bar and category checks below do not apply.
            if (m_NewPaletteItemCtrl != null)
            {
                ImageBrush imgBrush;
                ScaleTransform scaleTrans;

                imgBrush = new ImageBrush(BitmapUtils.GetImageFromAppResources("Add.png"));
                scaleTrans = new ScaleTransform();
                scaleTrans.ScaleX = 0.7;
                scaleTrans.ScaleY = 0.7;
                scaleTrans.CenterX = 9;
                scaleTrans.CenterY = 9;

                imgBrush.Transform = scaleTrans;
                btnMinimize.Fill = imgBrush;
                btnMinimize.Margin = new Thickness(0, 0, 0, 0);

                return;
            }

            // Without a side bar the button deletes an item or a category; a category that still
            // holds items gets the inactive delete picture. The choice reflects the item count
            // only at the time of this call.
            if (m_SideBar == null)
            {
                ImageBrush imgBrush;

                imgBrush = new ImageBrush(BitmapUtils.GetImageFromAppResources("Delete.png"));
                if (m_PaletteCategory != null && m_PaletteCategory.Items.Count > 0)
                    imgBrush = new ImageBrush(BitmapUtils.GetImageFromAppResources("DeleteInactive.png"));

                ScaleTransform scaleTrans;

                scaleTrans = new ScaleTransform();
                scaleTrans.ScaleX = 0.6;
                scaleTrans.ScaleY = 0.6;
                scaleTrans.CenterX = 9;
                scaleTrans.CenterY = 9;

                imgBrush.Transform = scaleTrans;
                btnMinimize.Fill = imgBrush;
                btnMinimize.Margin = new Thickness(0, 0, 0, 0);
            }
            else if (m_SideBar.IsMinimized)
			{
                ImageBrush imgBrush;

                imgBrush = new ImageBrush(BitmapUtils.GetImageFromAppResources("Right.png"));
                imgBrush.Stretch = Stretch.None;

                ScaleTransform scaleTrans;

                scaleTrans = new ScaleTransform();
                scaleTrans.ScaleX = 0.7;
                scaleTrans.ScaleY = 0.6;
                scaleTrans.CenterX = 8;
                scaleTrans.CenterY = 8;

                imgBrush.Transform = scaleTrans;
                btnMinimize.Fill = imgBrush;
                btnMinimize.Margin = new Thickness(0, 0, 0, 0);

			}
			else
			{
                ImageBrush imgBrush;

                imgBrush = new ImageBrush(BitmapUtils.GetImageFromAppResources("Left.png"));
                imgBrush.Stretch = Stretch.None;

                ScaleTransform scaleTrans;

                scaleTrans = new ScaleTransform();
                scaleTrans.ScaleX = 0.7;
                scaleTrans.ScaleY = 0.6;
                scaleTrans.CenterX = 4;
                scaleTrans.CenterY = 8;

                imgBrush.Transform = scaleTrans;
                btnMinimize.Fill = imgBrush;
                btnMinimize.Margin = new Thickness(0, 0, 0, 0);
			}
		}
    }
}
