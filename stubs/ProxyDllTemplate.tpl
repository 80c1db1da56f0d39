// Stand-in for the host program's proxy template: the subassembly fills in the placeholders and
// compiles it; each method prints the class, the method, the XAML file name and the version.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    using System;

    public class %SubassemblyClassName_Proxy%
    {
        public void Draw() { Console.WriteLine("%SubassemblyClassName_Proxy%.Draw %XamlFileName_Proxy% %Version_Proxy%"); }
        public void GetLogicalNames() { Console.WriteLine("%SubassemblyClassName_Proxy%.GetLogicalNames %XamlFileName_Proxy% %Version_Proxy%"); }
        public void GetInputParameters() { Console.WriteLine("%SubassemblyClassName_Proxy%.GetInputParameters %XamlFileName_Proxy% %Version_Proxy%"); }
        public void GetOutputParameters() { Console.WriteLine("%SubassemblyClassName_Proxy%.GetOutputParameters %XamlFileName_Proxy% %Version_Proxy%"); }
    }
}
