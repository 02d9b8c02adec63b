using System;
using System.IO;
using System.CodeDom.Compiler;
using System.Reflection;
using Microsoft.CSharp;
using System.Windows.Forms;

namespace Subassembly
{
    internal class CH_DE_Graben_unverbaut_variabel_V2020
    {
        private static object _subassemblyProxy = null;
        private static MethodInfo _DrawMethod = null;
        private static MethodInfo _GetLogicalNamesMethod = null;
        private static MethodInfo _GetInputParametersMethod = null;
        private static MethodInfo _GetOutputParametersMethod = null;

        /// <summary>
        /// Runs once per AppDomain. If it throws (a failed compile, or an unreadable template),
        /// every later use of this type fails with TypeInitializationException.
        /// </summary>
        static CH_DE_Graben_unverbaut_variabel_V2020()
        {
            string currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // 1. get proxy dll file, if it doesn't exist, need to generate it
            string proxyDllFile = Path.Combine(currentDir, "960a216df28a4c04aeaaee1bbee58516_Proxy.dll");
            
            // 2. get proxy dll codes template file
            string dir = Path.GetDirectoryName(Application.ExecutablePath);
            // The template is looked up beside the host executable, while the proxy DLL lives
            // beside this assembly.
            string templateFile = Path.Combine(dir, "ProxyDllTemplate.tpl");

            bool needRegenerate = false;
            // if proxy dll doesn't exist, we need to generate it
            if (!File.Exists(proxyDllFile))
            {
                needRegenerate = true;
            }
            else
            {
                // if template file exists, we need to check if it's updated 
                if (File.Exists(templateFile))
                {
                    DateTime proxyDllWriteTime = File.GetLastWriteTime(proxyDllFile);
                    DateTime templateWriteTime = File.GetLastWriteTime(templateFile);
                    // Regenerate only when the template is newer than the existing proxy.
                    if (proxyDllWriteTime < templateWriteTime)
                    {
                        needRegenerate = true;
                    }
                }
                else // if template file doesn't exist
                {
                    // Without a template the existing proxy is used as is and can never be
                    // rebuilt.
                    InitializeMethods(proxyDllFile);
                    return; // when template file doesn't exist, no need to regenerate, so directly return to use existing proxy dll.
                }
            }

            // 3. if necessary, regenerate dll
            if (needRegenerate)
            {
                // generate code contents for proxy dll
                string codeContents = File.ReadAllText(templateFile);
                codeContents = codeContents.Replace("%SubassemblyClassName_Proxy%", "CH_DE_Graben_unverbaut_variabel_V2020");
                codeContents = codeContents.Replace("%XamlFileName_Proxy%", "960a216df28a4c04aeaaee1bbee58516");
                codeContents = codeContents.Replace("%Version_Proxy%", "13.0.613.0");

                // reference dll
                string[] assemblyFiles = new string[] { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };

                // 4. generate dll
                // clear the dll first if exists
                if (File.Exists(proxyDllFile))
                {
                    // The old proxy is deleted before compiling, so a failed compile leaves no
                    // proxy behind and the next start tries again.
                    File.Delete(proxyDllFile);
                }

                CompileCodes(codeContents, assemblyFiles, proxyDllFile);
            }

            // 5. initialize methods
            InitializeMethods(proxyDllFile);
        }

        /// <summary>
        /// Failures are swallowed, so the fields stay null. GetMethod also returns null for a
        /// missing name. Either way the public methods then throw NullReferenceException.
        /// </summary>
        private static void InitializeMethods(string dllFile)
        {
            // load dll
            try
            {
                // get dll assembly
                Assembly dllAssembly = Assembly.LoadFrom(dllFile);

                //get method info
                Type classType = dllAssembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.CH_DE_Graben_unverbaut_variabel_V2020", true);
                _DrawMethod = classType.GetMethod("Draw");
                _GetLogicalNamesMethod = classType.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = classType.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = classType.GetMethod("GetOutputParameters");

                // create proxy object instance
                _subassemblyProxy = Activator.CreateInstance(classType);
            }
            catch (Exception)
            {
                // error happens, do nothing
            }
        }

        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument turns on debug information for the generated DLL.
            CompilerParameters cp = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            cp.GenerateExecutable = false;

            // C# compiler
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                CompilerResults cr = provider.CompileAssemblyFromSource(cp, sourceCodes);
                if (cr.Errors.HasErrors)
                {
                    throw new ApplicationException("Failed to compile assembly from source!" + cr.Errors.ToString());
                }
            }
        }

        /// <summary>
        /// All instances share one static proxy object. The target methods are invoked with no
        /// arguments, so they must take no parameters.
        /// </summary>
        public void Draw()
        {
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }
                
        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null); // return void, no return value
        }               
                
        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null); // returns void, no return value
        }
                
        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null); // returns void, no return value
        }
    }
}
