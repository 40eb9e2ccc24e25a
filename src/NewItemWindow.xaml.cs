/*
 * Runs a modal dialog that collects a name, command, picture, optional preview picture and
 * description for a new palette entry or category, and hands them back through public properties
 * once OK succeeds. The constructor takes translated labels, colours, opacities and a background
 * image from the owning PaletteWindow. It then collapses the command rows for categories, and the
 * preview rows unless the palette uses the icon-rows-with-preview style. Text boxes report edits
 * to SaveVals, which copies each box into its backing field and restores normal styling once a
 * field has a value; the two picture pickers write both a display name and a full path.
 * btnOk_Click checks the required fields, marks empty ones red, and only then sets DialogResult to
 * true, while Cancel, the close glyph and Escape set it to false.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Advance.AdvTranslations;

namespace Advance.AdvPalette
{
    /// <summary>
    /// Interaction logic for NewItemWindow.xaml
    /// </summary>
    public partial class NewItemWindow : System.Windows.Window
    {
        /// <summary>
        /// Owning palette window. The constructor reads prompts, data path, colours and palette
        /// data from it, and the sample picker receives it too.
        /// </summary>
        private PaletteWindow m_PaletteWindow;
        /// <summary>
        /// Style put back on a text box once SaveVals sees its field filled.
        /// </summary>
        private Style m_TextBoxStyle;
        /// <summary>
        /// Style for the two picture-name boxes once they hold a value.
        /// </summary>
        private Style m_TextBoxStyleGrayed;
        private Style m_TextBoxStyleRed;
        private Style m_TextBoxStyleGrayedRed;


        /// <summary>
        /// These fields mirror the text boxes: SaveVals copies each box into its field as the user
        /// edits, and btnOk_Click validates the fields rather than the boxes.
        /// </summary>
        private string m_sName                          = "";
        private string m_sCommand                       = "";
        /// <summary>
        /// Short file name shown in the picture box and checked by btnOk_Click; PicturePath returns
        /// the matching full path instead.
        /// </summary>
        private string m_sPicture                       = ""; 
        private string m_sPictureFullPath               = "";
        /// <summary>
        /// Preview counterpart of the picture name. When it stays empty under the preview display
        /// style, btnOk_Click fills the preview full path with a default.
        /// </summary>
        private string m_sPicturePreview                = "";
        private string m_sPicturePreviewFullPath        = "";
        private string m_sDescription                   = "";

        public string ItemName
        { 
            get { return m_sName; } 
            set { m_sName = value; }
        }

        public string Command 
        {
            get { return m_sCommand; }
            set { m_sCommand = value; }
        }

        /// <summary>
        /// Returns the full path, not the displayed name: an absolute file path when browsed, or a
        /// name with a "Samples." prefix when a sample was picked.
        /// </summary>
        public string PicturePath 
        {  
            get { return m_sPictureFullPath; }
            set { m_sPictureFullPath = value; }
        }

        /// <summary>
        /// Same form as PicturePath; it may also hold the default set by btnOk_Click when no
        /// preview picture was chosen.
        /// </summary>
        public string PreviewPicturePath 
        { 
            get { return m_sPicturePreviewFullPath; }
            set { m_sPicturePreviewFullPath = value; }
        }

        public string Description
        {
            get { return m_sDescription; }
            set { m_sDescription = value; }
        }

        /// <summary>
        /// Selects category or item layout and validation. kCategory hides the command and preview
        /// rows and drops the command requirement.
        /// </summary>
        private HideButton.NewItemType m_ItemType = HideButton.NewItemType.kNone;

        /// <summary>
        /// Callers should read the result properties only after ShowDialog returns true.
        /// </summary>
        public NewItemWindow(PaletteWindow pw, HideButton.NewItemType itemType)
        {
            InitializeComponent();

            // Any exception, such as a colour string that ColorConverter cannot parse, ends setup
            // silently and leaves the remaining controls as the XAML defines them.
            try
            {
                m_TextBoxStyle          = (Style)FindResource("TextBoxStyle");
                m_TextBoxStyleGrayed    = (Style)FindResource("TextBoxStyleGrayed");
                m_TextBoxStyleGrayedRed = (Style)FindResource("TextBoxStyleGrayedRedBorder");
                m_TextBoxStyleRed       = (Style)FindResource("TextBoxStyleRedBorder");


                m_PaletteWindow = pw;
                m_ItemType = itemType;

                // Registers the prompts file under the data folder: DataPath D and PromptsXML P
                // give D, the separator, P and ".xml". The lookups below use the same PromptsXML
                // name.
                Translations.AddResource(m_PaletteWindow.DataPath + Path.DirectorySeparatorChar + m_PaletteWindow.PromptsXML + ".xml");
                string sPrompt = "";

                // Button captions change only when the lookup reports success; otherwise the XAML
                // content stays.
                if (Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXGeneral_1", ref sPrompt))
                {
                    btnOk.Content = sPrompt;
                }
                if (Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXGeneral_2", ref sPrompt))
                {
                    btnCancel.Content = sPrompt;
                }

                // These lookups also pass an English text, and their result is assigned without
                // checking a return value. Both browse buttons share one tooltip.
                Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_7", "Browse", ref sPrompt);
                btnBrowseFolder.ToolTip = btnBrowseFolderPreview.ToolTip = sPrompt;

                Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_8", "Samples", ref sPrompt);
                btnSelectPicture.ToolTip = btnSelectPicturePreview.ToolTip = sPrompt;
                
                if (m_ItemType == HideButton.NewItemType.kCategory)
                {
                    Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_17", "Add new palette category", ref sPrompt);
                }
                else
                {
                    Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_9", "Add new palette item", ref sPrompt);
                }
                tbTitle.Text = sPrompt;

                Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_10", "Name:", ref sPrompt);
                tbName.Text = sPrompt;

                Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_11", "Picture:", ref sPrompt);
                tbIcon.Text = sPrompt;

                Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_12", "Command:", ref sPrompt);
                tbCommand.Text = sPrompt;

                Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_13", "Preview picture:", ref sPrompt);
                tbIconPreview.Text = sPrompt;

                Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_14", "Description:", ref sPrompt);
                tbPreview.Text = sPrompt;

                btnCloseDialog.Fill = new ImageBrush(BitmapUtils.GetImageFromAppResources("Close.png"));


                // Scaled to 0.8 about the point (9, 9), so the icon shrinks towards that point
                // rather than towards the top-left corner.
                ImageBrush folderBrush = new ImageBrush(BitmapUtils.GetImageFromAppResources("Folder.png"));
                folderBrush.Stretch = System.Windows.Media.Stretch.Uniform;
                ScaleTransform scaleTransform = new ScaleTransform();
                scaleTransform.ScaleX = 0.8;
                scaleTransform.ScaleY = 0.8;
                scaleTransform.CenterX = 9;
                scaleTransform.CenterY = 9;
                folderBrush.Transform = scaleTransform;

                // One brush instance serves both browse buttons, so any change to it shows on
                // both.
                btnBrowseFolder.Fill = folderBrush;
                btnBrowseFolderPreview.Fill = folderBrush;


                ImageBrush selectBrush = new ImageBrush(BitmapUtils.GetImageFromAppResources("SelectPicture.png"));
                selectBrush.Stretch = System.Windows.Media.Stretch.Uniform;
                // A copy keeps the centre and leaves the folder brush at its own scale.
                scaleTransform = scaleTransform.Clone();
                // Uses 0.9 about the same centre (9, 9) for the sample-picture icon.
                scaleTransform.ScaleX = 0.9;
                scaleTransform.ScaleY = 0.9;
                selectBrush.Transform = scaleTransform;

                btnSelectPicture.Fill = selectBrush;
                btnSelectPicturePreview.Fill = selectBrush;


                // Starts every value box empty, matching the empty backing fields.
                tbNameValue.Text = "";
                tbCommandValue.Text = "";
                tbIconValue.Text = "";

                tbIconPreviewValue.Text = "";
                tbPreviewValue.Text = "";


                // One brush, parsed from the TextColor setting, is shared by every label set
                // below. ConvertFromString throws on an unparsable string, which ends setup
                // through the catch.
                SolidColorBrush fontColorBrush = new SolidColorBrush();
                fontColorBrush.Color = (Color)ColorConverter.ConvertFromString(m_PaletteWindow.GeneralSettings.TextColor);

                tbName.Foreground = fontColorBrush;
                tbCommand.Foreground = fontColorBrush;
                tbIcon.Foreground = fontColorBrush;
                tbIconPreview.Foreground = fontColorBrush;
                tbPreview.Foreground = fontColorBrush;

                S1.Foreground = fontColorBrush;
                S2.Foreground = fontColorBrush;
                S3.Foreground = fontColorBrush;
                S4.Foreground = fontColorBrush;
                S5.Foreground = fontColorBrush;


                SolidColorBrush paletteitemColorBrush = new SolidColorBrush();
                paletteitemColorBrush.Color = (Color)ColorConverter.ConvertFromString(m_PaletteWindow.GeneralSettings.PaletteItemBkgColor);

                rcBackground2.Fill = paletteitemColorBrush;


                SolidColorBrush colorBrush = new SolidColorBrush();
                colorBrush.Color = (Color)ColorConverter.ConvertFromString(m_PaletteWindow.GeneralSettings.BkgColor);

                rcBkgItemsColor.Fill = colorBrush;


                // With the preview display style and a preview resource DLL named, the image comes
                // from PreviewResourceDll; otherwise it comes from ResourceDll. A null result
                // leaves rcBkgItemsImage unfilled.
                BitmapImage bkgPicture = null;

                if (m_PaletteWindow.PaletteData.PaletteDisplayStyle == PaletteData.DisplayStyle.kIconRowsWithPreview && !string.IsNullOrEmpty(m_PaletteWindow.PaletteData.PreviewResourceDll))
                {
                    bkgPicture = m_PaletteWindow.BitmapUtils.GetImage(m_PaletteWindow.PaletteData.Image, m_PaletteWindow.PaletteData.PreviewResourceDll, true);
                }
                else
                {
                    bkgPicture = m_PaletteWindow.BitmapUtils.GetImage(m_PaletteWindow.PaletteData.Image, m_PaletteWindow.PaletteData.ResourceDll, true);
                }

                if (bkgPicture != null)
                {
                    rcBkgItemsImage.Fill = new ImageBrush(bkgPicture);
                }

                // Gradient runs from white to the palette background colour for the separator.
                RadialGradientBrush bkgBrush = new RadialGradientBrush(Colors.White, (Color)ColorConverter.ConvertFromString(m_PaletteWindow.GeneralSettings.BkgColor));

                eSeparator1.Fill = bkgBrush;
                eSeparator1.Opacity = m_PaletteWindow.GeneralSettings.PaletteItemOpacity;
                rcBkgItemsColor.Opacity = m_PaletteWindow.GeneralSettings.Opacity;
                rcBackground2.Opacity = m_PaletteWindow.GeneralSettings.PaletteItemOpacity;
                rcBkgItemsImage.Opacity = m_PaletteWindow.GeneralSettings.Opacity;

                S4.Visibility = Visibility.Collapsed;
                S5.Visibility = Visibility.Collapsed;

                // Preview rows stay only when the palette uses kIconRowsWithPreview and the entry
                // is not a category; otherwise they collapse and the window shrinks to 300.
                if (m_PaletteWindow.PaletteData.PaletteDisplayStyle != PaletteData.DisplayStyle.kIconRowsWithPreview || m_ItemType == HideButton.NewItemType.kCategory)
                {
                    // Auto sizing lets each row fit its content, so once its controls are
                    // collapsed the row takes no height.
                    this.PreviewRow1.Height = new GridLength(20, GridUnitType.Auto);
                    this.PreviewRow2.Height = new GridLength(20, GridUnitType.Auto);
                    this.PreviewRow3.Height = new GridLength(20, GridUnitType.Auto);
                    this.PreviewRow4.Height = new GridLength(20, GridUnitType.Auto);

                    eSeparator1.Visibility = Visibility.Collapsed;
                    tbIconPreview.Visibility = Visibility.Collapsed;
                    tbIconPreviewValue.Visibility = Visibility.Collapsed;
                    backgroundBtn3.Visibility = Visibility.Collapsed;
                    backgroundBtn4.Visibility = Visibility.Collapsed;
                    btnBrowseFolderPreview.Visibility = Visibility.Collapsed;
                    btnSelectPicturePreview.Visibility = Visibility.Collapsed;
                    tbPreview.Visibility = Visibility.Collapsed;
                    tbPreviewValue.Visibility = Visibility.Collapsed;
                    ScrollPreviewText.Visibility = Visibility.Collapsed;
                    this.Height = 300;
                }

                // A category always meets the condition above as well, so heights end as follows:
                // an item in preview style keeps the XAML height, any other item gets 300, and a
                // category gets 200.
                if (m_ItemType == HideButton.NewItemType.kCategory)
                {
                    S3.Visibility = Visibility.Collapsed;

                    this.CommandRow.Height = new GridLength(20, GridUnitType.Auto);

                    tbCommand.Visibility = Visibility.Collapsed;
                    tbCommandValue.Visibility = Visibility.Collapsed;
                    ScrollText.Visibility = Visibility.Collapsed;
                    this.Height = 200;
                }
            }
            catch (Exception )
            {
                
            }
        }

        /// <summary>
        /// Shared by both sample buttons and their backgrounds; the sender decides which picture
        /// receives the result. For sample index 3, the name becomes "Sample3.png" and the full
        /// path "Samples.Sample3.png".
        /// </summary>
        private void btnSelectPicture_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides this window while the picker, owned by it, is open.
                this.Hide();

                SamplePicturesWindow swin = new SamplePicturesWindow(m_PaletteWindow, m_PaletteWindow.DataPath);
                swin.Owner = this;

                if (swin.ShowDialog() == true)
                {
                    // btnSelectPicture or backgroundBtn2 mean the main picture; any other sender
                    // means the preview picture.
                    if (sender == btnSelectPicture || sender == backgroundBtn2)
                    {
                        m_sPicture = "Sample" + swin.CurrentSamplePicture.SampleImageIndex + ".png";
                        m_sPictureFullPath = "Samples.Sample" + swin.CurrentSamplePicture.SampleImageIndex + ".png";
                        tbIconValue.Text = m_sPicture;
                    }
                    else
                    {
                        m_sPicturePreview = "Sample" + swin.CurrentSamplePicture.SampleImageIndex + ".png";
                        m_sPicturePreviewFullPath = "Samples.Sample" + swin.CurrentSamplePicture.SampleImageIndex + ".png";
                        tbIconPreviewValue.Text = m_sPicturePreview;
                    }
                }

                this.ShowDialog();
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Lets the user pick one existing picture file. The full path goes to the field and only
        /// the file name to the box; cancelling changes nothing.
        /// </summary>
        private void btnBrowseFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "Pictures|*.png;*.jpg;*.jpeg;*.bmp";
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            openFileDialog.Multiselect = false;
            openFileDialog.CheckFileExists = true;

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // btnBrowseFolder or backgroundBtn1 mean the main picture, and anything else
                // targets the preview. m_sPicture is not set here; it follows only when SaveVals
                // runs for the icon box.
                if (sender == btnBrowseFolder || sender == backgroundBtn1)
                {
                    m_sPictureFullPath = openFileDialog.FileName;
                    tbIconValue.Text = Path.GetFileName(openFileDialog.FileName);
                }
                else
                {
                    m_sPicturePreviewFullPath = openFileDialog.FileName;
                    tbIconPreviewValue.Text = Path.GetFileName(openFileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// TextChanged, KeyDown on Tab or Enter, and LostFocus all call SaveVals, and running it
        /// again with the same text leaves the same state.
        /// </summary>
        private void tbValueGeneral_TextChanged(object sender, TextChangedEventArgs e)
        {
            SaveVals(sender);
        }

        private void tbValueGeneral_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Enter)
            {
                SaveVals(sender);
            }
        }

        private void tbValueGeneral_LostFocus(object sender, RoutedEventArgs e)
        {
            SaveVals(sender);
        }

        /// <summary>
        /// Copies the sending box into its field, then restores normal styling for every filled
        /// field. Styles only go back to normal here; a box turns red only in btnOk_Click, and
        /// emptying it again does not mark it.
        /// </summary>
        private void SaveVals(object sender)
        {
            if (sender == tbNameValue)
            {
                m_sName = tbNameValue.Text;
            }
            else if (sender == tbCommandValue)
            {
                // Drops only trailing line-feed characters, so a multi-line command keeps its
                // inner lines.
                m_sCommand = tbCommandValue.Text.TrimEnd('\n');
            }
            else if (sender == tbPreviewValue)
            {
                m_sDescription = tbPreviewValue.Text.TrimEnd('\n');
            }
            else if (sender == tbIconValue)
            {
                m_sPicture = tbIconValue.Text;
            }
            else if (sender == tbIconPreviewValue)
            {
                m_sPicturePreview = tbIconPreviewValue.Text;
            }

            if (!string.IsNullOrEmpty(m_sName))
                tbNameValue.Style = m_TextBoxStyle;

            if (!string.IsNullOrEmpty(m_sCommand))
                tbCommandValue.Style = m_TextBoxStyle;

            if (!string.IsNullOrEmpty(m_sDescription))
                tbPreviewValue.Style = m_TextBoxStyle;

            // Picture boxes get the grayed style rather than the plain one, matching the grayed
            // red variant btnOk_Click uses for them.
            if (!string.IsNullOrEmpty(m_sPicture))
                tbIconValue.Style = m_TextBoxStyleGrayed;

            if (!string.IsNullOrEmpty(m_sPicturePreview))
                tbIconPreviewValue.Style = m_TextBoxStyleGrayed;

        }

        /// <summary>
        /// Name and picture are required for every type, and items also need a command. For
        /// example, a category with name "A", picture "Sample3.png" and no command passes, while an
        /// item with the same values fails.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((m_ItemType != HideButton.NewItemType.kCategory && !string.IsNullOrEmpty(m_sName) && !string.IsNullOrEmpty(m_sCommand) && !string.IsNullOrEmpty(m_sPicture)) ||
                    (m_ItemType == HideButton.NewItemType.kCategory && !string.IsNullOrEmpty(m_sName) && !string.IsNullOrEmpty(m_sPicture)))
                {
                    // Under the preview display style, a missing preview picture gets a default
                    // file name in the preview full path, while the displayed name stays empty.
                    if (string.IsNullOrEmpty(m_sPicturePreview) && m_PaletteWindow.PaletteData.PaletteDisplayStyle == PaletteData.DisplayStyle.kIconRowsWithPreview)
                    {
                        m_sPicturePreviewFullPath = "StartPicture.gif";
                    }

                    // Makes ShowDialog return true to the caller, who then reads the properties.
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    // On failure the dialog stays open, shows the translated message and marks
                    // each empty required box red. The command box is marked even for a category,
                    // where it is collapsed.
                    string sMessage = "";
                    Translations.ReadPrompt(m_PaletteWindow.PromptsXML, "UXPalette_6", "All (*) must be completed!", ref sMessage);
                    System.Windows.MessageBox.Show(sMessage);

                    if (string.IsNullOrEmpty(m_sName))
                        tbNameValue.Style = m_TextBoxStyleRed;

                    if (string.IsNullOrEmpty(m_sCommand))
                        tbCommandValue.Style = m_TextBoxStyleRed;

                    if (string.IsNullOrEmpty(m_sPicture))
                        tbIconValue.Style = m_TextBoxStyleGrayedRed;
                }
            }
            catch (Exception )
            {
                
            }
        }

        /// <summary>
        /// Setting DialogResult throws when the window was not opened with ShowDialog, and the
        /// catch then also skips Close.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                this.Close();
            }
            catch (Exception )
            {
                
            }

        }

        /// <summary>
        /// DragMove needs the left button held, which this handler's event guarantees.
        /// </summary>
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Shifts the glyph 2 units up and left on hover; MouseLeave resets it.
        /// </summary>
        private void btnCloseDialog_MouseEnter(object sender, MouseEventArgs e)
        {
            btnCloseDialog.RenderTransform = new TranslateTransform(-2, -2);
        }

        private void btnCloseDialog_MouseLeave(object sender, MouseEventArgs e)
        {
            btnCloseDialog.RenderTransform = new TranslateTransform(0, 0);
        }

        private void btnCloseDialog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                this.Close();
            }
            catch (Exception )
            {
                
            }
        }

        /// <summary>
        /// Fits the title between its margins and the close glyph once actual sizes are known. For
        /// example, width 400, glyph 16, glyph left margin 4 and title margins 5 and 5 give 400 −
        /// 16 − 4 − 5 − 5 − 5 = 365.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tbTitle.Width = this.ActualWidth - btnCloseDialog.ActualWidth - btnCloseDialog.Margin.Left - tbTitle.Margin.Left - tbTitle.Margin.Right - 5;
        }

        /// <summary>
        /// Same hover shift for both browse buttons; any sender other than btnBrowseFolder moves
        /// the preview one.
        /// </summary>
        private void btnBrowseFolder_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender == btnBrowseFolder)
            {
                btnBrowseFolder.RenderTransform = new TranslateTransform(-2, -2);
            }
            else
            {
                btnBrowseFolderPreview.RenderTransform = new TranslateTransform(-2, -2);
            }
        }

        private void btnBrowseFolder_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender == btnBrowseFolder)
            {
                btnBrowseFolder.RenderTransform = new TranslateTransform(0, 0);
            }
            else
            {
                btnBrowseFolderPreview.RenderTransform = new TranslateTransform(0, 0);
            }
        }

        /// <summary>
        /// Same hover shift for both sample buttons; any sender other than btnSelectPicture moves
        /// the preview one.
        /// </summary>
        private void btnSelectPicture_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender == btnSelectPicture)
            {
                btnSelectPicture.RenderTransform = new TranslateTransform(-2, -2);
            }
            else
            {
                btnSelectPicturePreview.RenderTransform = new TranslateTransform(-2, -2);
            }
        }

        private void btnSelectPicture_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender == btnSelectPicture)
            {
                btnSelectPicture.RenderTransform = new TranslateTransform(0, 0);
            }
            else
            {
                btnSelectPicturePreview.RenderTransform = new TranslateTransform(0, 0);
            }
        }

        /// <summary>
        /// Escape, on key release, closes the dialog like Cancel.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                try
                {
                    this.DialogResult = false;
                    this.Close();
                }
                catch (Exception )
                {
                    
                }

            }
        }
    }
}
