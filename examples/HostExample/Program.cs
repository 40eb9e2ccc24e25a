using System;
using System.IO;
using System.Windows.Threading;
using Advance.AdvPalette;

namespace HostExample
{
    /// <summary>
    /// The host's side of the command link: prints every command that a palette sends.
    /// </summary>
    class ConsoleProxy : IAdvPaletteManagerProxy
    {
        public int IssueCommand(string command)
        {
            Console.WriteLine("Command: " + command);
            return 0;
        }

        public void IsCommandActive(out int isCommandActive)
        {
            isCommandActive = 0;
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            // The trailing separator is needed because palette files are named by plain
            // concatenation, "<dataPath><PaletteName>.xml". Without it, "Tools" would be looked
            // for as "PalettesTools.xml".
            string palettesPath = Path.Combine(AppContext.BaseDirectory, "Palettes") + Path.DirectorySeparatorChar;
            AdvPaletteManager manager = new AdvPaletteManager();

            int nIsCompatible;
            // Prints 1 for version 2. The tests show that a newer version such as 3 gives 0.
            manager.IsVersionCompatible(2, out nIsCompatible);
            Console.WriteLine("Version 2 compatible: " + nIsCompatible);

            manager.SetPaletteManagerProxy(new ConsoleProxy());
            manager.SetResourcePath(palettesPath);
            // Palettes left open in the last run reopen here.
            manager.Initialize(IntPtr.Zero, palettesPath, "HKEY_CURRENT_USER\\Software\\HostExample\\Palettes\\", true);
            manager.ShowPalette("Tools", true);

            string categoryName, name;
            manager.GetJointsData("Base plate", out categoryName, out name);
            Console.WriteLine("Joint 'Base plate': " + categoryName + " / " + name);

            Console.WriteLine("Click palette items; close this console to quit.");
            // Pumps messages on this STA thread so the palette windows respond. Nothing here shuts
            // the dispatcher down, so the process ends only when the console closes.
            Dispatcher.Run();
        }
    }
}
