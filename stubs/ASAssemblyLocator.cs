// Stand-in for the host program's assembly locator, which loads the palettes' resource
// libraries. This one hands the load on to the runtime.
using System.Reflection;

namespace Autodesk.AdvanceSteel
{
    public static class ASAssemblyLocator
    {
        public static Assembly LoadFromAssemblyPath(string path)
        {
            return Assembly.LoadFrom(path);
        }
    }
}
