// Stand-in for Civil 3D: loads a subassembly plugin and calls it as the host does.
using System;
using System.Reflection;

namespace Civil3D
{
    internal static class Program
    {
        // args: the plugin's dll path and the subassembly's class name
        private static void Main(string[] args)
        {
            Assembly plugin = Assembly.LoadFrom(args[0]);
            Type classType = plugin.GetType(args[1], true);
            object subassembly = Activator.CreateInstance(classType);
            foreach (string call in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
            {
                classType.GetMethod(call).Invoke(subassembly, null);
            }
        }
    }
}
