// Stand-in for the corridor-design host program: it loads the subassembly DLL, creates the class by
// its name and calls the members named on the command line, as the host would.
namespace Host
{
    using System;
    using System.IO;
    using System.Reflection;

    internal static class Program
    {
        //------------------------------------------------------------------
        private static void Main(string[] args)
        {
            string hostPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            Assembly subassemblyAsm = Assembly.LoadFrom(Path.Combine(hostPath, @"IND_DualRailPlatform.dll"));
            // The class is internal, so the host finds it by name.
            Type subType = subassemblyAsm.GetType("Subassembly.IND_DualRailPlatform", true);
            object subassembly = Activator.CreateInstance(subType);
            foreach (string member in args)
                subType.GetMethod(member).Invoke(subassembly, null);
        }
    }
}
