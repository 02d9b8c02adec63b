// Stand-in for Civil 3D's proxy dll template: each call prints one line.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        public void Draw()
        {
            Print("Draw");
        }

        public void GetLogicalNames()
        {
            Print("GetLogicalNames");
        }

        public void GetInputParameters()
        {
            Print("GetInputParameters");
        }

        public void GetOutputParameters()
        {
            Print("GetOutputParameters");
        }

        private static void Print(string call)
        {
            Console.WriteLine("%SubassemblyClassName_Proxy%." + call + ": %XamlFileName_Proxy%.xaml, version %Version_Proxy%");
        }
    }
}
