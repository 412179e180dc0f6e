using System;
using System.IO;

namespace RenlaRa.Tests
{
    /// <summary>
    /// Runs a test body in an AppDomain of its own, with its own appSettings: the parts read their settings
    /// once into static state (connections, log status, date formats).
    /// </summary>
    internal static class IsolatedDomain
    {
        /// <summary>Brings a failure back as an exception that crosses domains.</summary>
        [Serializable]
        private class Runner
        {
            public CrossAppDomainDelegate Body;

            public void Run()
            {
                try
                {
                    Body();
                }
                catch (Exception ex)
                {
                    // Rethrown as a plain Exception whose message holds the full text of the
                    // original. The original type need not be able to cross back into the calling
                    // domain.
                    throw new Exception(ex.ToString());
                }
            }
        }

        /// <summary>A folder of this run, under the test output folder.</summary>
        public static string Folder
        {
            get { return (string)AppDomain.CurrentDomain.GetData("Folder"); }
        }

        /// <param name="appSettings">the appSettings entries; "{folder}" stands for the run's folder, relative to the base directory</param>
        public static void Run(string appSettings, CrossAppDomainDelegate body)
        {
            // The trailing slash is made certain, so the relative folder joins the base directory
            // cleanly.
            string baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
            // A new folder for each run, so files from an earlier run never show up in this one.
            string relative = "isolated/" + Guid.NewGuid().ToString("N");
            string folder = baseDir + relative;
            Directory.CreateDirectory(folder);
            string config = Path.Combine(folder, "test.config");
            // appSettings goes into the file as given, so each entry must already be valid XML.
            File.WriteAllText(config, "<configuration><appSettings>" + appSettings.Replace("{folder}", relative) + "</appSettings></configuration>");

            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = baseDir;
            setup.ConfigurationFile = config;
            AppDomain domain = AppDomain.CreateDomain("isolated", null, setup);
            try
            {
                // Set before DoCallBack so that Folder can be read inside the domain.
                domain.SetData("Folder", folder);
                domain.DoCallBack(new Runner { Body = body }.Run);
            }
            finally
            {
                // Unloaded even when the body fails, so no static state from this run outlives it.
                AppDomain.Unload(domain);
            }
        }
    }
}
