/*
 * These tests check a subassembly plugin by running the Civil3D.exe host as a separate process in
 * a fresh temp folder and comparing what it prints. The host loads the plugin and calls its four
 * methods. Each test copies the host, the template and the plugin into its own folder so tests
 * share no files. The tests expect the proxy dll to be built from the template on the first load
 * and reused later unless the template's write time is newer than the proxy's. They also expect a
 * template that fails to compile to end the load with an exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Subassembly.Tests
{
    public class SubassemblyTests
    {
        private const string Plugin = "Plugin_der_Graben_Bruecke_nach_DIN.Subassembly.dll";
        private const string Template = "ProxyDllTemplate.tpl";
        private const string Proxy = "960a216df28a4c04aeaaee1bbee58516_Proxy.dll";

        /// <summary>
        /// Builds one line per host call, in the host's call order, each ending in "\n". The
        /// version argument is the word taken from the template, so "version" versus "release"
        /// shows which template text built the proxy.
        /// </summary>
        private static string Expected(string version)
        {
            string lines = "";
            foreach (string call in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
            {
                lines += "CH_DE_Graben_unverbaut_variabel_V2020." + call + ": 960a216df28a4c04aeaaee1bbee58516.xaml, " + version + " 13.0.613.0\n";
            }
            return lines;
        }

        // a fresh folder with the host, its template and the plugin, as Civil 3D lays them out
        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in new string[] { "Civil3D.exe", Template, Plugin })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(dir, file));
            }
            return dir;
        }

        // one host process: the static constructor runs once in it
        private static string Run(string dir)
        {
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(dir, "Civil3D.exe"), Plugin + " Subassembly.CH_DE_Graben_unverbaut_variabel_V2020");
            start.WorkingDirectory = dir;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process host = Process.Start(start))
            {
                // Standard error is appended after standard output, so an exception message also
                // reaches the compared text.
                string output = host.StandardOutput.ReadToEnd() + host.StandardError.ReadToEnd();
                host.WaitForExit();
                // Normalising Windows line endings lets the output match the "\n"-joined expected
                // lines.
                return output.Replace("\r\n", "\n");
            }
        }

        [Fact]
        public void FirstLoadGeneratesProxyAndCallsReachIt()
        {
            string dir = NewFolder();
            Assert.False(File.Exists(Path.Combine(dir, Proxy)));
            Assert.Equal(Expected("version"), Run(dir));
            Assert.True(File.Exists(Path.Combine(dir, Proxy)));
        }

        [Fact]
        public void LaterLoadsReuseProxyUnlessTemplateIsNewer()
        {
            string dir = NewFolder();
            string template = Path.Combine(dir, Template);
            // The edited text is read now, while the file still holds the original template.
            string text = File.ReadAllText(template).Replace("version", "release");
            Run(dir);
            DateTime built = File.GetLastWriteTime(Path.Combine(dir, Proxy));

            File.WriteAllText(template, text);
            // Dating the template an hour before the proxy makes it older, so the proxy is reused
            // and the output stays "version".
            File.SetLastWriteTime(template, built.AddHours(-1));
            Assert.Equal(Expected("version"), Run(dir));

            // With no template at all, the existing proxy still serves the calls.
            File.Delete(template);
            Assert.Equal(Expected("version"), Run(dir));

            File.WriteAllText(template, text);
            // A template newer than the proxy forces a rebuild, which brings "release" into the
            // output.
            File.SetLastWriteTime(template, built.AddHours(1));
            Assert.Equal(Expected("release"), Run(dir));
        }

        [Fact]
        public void TemplateThatDoesNotCompileEndsTheLoad()
        {
            string dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, Template), "not C#");
            // Only the exception message is checked, since the rest of the output is not fixed
            // here.
            Assert.Contains("ApplicationException: Failed to compile assembly from source!", Run(dir));
        }
    }
}
