using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;

namespace Advance.AdvPalette
{
    /// <summary>
    /// Resolves palette icons by name from image files, managed resource libraries, a native
    /// resource library or this assembly's own resources. It owns one native module handle, which
    /// is released on dispose or finalization.
    /// </summary>
    public class BitmapUtils : IDisposable
    {
        Dictionary<string, Assembly> m_ResourceAssemblyDict = new Dictionary<string, Assembly>();

        Dictionary<string, BitmapImage> m_Bitmaps = new Dictionary<string, BitmapImage>();
        string m_strResourcePath = "";
        string m_strAlternativeResourcePath = "";

        List<string> m_UnmanagedResources = new List<string>();
        IntPtr m_hMod = IntPtr.Zero;

        public BitmapUtils(string strResourcePath, string strAlternativeResourcePath)
        {
            m_strResourcePath = strResourcePath;
            m_strAlternativeResourcePath = strAlternativeResourcePath;
        }

        ~BitmapUtils()
        {
            Dispose(false);
        }

        public string ResourcePath
        {
            get { return m_strResourcePath; }
            set { m_strResourcePath = value; }
        }

        public string AlternativeResourcePath
        {
            get { return m_strAlternativeResourcePath; }
            set { m_strAlternativeResourcePath = value; }
        }

        private Assembly GetResourceAssembly(string resourceDllName)
        {
            // A name already opened as a native library is never retried as a managed assembly.
            if (m_UnmanagedResources.Contains(resourceDllName))
                return null;

            Assembly resourceAssembly = null;


            try
            {
                if (!string.IsNullOrEmpty(resourceDllName))
                {
                    if (!m_ResourceAssemblyDict.TryGetValue(resourceDllName, out resourceAssembly))
                    {
                        // ResourcePath is prefixed without a separator, so it must end in one.
                        string fileName = ResourcePath + resourceDllName;
                        if (File.Exists(fileName))
                            resourceAssembly = Autodesk.AdvanceSteel.ASAssemblyLocator.LoadFromAssemblyPath(fileName);
                        else if (!string.IsNullOrEmpty(AlternativeResourcePath))
                        {
                            fileName = AlternativeResourcePath + resourceDllName;
                            if (File.Exists(fileName))
                                resourceAssembly = Autodesk.AdvanceSteel.ASAssemblyLocator.LoadFromAssemblyPath(fileName);
                        }

                        if (resourceAssembly == null)
                        {
                            // The default path for the palette (when fired from AdvanceCustomizer) is ".../Autodesk/Advance Steel XXXX/Plugins/Common/UIStyleLibrarys/"
                            // But the application AdvPalette.exe is fetched to ".../Autodesk/Advance Steel XXXX/Plugins/Common/AdvancePalette" by default.
                            // So the image paths can't be found. To fix this, the location of the graphic ressources may be the executable folder.

                            string assemblyFolderFile = System.Reflection.Assembly.GetExecutingAssembly().Location;
                            assemblyFolderFile = System.IO.Path.GetDirectoryName(assemblyFolderFile);
                            // GetDirectoryName returns no trailing separator, so one is added
                            // before the file name.
                            if (!assemblyFolderFile.EndsWith("\\"))
                                assemblyFolderFile += "\\";

                            assemblyFolderFile += resourceDllName;
                            if (File.Exists(assemblyFolderFile))
                                resourceAssembly = Autodesk.AdvanceSteel.ASAssemblyLocator.LoadFromAssemblyPath(assemblyFolderFile);
                        }

                        // A failed load is stored as null, so a missing or unloadable library is
                        // probed only once.
                        m_ResourceAssemblyDict.Add(resourceDllName, resourceAssembly);
                    }
                }


            }
            catch (Exception)
            {
            }
            return resourceAssembly;
        }

