/*
 * Builds a dialog that lists every embedded manifest resource whose name is the sample prefix
 * followed by an integer, showing one clickable 32x32 image per index. Its title comes from the
 * palette's prompts file, falling back to "Samples", and its background comes from the palette's
 * general settings. A left click stores the clicked image in CurrentSamplePicture and sets
 * DialogResult to true, which closes a window opened with ShowDialog.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Advance.AdvTranslations;

namespace Advance.AdvPalette
{
    /// <summary>
    /// Interaction logic for SamplePicturesWindow.xaml: shows the sample pictures embedded in
    /// this library; a click picks one and closes the window with true.
    /// </summary>
    public partial class SamplePicturesWindow : Window
    {
        /// <summary>
        /// Only resources starting with this exact text are considered; the rest of the name,
        /// without its extension, must parse as an integer.
        /// </summary>
        private const string kSamplePrefix = "Advance.AdvPalette.Resources.Samples.Sample";

        public SamplePicturesWindow(PaletteWindow pw, string dataPath)
        {
            InitializeComponent();

            string sPrompt = "";
            // The prompts file must be added before ReadPrompt, which finds prompts under the file
            // name without extension, here pw.PromptsXML. A missing file is skipped, so the title
            // becomes "Samples".
            Translations.AddResource(dataPath + Path.DirectorySeparatorChar + pw.PromptsXML + ".xml");
            Translations.ReadPrompt(pw.PromptsXML, "UXPalette_8", "Samples", ref sPrompt);
            Title = sPrompt;
            // A BkgColor string that ColorConverter cannot parse makes the constructor throw.
            Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(pw.GeneralSettings.BkgColor));

            // "Advance.AdvPalette.Resources.Samples.Sample3.png" is sample 3.
            foreach (string name in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                int nIndex;
                // For "...Sample12.png", Substring gives "12.png" and the extension is dropped,
                // leaving 12. "...SampleA.png" fails TryParse and is skipped. Images appear in the
                // order the assembly lists its resources, not in index order.
                if (name.StartsWith(kSamplePrefix) && int.TryParse(Path.GetFileNameWithoutExtension(name.Substring(kSamplePrefix.Length)), out nIndex))
                {
                    // The picture rebuilds its resource name from the parsed index, so a resource
                    // named "Sample03.png" would be parsed as 3 but looked up as "Sample3.png".
                    SamplePicture sample = new SamplePicture(nIndex);
                    sample.MouseLeftButtonDown += Sample_MouseLeftButtonDown;
                    wpSamples.Children.Add(sample);
                }
            }
        }

        /// <summary>
        /// Null until a sample is clicked; only the click handler sets it.
        /// </summary>
        public SamplePicture CurrentSamplePicture { get; private set; }

        private void Sample_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CurrentSamplePicture = (SamplePicture)sender;
            // Setting DialogResult closes the window, and WPF throws if the window was not shown
            // with ShowDialog.
            DialogResult = true;
        }
    }

    /// <summary>
    /// One embedded sample picture, "Samples.Sample&lt;SampleImageIndex&gt;.png".
    /// </summary>
    public class SamplePicture : Image
    {
        public SamplePicture(int nIndex)
        {
            SampleImageIndex = nIndex;
            Source = BitmapUtils.GetImageFromAppResources("Samples.Sample" + nIndex + ".png");
            // The size is fixed at 32x32 whatever the bitmap's own size.
            Width = 32;
            Height = 32;
            Margin = new Thickness(4);
            Cursor = Cursors.Hand;
        }

        public int SampleImageIndex { get; private set; }
    }
}
