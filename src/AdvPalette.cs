/*
 * Wraps a WPF PaletteWindow hosted inside a native parent window and keeps its layout and state in
 * ASSettingsHandler under one settings path per palette. CreatePaletteWindow must run first: it
 * builds that path, stores the manager, creates the window only when the palette's XML data file
 * exists, and restores the saved layout through InitializeLocation and SetLocationInfo. The show,
 * hide and toggle methods move their work onto the window's dispatcher thread when called from
 * another thread, and record an "IsVisible" value. The Save and Read methods persist location,
 * auto-hide, minimize and magnetization values, and command requests are passed to the palette
 * manager. Many methods swallow exceptions and do nothing while no window exists.
 */
using System.Windows;
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Interop;
using Autodesk.AdvanceSteel.ASSettings;

namespace Advance.AdvPalette
{
    /// <summary>
    /// Owns the PaletteWindow it creates and disposes it. It does not dispose the palette manager,
    /// which is passed in from outside.
    /// </summary>
    public class AdvPalette : IDisposable
    {
        /// <summary>
        /// Set by CreatePaletteWindow and null before that, so IssueCommand, IssueRevitCommand and
        /// IsCommandActive do nothing until then.
        /// </summary>
        private AdvPaletteManager m_PaletteManager;
        /// <summary>
        /// Null until CreatePaletteWindow finds the palette's XML file, and most members check it
        /// before touching the window.
        /// </summary>
        private PaletteWindow m_PW;
        /// <summary>
        /// Key under which every setting of this palette is read and written. It stays empty until
        /// CreatePaletteWindow builds it.
        /// </summary>
        private string m_strRegistryPath = "";
        /// <summary>
        /// Passed to the PaletteWindow constructor, and empty when the parameterless constructor is
        /// used.
        /// </summary>
        private string m_strResourcePath = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public AdvPalette()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AdvPalette(string strResourcePath)
        {
            this.m_strResourcePath = strResourcePath;
        }

        /// <summary>
        /// Sidebar with
        /// </summary>
        public double SideBarWidth { get; set; }

        /// <summary>
        /// Sidebare visibility
        /// </summary>
        public bool SideBarVisible { get; set; }

        /// <summary>
        /// Palette manager
        /// </summary>
        public AdvPaletteManager PaletteManager
        {
            // Returns null until CreatePaletteWindow has stored a manager.
            get { return m_PaletteManager; }
        }

        /// <summary>
        /// Create palette
        /// </summary>
        public bool CreatePaletteWindow(IntPtr hwndParent, string paletteDataPath, string strUserDataPath, string strRegPath, string strPaletteName, AdvPaletteManager paletteManager)
        {
            // Stays false when the XML file is missing or any step throws, and becomes true only
            // after the window exists and its location is restored.
            bool bResult = false;

            try
            {
                // Plain string concatenation, so strRegPath must already end with its separator.
                m_strRegistryPath = strRegPath + strPaletteName;
                // Stored before the file check, so the manager is kept even when no window is
                // created.
                m_PaletteManager = paletteManager;
                // The data path is also joined without a separator, so paletteDataPath must end
                // with one.
                if (File.Exists(paletteDataPath + strPaletteName + ".xml") == true)
                {
                    m_PW = new PaletteWindow(paletteDataPath, strUserDataPath, m_strResourcePath, strPaletteName, this);
                    m_PW.HwndParent = hwndParent;

                    // Making the native parent the owner of the WPF window keeps the palette tied
                    // to that window under normal Win32 ownership rules.
                    var wih = new WindowInteropHelper(m_PW);
                    wih.Owner = hwndParent;

                    // Must follow the window assignment, because InitializeLocation reads m_PW
                    // without a null check.
                    InitializeLocation();
                    bResult = true;

                }

            }
            catch (Exception)
            { }
            return bResult;
        }