        public BitmapImage GetImage(string image, string resourceDllName, bool bMakeBmpTransparent = true)
        {
            BitmapImage img = null;

            // First step: is the image path relative or absolute?
            if (File.Exists(image)) // Absolute path, or relative to the current directory
            {
                img = new BitmapImage(new Uri(Path.GetFullPath(image), UriKind.Absolute));
                // A frozen image can be used from threads other than the one that created it.
                img.Freeze();
            }
            else if (image.StartsWith("Samples.")) // Files from Samples library should be also taken into account.
            {
                img = GetImageFromAppResources(image);
            }

            // Images found as files or in the application resources return here and are never put
            // in the cache.
            if (img != null)
                return img;

            // Second step: search the image in the different assemblies:

            // The cache is keyed by library names and image name, as one image name may stand in
            // several libraries.
            string cacheKey = resourceDllName + "|" + image;
            foreach (string dllName in resourceDllName.Split(new[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each name in resourceDllName, split on commas and spaces, is tried in turn. An
                // exception skips only that name.
                try
                {
                    // Cached entries include fallback results, so an image that once fell through
                    // to the placeholder keeps it.
                    if (!m_Bitmaps.TryGetValue(cacheKey, out img))
                    {
                        if (!string.IsNullOrEmpty(dllName))
                        {
                            Assembly resourceAssembly = GetResourceAssembly(dllName);
                            if (resourceAssembly != null)
                            {
                                // WPF allows accessing embed ressources more simple than GDI+
                                // In .NET Core, who provides a Samples.Resources in Advance Steel 2024, there is a dot in ScopeName string and the image is located in {AssPath}.Resources.{ImageName}
                                string baseName = resourceAssembly.ManifestModule.ScopeName;
                                // Drops the four-character extension of the module name. For
                                // example, "Foo.dll" and "icon.png" give "Foo.icon.png".
                                string imageFullName = baseName.Substring(0, baseName.Length - 4) + "." + image;
                                Stream stream = resourceAssembly.GetManifestResourceStream(imageFullName);

                                if (stream == null)
                                {
                                    // The second naming layout puts the image under a Resources
                                    // folder, as in "Foo.Resources.icon.png".
                                    imageFullName = baseName.Substring(0, baseName.Length - 4) + ".Resources." + image;
                                    stream = resourceAssembly.GetManifestResourceStream(imageFullName);
                                }

                                if (stream != null)
                                {
                                    img = new BitmapImage();
                                    img.BeginInit();
                                    // OnLoad decodes the whole stream during EndInit, so the
                                    // stream can be disposed right after.
                                    img.CacheOption = BitmapCacheOption.OnLoad;
                                    img.StreamSource = stream;
                                    img.EndInit();
                                    img.StreamSource.Dispose();
                                    img.Freeze(); // Helps to solve issue #120
                                }
                            }
                            else
                            {
                                try
                                {
                                    System.Drawing.Bitmap bmp;

                                    string dllPath = dllName;
                                    if (File.Exists(ResourcePath + dllName))
                                        dllPath = ResourcePath + dllName;
                                    else if (!string.IsNullOrEmpty(AlternativeResourcePath) && File.Exists(AlternativeResourcePath + dllName))
                                        dllPath = AlternativeResourcePath + dllName;

                                    // Only the first native library that loads is kept. Every
                                    // later native lookup reads from that same handle.
                                    if (m_hMod == IntPtr.Zero)
                                    {
                                        m_hMod = NativeMethods.LoadLibraryEx(dllPath, IntPtr.Zero, 64u);
                                        if (m_hMod != IntPtr.Zero)
                                            m_UnmanagedResources.Add(dllName);
                                    }

                                    // Native resources are named without extension, so "icon.bmp"
                                    // is looked up as "icon". With no module loaded this throws
                                    // and the inner catch leaves img null.
                                    bmp = System.Drawing.Bitmap.FromResource(m_hMod, Path.GetFileNameWithoutExtension(image));
                                    // Light grey (192, 192, 192) pixels become transparent.
                                    if (bMakeBmpTransparent)
                                        bmp.MakeTransparent(System.Drawing.Color.FromArgb(192, 192, 192));

                                    // Convert System.drawing.bitmap to BitmapImage
                                    img = new BitmapImage();

                                    // The bitmap's memory allocation is decoupled from the image's memory allocation using a seekable stream (MemoryStream is used here).
                                    MemoryStream ms = new MemoryStream();
                                    // PNG keeps the alpha channel that MakeTransparent produced.
                                    bmp.Save(ms, ImageFormat.Png);
                                    img.BeginInit();
                                    // Save leaves the position at the end, and the decoder reads
                                    // from the current position.
                                    ms.Seek(0, SeekOrigin.Begin);
                                    // OnLoad decodes the whole stream during EndInit, so the
                                    // stream can be disposed right after.
                                    img.CacheOption = BitmapCacheOption.OnLoad;
                                    img.StreamSource = ms;
                                    // Set the decode size to the size of the bitmap
                                    img.DecodePixelHeight = bmp.Height;
                                    img.DecodePixelWidth = bmp.Width;
                                    img.EndInit();
                                    img.StreamSource.Dispose(); // in case StreamSource is disposable

                                    img.Freeze();

                                    bmp.Dispose();
                                }
                                catch (Exception)
                                {
                                }
                            }

                        }



                    }
                }
                catch (Exception)
                {
                }

                // The first library that yields an image ends the search.
                if (img != null)
                    break;
            }


            // Third Step: The image could be located relative to the Advance Palette path or inside the Advance Palette directory.
            if (img == null)
                img = GetImageRelativeToXML(image);

            if (!m_Bitmaps.ContainsKey(cacheKey))
                m_Bitmaps.Add(cacheKey, img);

            return img;
        }

        private BitmapImage GetImageRelativeToXML(string image)
        {
            BitmapImage img = null;
            try
            {
                string fileName = ResourcePath + image;
                if (File.Exists(fileName))
                {
                    img = new BitmapImage(new Uri(fileName, UriKind.Absolute));
                    img.Freeze(); // Helps to solve issue #120
                }
                else
                {
                    // When AlternativeResourcePath is empty, this checks the bare image name.
                    fileName = AlternativeResourcePath + image;
                    if (File.Exists(fileName))
                    {
                        img = new BitmapImage(new Uri(fileName, UriKind.Absolute));
                        img.Freeze(); // Helps to solve issue #120
                    }
                    else
                    {
                        // Missing images get a placeholder from this assembly's resources.
                        img = GetImageFromAppResources("Dummy.png");
                    }
                }
            }
            catch (Exception)
            {
            }

            return img;

        }

        /// <summary>
        /// Looks up "Advance.AdvPalette.Resources." plus the name, so "Samples.x.png" becomes
        /// "Advance.AdvPalette.Resources.Samples.x.png". It returns null when there is no such resource.
        /// </summary>
        public static BitmapImage GetImageFromAppResources(string image)
        {
            BitmapImage img = new BitmapImage();
            try
            {
                img.BeginInit();
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.StreamSource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Advance.AdvPalette.Resources." + image);
                img.EndInit();
                img.StreamSource.Dispose(); // in case StreamSource is disposable

                img.Freeze(); // Helps to solve issue #120
            }
            catch (Exception)
            {
                img = null;
            }

            return img;
        }

        /// <summary>
        /// The native handle is freed whether disposing or finalizing, because it is unmanaged.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_hMod != IntPtr.Zero)
                NativeMethods.FreeLibrary(m_hMod);

        }

        public void Dispose()
        {
            // Call object-specific cleanup routine
            Dispose(true);
            // Make sure destructor is not called

            GC.SuppressFinalize(this);
        }

    }
}
