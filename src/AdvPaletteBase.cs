/*
 * Hosts dockable palette windows for a native host over COM and routes commands back to that host.
 * The host sets a command proxy, an optional resource path and then calls Initialize with a parent
 * window, a data path and a registry path; Initialize reopens the palettes the registry marks as
 * visible. Palettes are created lazily by GetPalette and cached under lowercase names. Item states
 * set through SetItemState go to every cached palette and are also recorded, so each palette
 * created later receives them too. Most public methods swallow every exception, so failures show
 * up only as missing palettes or empty results.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

using System.Windows.Forms;

using Autodesk.AdvanceSteel.ASSettings;

namespace Advance.AdvPalette
{
    /// <summary>
    /// Callback contract the host implements; the manager sends commands through it and ignores the
    /// returned int.
    /// </summary>
    [GuidAttribute("3319AE80-3F09-4B29-B79F-ECF3690805A9")]
    [ComVisible(true)]
    public interface IAdvPaletteManagerProxy
    {
        int IssueCommand(string command);
        void IsCommandActive(out int isCommandActive);
    }

    /// <summary>
    /// Extended callback; IssueRevitCommand detects it with a type test and falls back to the base
    /// interface when the proxy lacks it.
    /// </summary>
    [GuidAttribute("B66EFB51-8A0C-4EE9-8980-01FCEB91D908")]
    [ComVisible(true)]
    public interface IAdvPaletteManagerProxy2 : IAdvPaletteManagerProxy
    {
        int IssueRevitCommand(string command, int nNoInputElem);
    }

    /// <summary>
    /// Version handshake exposed to the host before the manager is used.
    /// </summary>
    [GuidAttribute("3319AE80-3F09-4B29-B79F-ECF3690805AA")]
    [ComVisible(true)]
    public interface IAdvUXVersion
    {
        void IsVersionCompatible(int nVersion, out int nIsCompatible);
    }

    /// <summary>
    /// Contract the host calls into.
    /// </summary>
    [GuidAttribute("3319AE80-3F09-4B29-B79F-ECF3690805AB")]
    [ComVisible(true)]
    public interface IAdvPaletteManager : IAdvUXVersion
    {
        void SetPaletteManagerProxy(IAdvPaletteManagerProxy paletteManagerProxy);
        IAdvPaletteManagerProxy PaletteManagerProxy { get; }
        void IssueCommand(string command);
        void IssueRevitCommand(string command, int nNoInputElem);
        void Initialize(IntPtr hWnd, string dataPath, string regPath, bool bShowPalettes);
        void SetResourcePath(string strResourcePath);
        void SwitchPaletteOnOff(string strPaletteName);
        void GetJointsData(string runName, out string categoryName, out string name);
        void ShowPalette(string strPaletteName, bool bShow);
        void ShowPalette(string strPaletteName, bool bShow, bool bUpdateRegistry);
        void ShowPaletteInternal(string strPaletteName, bool bShow, bool bUpdateRegistry);
        void ShowPalettes(bool bShow);
        void SetItemState(string strId, int nState);
    }

    [GuidAttribute("3319AE80-3F09-4B29-B79F-ECF3690805A8")]
    [ComVisible(true)]
    public class AdvPaletteManager : IAdvPaletteManager, IAdvUXVersion
    {
        /// <summary>
        /// Pairs an item id with its last state. It is stored boxed in an ArrayList, so reads need
        /// a cast and updates must write a whole new value back.
        /// </summary>
        private struct ItemStateData
        {
            public string strId;
            public int nState;
        }

        private string m_strRegistryPath = "";
        private string m_strDataPath = "";
        private string m_strResourcePath = "";
        /// <summary>
        /// Given the same value as the data path in Initialize and passed separately to each new
        /// palette.
        /// </summary>
        private string m_strUserDataPath = "";
        private IntPtr m_HWNDParent = IntPtr.Zero;
        private IAdvPaletteManagerProxy m_PaletteManagerProxy = null;
        /// <summary>
        /// Keys are palette names lowered with ToLowerInvariant, so "Tools" and "TOOLS" share one
        /// palette.
        /// </summary>
        private Dictionary<string, AdvPalette> m_Palettes = new Dictionary<string, AdvPalette>();
        /// <summary>
        /// Holds at most one entry per id, in first-set order, replayed onto each newly created
        /// palette.
        /// </summary>
        private ArrayList m_ItemStates = new ArrayList();
        /// <summary>
        /// Names to reshow on ShowPalettes(true); filled by RestorePalettes and refilled by
        /// ShowPalettes(false).
        /// </summary>
        private ArrayList m_VisiblePalettes = new ArrayList();
        private int m_nCurrentVersion = 2;
        public void IsVersionCompatible(int nVersion, out int nIsCompatible)
        {
            nIsCompatible = 0;
            // Only an exact match counts: 2 gives 1, while 1 or 3 leave 0.
            if (nVersion == m_nCurrentVersion)
                nIsCompatible = 1;
        }
        public void SetPaletteManagerProxy(IAdvPaletteManagerProxy paletteManagerProxy)
        {
            m_PaletteManagerProxy = paletteManagerProxy;
        }
        public IAdvPaletteManagerProxy PaletteManagerProxy
        {
            get{ return m_PaletteManagerProxy; }
        }
        /// <summary>
        /// With no proxy set, the command is dropped silently; proxy exceptions are swallowed as
        /// well.
        /// </summary>
        public void IssueCommand(string command)
        {
            try
            {
                if (m_PaletteManagerProxy != null)
                {
                    m_PaletteManagerProxy.IssueCommand(command);
                }
            }
            catch (System.Exception)
            {
            }
        }
        public void IssueRevitCommand(string command, int nNoInputElem)
        {
            try
            {
                if (m_PaletteManagerProxy != null)
                {
                    // A proxy that is not IAdvPaletteManagerProxy2 gets the plain command, and
                    // nNoInputElem is lost.
                    if (m_PaletteManagerProxy is IAdvPaletteManagerProxy2 paletteManagerProxy2)
                    {
                        paletteManagerProxy2.IssueRevitCommand(command, nNoInputElem);
                    }
                    else
                    {
                        m_PaletteManagerProxy.IssueCommand(command);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Reopens palettes flagged IsVisible = 1, taking user entries in preference to
        /// machine-wide ones.
        /// </summary>
        private void RestorePalettes(bool bShowPalettes)
        {
            try
            {
                // Strips the hive prefix, e.g. "HKEY_CURRENT_USER\Software\X\" becomes
                // "Software\X\"; with no backslash IndexOf gives -1 and Substring(0) keeps the
                // whole string.
                string sKeyPath = m_strRegistryPath.Substring(1 + m_strRegistryPath.IndexOf("\\"));

                List<string> allChildKeyNamesCollUser = ASSettingsHandler.Instance.GetAllChildKeyNames("HKEY_CURRENT_USER\\" + sKeyPath, false);
                // If the user key has any child keys, the machine key is never read, even when no
                // user entry is visible.
                bool hKCU = allChildKeyNamesCollUser.Count > 0;
                foreach (string userPaletteName in allChildKeyNamesCollUser)
                {
                    // Child names are appended with no separator, so the registry path is expected
                    // to end with a backslash; this read uses the stored path's own hive.
                    object property = ASSettingsHandler.Instance.GetValue(m_strRegistryPath + userPaletteName, "IsVisible", null);

                    if (property != null)
                    {
                        int iVisible = -1;
                        // Missing or non-numeric values are skipped, and only the value 1 reopens
                        // a palette.
                        if (Int32.TryParse(property.ToString(), out iVisible) == true)
                        {
                            if (iVisible == 1)
                            {
                                // User entries are shown without writing the registry; machine
                                // entries below pass true instead.
                                ShowPaletteInternal(userPaletteName, bShowPalettes, false);
                                // Recorded even when bShowPalettes is false, so a later
                                // ShowPalettes(true) can show it.
                                m_VisiblePalettes.Add(userPaletteName);
                            }
                        }
                    }

                }
                if (!hKCU)
                {
                    List<string> allChildKeyNamesCollMachine = ASSettingsHandler.Instance.GetAllChildKeyNames("HKEY_LOCAL_MACHINE\\" + sKeyPath, false);
                    foreach (string machinePaletteName in allChildKeyNamesCollMachine)
                    {
                        object property = ASSettingsHandler.Instance.GetValue("HKEY_LOCAL_MACHINE\\" + sKeyPath + machinePaletteName, "IsVisible", null);

                        if (property != null)
                        {
                            int iVisible = -1;
                            if (Int32.TryParse(property.ToString(), out iVisible) == true)
                            {
                                if (iVisible == 1)
                                {
                                    ShowPaletteInternal(machinePaletteName, bShowPalettes, true);
                                    m_VisiblePalettes.Add(machinePaletteName);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Must run before the other calls: GetPalette returns null while the data or registry path
        /// is empty.
        /// </summary>
        public void Initialize(IntPtr hWnd, string dataPath, string regPath, bool bShowPalettes)
        {
            try
            {
                m_HWNDParent = hWnd;
                m_strDataPath = dataPath;
                m_strRegistryPath = regPath;

                m_strUserDataPath = dataPath;

                RestorePalettes(bShowPalettes);
            }
            catch (System.Exception)
            {
            }
        }
        public void SwitchPaletteOnOff(string strPaletteName)
        {
            try
            {
                AdvPalette advPalette = GetPalette(strPaletteName);

                if (advPalette != null)
                {
                    advPalette.SwitchPaletteOnOff();
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Always reads from the palette named "ConnectionVaultData"; both outputs stay empty when
        /// it cannot be obtained.
        /// </summary>
        public void GetJointsData(string runName, out string categoryName, out string name)
        {
            categoryName = "";
            name = "";
            try
            {
                AdvPalette advPalette = GetPalette("ConnectionVaultData");

                if (advPalette != null)
                {
                    advPalette.GetJointsData(runName, out categoryName, out name);
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// This overload always lets the palette update the registry.
        /// </summary>
        public void ShowPalette(string strPaletteName, bool bShow)
        {
            try
            {
                AdvPalette advPalette = GetPalette(strPaletteName);

                if (advPalette != null)
                {
                    advPalette.ShowPaletteWindow(bShow, true);
                }
            }
            catch (System.Exception)
            {
            }
        }
        public void ShowPalette(string strPaletteName, bool bShow, bool bUpdateRegistry)
        {
            try
            {
                AdvPalette advPalette = GetPalette(strPaletteName);

                if (advPalette != null)
                {
                    advPalette.ShowPaletteWindow(bShow, bUpdateRegistry);
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Same lookup as ShowPalette, but calls the palette's internal show routine, which
        /// RestorePalettes uses.
        /// </summary>
        public void ShowPaletteInternal(string strPaletteName, bool bShow, bool bUpdateRegistry)
        {
            try
            {
                AdvPalette advPalette = GetPalette(strPaletteName);

                if (advPalette != null)
                {
                    advPalette.ShowPaletteWindowInternal(bShow, bUpdateRegistry);
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Hiding remembers which palettes were visible and showing reopens exactly those, without
        /// touching the registry either way.
        /// </summary>
        public void ShowPalettes(bool bShow)
        {
            try
            {
                if (bShow == true)
                {
                    // The list is not cleared here, and GetPalette may create a palette that is
                    // not cached yet.
                    foreach (string paletteName in m_VisiblePalettes)
                    {
                        AdvPalette advPalette = GetPalette(paletteName);

                        if (advPalette != null)
                        {
                            advPalette.ShowPaletteWindow(bShow, false);
                        }

                    }
                }
                else
                {
                    // Replaced by a fresh snapshot so that only palettes visible at this moment
                    // come back on the next show.
                    m_VisiblePalettes.Clear();
                    foreach (KeyValuePair<string, AdvPalette> de in m_Palettes)
                    {
                        if (de.Value.IsVisible() == true)
                        {
                            m_VisiblePalettes.Add(de.Key);
                            de.Value.ShowPaletteWindow(bShow, false);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Returns the cached palette or creates, caches and seeds a new one. A null name throws
        /// inside the try and yields null.
        /// </summary>
        private AdvPalette GetPalette(string strPaletteName)
        {
            AdvPalette advPalette = null;
            try
            {
                if (string.IsNullOrEmpty(m_strDataPath) || string.IsNullOrEmpty(m_strRegistryPath))
                {
                    return advPalette;
                }

                // The lookup key is lowercased, so names differing only in case find the same
                // cached entry.
                m_Palettes.TryGetValue(strPaletteName.ToLowerInvariant(), out advPalette);
                if (advPalette == null)
                {
                    advPalette = new AdvPalette(m_strResourcePath);
                    // If creation returns false, the palette is still returned to the caller but
                    // not cached, so the next request tries to create it again.
                    if (advPalette.CreatePaletteWindow(m_HWNDParent, m_strDataPath, m_strUserDataPath, m_strRegistryPath, strPaletteName, this) == true)
                    {
                        m_Palettes.Add(strPaletteName.ToLowerInvariant(), advPalette);
                        // Newly cached palettes receive every recorded item state so they match
                        // palettes created earlier.
                        SetAllItemStates(strPaletteName);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return advPalette;
        }
        /// <summary>
        /// Replays recorded states in insertion order onto one cached palette; names not in the
        /// cache are ignored.
        /// </summary>
        internal void SetAllItemStates(string strPaletteName)
        {
            try
            {
                AdvPalette advPalette = null;
                m_Palettes.TryGetValue(strPaletteName.ToLowerInvariant(), out advPalette);
                if (advPalette != null)
                {
                    for (int i = 0; i < m_ItemStates.Count; i++)
                    {
                        ItemStateData itemStateData = (ItemStateData)m_ItemStates[i];
                        advPalette.SetItemState(itemStateData.strId, itemStateData.nState);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Applies the state to each cached palette, then records it for palettes created later.
        /// For example, ("A",1) then ("A",0) leaves a single entry with A = 0.
        /// </summary>
        public void SetItemState(string strId, int nState)
        {
            try
            {
                foreach (KeyValuePair<string, AdvPalette> de in m_Palettes)
                {
                    de.Value.SetItemState(strId, nState);
                }

                bool bFind = false;

                for (int i = 0; i < m_ItemStates.Count; i++)
                {
                    if (((ItemStateData)m_ItemStates[i]).strId == strId)
                    {
                        // A fresh struct is written back because changing the unboxed copy would
                        // not alter the stored value.
                        ItemStateData itemStateData;
                        itemStateData.strId = strId;
                        itemStateData.nState = nState;
                        m_ItemStates[i] = itemStateData;

                        bFind = true;
                        break;
                    }
                }

                if (!bFind)
                {
                    ItemStateData itemStateData;
                    itemStateData.strId = strId;
                    itemStateData.nState = nState;
                    m_ItemStates.Add(itemStateData);
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Read only when a palette is constructed, so palettes created earlier keep their old
        /// path.
        /// </summary>
        public void SetResourcePath(string strResourcePath)
        {
            m_strResourcePath = strResourcePath;
        }
    }
}