        /// <summary>
        /// Initializes location
        /// </summary>
        private void InitializeLocation()
        {
            // A value of -1 marks a bound that was never stored, and SetLocationInfo ignores any
            // value of 0 or less, so the window keeps its own size and position.
            int top = -1, bottom = -1, left = -1, right = -1, sidebarwidth = -1, sidebarvisible = 0, autohide = 0, minimize = 0;

            //read sidebar visibility
            if (m_PW.HasSideBar == true)
                sidebarvisible = 1;

            // Int32.TryParse writes 0 to its out argument on failure, so an unparsable stored
            // value turns the -1 default into 0, which is still ignored as a bound but hides the
            // sidebar.
            var val = ASSettingsHandler.Instance.GetValue(m_strRegistryPath, "Left");
            if (val != null)
                Int32.TryParse(val.ToString(), out left);

            val = ASSettingsHandler.Instance.GetValue(m_strRegistryPath, "Top");
            if (val != null)
                Int32.TryParse(val.ToString(), out top);

            val = ASSettingsHandler.Instance.GetValue(m_strRegistryPath, "Right");
            if (val != null)
                Int32.TryParse(val.ToString(), out right);

            val = ASSettingsHandler.Instance.GetValue(m_strRegistryPath, "Bottom");
            if (val != null)
                Int32.TryParse(val.ToString(), out bottom);

            val = ASSettingsHandler.Instance.GetValue(m_strRegistryPath, "SideBarWidth");
            if (val != null)
                Int32.TryParse(val.ToString(), out sidebarwidth);

            val = ASSettingsHandler.Instance.GetValue(m_strRegistryPath, "SideBarVisible");
            if (val != null)
                Int32.TryParse(val.ToString(), out sidebarvisible);

            val = ASSettingsHandler.Instance.GetValue(m_strRegistryPath, "AutoHide");
            // AutoHide on the window is assigned only when a value is stored, so otherwise the
            // window keeps its own default.
            if (val != null)
            { 
                Int32.TryParse(val.ToString(), out autohide);
                m_PW.AutoHide = autohide == 0 ? false : true;
            }

            // When auto-hide is on, the stored Minimize value is not read and the palette always
            // starts minimized.
            if (autohide == 0)
            {
                val = ASSettingsHandler.Instance.GetValue(m_strRegistryPath, "Minimize");
                if (val != null)
                    Int32.TryParse(val.ToString(), out minimize);
            }
            else
                minimize = 1;

            m_PW.IsMinimized = (minimize == 0) ? false : true;

            // A sidebar width of -1 makes SetLocationInfo skip the sidebar layout.
            SetLocationInfo(top, bottom, left, right, sidebarwidth, sidebarvisible);
        }


        /// <summary>
        /// Shows/hides palette and updated registry. This way it is possible to close palette when ADS is closed incorectly and open it next time
        /// when ADS is opened. Otherwise, if registry is not updated, palette will remain closed.
        /// </summary>
        /// <param name="bShow"> true/hide</param>
        /// <param name="bUpdateRegistry"> if true, registry is updated. Otherwise not updated.</param>
        public void ShowPaletteWindow(bool bShow, bool bUpdateRegistry)
        {
            try
            {
                if (m_PW != null)
                {
                    // WPF objects may only be touched on their dispatcher thread. From another
                    // thread, Invoke runs the same steps there and blocks until they finish.
                    if (m_PW.Dispatcher.CheckAccess())
                    {
                        if (bShow)
                        {
                            // The first showing goes through Show(). After HasLoaded is true, only
                            // Visibility is switched.
                            if (m_PW.HasLoaded == false)
                                m_PW.Show();
                            else
                                m_PW.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            m_PW.Visibility = System.Windows.Visibility.Hidden;

                            // MagnetDetach runs only when the caller asks for the registry to be
                            // updated.
                            if(bUpdateRegistry)
                                m_PW.MagnetDetach();
                        }

                    }
                    else
                    {
                        m_PW.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, () =>
                        {
                            if (bShow)
                            {
                                if (m_PW.HasLoaded == false)
                                    m_PW.Show();
                                else
                                    m_PW.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                m_PW.Visibility = System.Windows.Visibility.Hidden;

                                if (bUpdateRegistry)
                                    m_PW.MagnetDetach();
                            }

                        });

                    }

                    
                    // Runs after the synchronous Invoke has returned, so the stored value (1
                    // shown, 0 hidden) follows the visibility change.
                    if(bUpdateRegistry)
                        ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "IsVisible", (bShow == true) ? 1 : 0);

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Toggle visibility and update registry.
        /// </summary>
        public void SwitchPaletteOnOff()
        {
            try
            {
                if (m_PW != null)
                {
                    if (m_PW.Dispatcher.CheckAccess())
                    {

                        // Any state other than Visible, including Collapsed, counts as hidden and
                        // leads to showing.
                        bool bShow = m_PW.Visibility == System.Windows.Visibility.Visible ? false : true;

                        if (bShow)
                        {
                            if (m_PW.HasLoaded == false)
                                m_PW.Show();
                            else
                                m_PW.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            m_PW.Visibility = System.Windows.Visibility.Hidden;
                            // Unlike ShowPaletteWindow, a toggle always detaches on hiding and
                            // always writes IsVisible.
                            m_PW.MagnetDetach();
                        }

                        ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "IsVisible", (bShow == true) ? 1 : 0);

                    }
                    else
                    {
                        m_PW.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, () =>
                        {
                            bool bShow = m_PW.Visibility == System.Windows.Visibility.Visible ? false : true;

                            if (bShow)
                            {
                                if (m_PW.HasLoaded == false)
                                    m_PW.Show();
                                else
                                    m_PW.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                m_PW.Visibility = System.Windows.Visibility.Hidden;
                                m_PW.MagnetDetach();
                            }

                            ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "IsVisible", (bShow == true) ? 1 : 0);

                        });

                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same steps as ShowPaletteWindow without dispatcher marshalling. The caller must already
        /// be on the window's thread, because a cross-thread access exception would be swallowed by
        /// the catch below.
        /// </summary>
        public void ShowPaletteWindowInternal(bool bShow, bool bUpdateRegistry)
        {
            try
            {
                if (m_PW != null)
                {
                    if (bShow)
                    {
                        if (m_PW.HasLoaded == false)
                            m_PW.Show();
                        else
                            m_PW.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        m_PW.Visibility = System.Windows.Visibility.Hidden;

                        if (bUpdateRegistry)
                            m_PW.MagnetDetach();
                    }


                    if (bUpdateRegistry)
                        ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "IsVisible", (bShow == true) ? 1 : 0);


                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Reads m_PW directly, so it needs a window created by CreatePaletteWindow.
        /// </summary>
        public bool IsVisible()
        {
            return m_PW.Visibility == System.Windows.Visibility.Visible;
        }


        /// <summary>
        /// Gets joints data. Used for AstM4CrConByVB_ function.
        /// </summary>
        /// <param name="runName">Unique command name.</param>
        /// <param name="categoryName">Category name name that contains command.</param>
        /// <param name="name">Command description.</param>
        public bool GetJointsData(string runName, out string categoryName, out string name)
        {
            bool bResult = false;

            categoryName = "";
            name = "";
            // Builds the full command text and lowercases it so the comparison ignores case. For
            // example, runName "X1" becomes "^c^c_astm4crconbyvb_ x1".
            runName = "^C^C_AstM4CrConByVb_ " + runName;
            runName = runName.ToLower();

            if (m_PW != null)
            {
                try
                {
                    // The counter skips only the first category, and only when FavoritesCategoryId
                    // is 0. After the increment it is never 0 again, and a nonzero id skips
                    // nothing.
                    int nIndex = m_PW.PaletteData.FavoritesCategoryId;

                    foreach (PaletteCategory pc in m_PW.CurrentCategories)
                    {
                        if (nIndex == 0)
                        {
                            nIndex++;
                            continue;
                        }

                        foreach (PaletteItem pi in pc.Items)
                        {
                            // Each item's command is lowercased too. An exception here, such as a
                            // null command, is caught and the method returns false.
                            if (pi.Command.ToLower() == runName)
                            {
                                name = pi.Description;
                                categoryName = pc.Name;
                                bResult = true;
                                // Stops at the first match, and the check after the inner loop
                                // then leaves the outer loop.
                                break;
                            }
                        }

                        if (bResult == true)
                            break;

                    }
                }
                catch (Exception)
                {
                }

            }

            return bResult;
        }



        /// <summary>
        /// SetLocationInfo
        /// Uses top and bottom so that is chosen value that is within limits
        /// </summary>
        /// <param name="sideBar">1 visible, otherwise not visible</param>
        public void SetLocationInfo(int top, int bottom, int left, int right, int sideBarWidth, int sideBar)
        {
            try
            {
                // The virtual screen spans all monitors, so a palette saved on a second monitor
                // stays within range.
                double screenWidth = System.Windows.SystemParameters.VirtualScreenWidth;
                double screenHeight = System.Windows.SystemParameters.VirtualScreenHeight;

                if (m_PW != null)
                {
                    // Top is applied only when it is positive and both bounds fit the screen
                    // height. Height is applied only when it exceeds MinHeight. For example, top
                    // 100, bottom 700, screen 1080 and MinHeight 200 give Top 100 and Height 600,
                    // while bottom -1 moves the window without resizing it.
                    if(top > 0 && top <= screenHeight && bottom <= screenHeight)
                    {
                        m_PW.Top = top;
                        if (bottom > 0 && (bottom- top) > m_PW.MinHeight)
                            m_PW.Height = bottom - top;
                    }

                    // Horizontal bounds follow the same rule against the screen width and
                    // MinWidth.
                    if (left > 0 && left <= screenWidth && right <= screenWidth)
                    {
                        m_PW.Left = left;
                        if (right > 0 && (right - left) > m_PW.MinWidth)
                            m_PW.Width = right - left;
                    }

                    // Both properties are recorded even when the window has no sidebar or the
                    // bounds were rejected.
                    SideBarWidth = sideBarWidth;
                    SideBarVisible = sideBar == 1 ? true : false;
                    // A sidebar width of 0 or less, including the -1 default, leaves the grid
                    // unchanged.
                    if (m_PW.HasSideBar == true && m_PW.SideBar != null && sideBarWidth > 0)
                    {
                        if (sideBar == 1)
                        {
                            // Uses the raw left and right arguments even when they were not
                            // applied above. For example, left 100, right 500 and width 120 give a
                            // main grid of 280, a star-sized left column and a fixed right column
                            // of 120.
                            m_PW.MainGrid.Width = right - left - sideBarWidth;
                            m_PW.cdLeftColumn.Width = new GridLength(right - left - sideBarWidth, GridUnitType.Star);
                            m_PW.cdRightColumn.Width = new GridLength(sideBarWidth);
                        }
                        else
                        {
                            m_PW.MainGrid.Width = right - left;
                        }
                    }
                }
            }
            catch(Exception)
            { }
        }


        /// <summary>
        /// Save location data so that it is possible to position palette according to these information if palette is opened again.
        /// </summary>
        /// <param name="sideBar">1 visible, otherwise not visible</param>
        public void SaveLocationInfo(int top, int bottom, int left, int right, int sideBarWidth, int sideBar)
        {
            // Key names must match the ones InitializeLocation reads, or the saved layout is lost
            // on the next CreatePaletteWindow.
            ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "Left", left);
            ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "Top", top);
            ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "Bottom", bottom);
            ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "Right", right);
            ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "SideBarWidth", sideBarWidth);
            ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "SideBarVisible", sideBar);
        }

        /// <summary>
        /// Any nonzero value makes the next InitializeLocation set AutoHide and start the palette
        /// minimized.
        /// </summary>
        public void SaveAutoHideInfo(int autohide)
        {
            ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "AutoHide", autohide);
        }

        /// <summary>
        /// Stored under the same settings path and read back by ReadMagnetizationInfo.
        /// </summary>
        public void SaveMagnetizationInfo(string parentId, string childId)
        {
            ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "ParentId", parentId);
            ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "ChildId", childId);
        }

        public void ReadMagnetizationInfo(out string parentId, out string childId)
        {
            // Each value stays an empty string when nothing is stored.
            parentId = "";
            childId = "";

            var val = ASSettingsHandler.Instance.GetValue(m_strRegistryPath, "ParentId");
            if (val != null)
                parentId = val.ToString();

            val = ASSettingsHandler.Instance.GetValue(m_strRegistryPath, "ChildId");
            if (val != null)
                childId = val.ToString();

        }

        /// <summary>
        /// Ignored on load while a nonzero AutoHide value is stored.
        /// </summary>
        public void SaveMinimizeInfo(int minimize)
        {
            ASSettingsHandler.Instance.SetValue(m_strRegistryPath, "Minimize", minimize);
        }




        /// <summary>
        /// Sets item state
        /// 0 - enabled
        /// 1 - disabled
        /// 2 - greyed out
        /// </summary>
        /// <param name="strId">Command unique id</param>
        /// <param name="nState">state</param>
        public void SetItemState(string strId, int nState)
        {
            // Runs synchronously on the window's dispatcher thread, and does nothing before a
            // window exists.
            try
            {
                if (m_PW != null)
                {
                    if (m_PW.Dispatcher.CheckAccess())
                    {
                        m_PW.SetItemState(strId, nState);

                    }
                    else
                    {
                        m_PW.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, () =>
                        {
                            m_PW.SetItemState(strId, nState);

                        });

                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Does nothing when no manager has been set by CreatePaletteWindow.
        /// </summary>
        public void IssueCommand(string command)
        {
            if (m_PaletteManager != null)
            {
                m_PaletteManager.IssueCommand(command);
            }
        }

        /// <summary>
        /// Forwards the command and its input element count to the manager, and does nothing
        /// without one.
        /// </summary>
        public void IssueRevitCommand(string command, int nNoInputElem)
        {
            if (m_PaletteManager != null)
            {
                 m_PaletteManager.IssueRevitCommand(command, nNoInputElem);
            }
        }


        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Disposes only the window. The manager passed to CreatePaletteWindow is left to its
            // owner.
            if (disposing)
            {
               if(m_PW != null)
                    m_PW.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Gets status. Whether a function is called from menu or from palette.
        /// If called from menu - functions needs to hide previous palette and show new one.
        /// If called from palette - the same palette must remain visible after function ends.
        /// </summary>
        /// <param name="isCommandActive">0 - from menu, otherwise from palette.</param>
        internal void IsCommandActive(out int isCommandActive)
        {
            // Stays 0 when no manager is attached.
            isCommandActive = 0;
            if (m_PaletteManager != null)
            {
                m_PaletteManager.PaletteManagerProxy.IsCommandActive(out isCommandActive);                
            }
        }
    }
}
