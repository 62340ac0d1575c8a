/*
 * Checks that the DataPreparer settings fall back to defaults when none are stored, and that
 * storing them writes the XML into the program's own folder under KONFIGPRGDATA. It then checks
 * that loading gives back the same password and PREP database name. Each run gets a fresh system
 * directory, which is removed afterwards even if an assertion fails.
 */
using System;
using System.IO;
using DataPreparer_Config;
using Xunit;

namespace Tests
{
    public class DataPreparerConfigTests
    {
        [Fact]
        public void StoredConfig_LiesBesideTheCommandFile_AndLoadsBackWithItsPassword()
        {
            // NewSystemDir sets up an empty system directory, so LoadConfig below cannot find a
            // stored file.
            string sys = TestSystem.NewSystemDir();
            try
            {
                DatapreparerConfig config;
                // LoadConfig returns an error object when nothing is stored, but still hands back
                // a filled default config through the out parameter.
                Assert.NotNull(DatapreparerConfig.LoadConfig(out config));   // none stored yet: defaults
                Assert.Equal("localhost", config.DB_Hostname);
                Assert.Equal("garneno", config.DB_UserName);
                // The default password is taken from the ISC_PASSWORD environment variable, or is
                // empty when that is not set; the test reads the same variable so it passes either
                // way.
                Assert.Equal(Environment.GetEnvironmentVariable("ISC_PASSWORD") ?? "", config.DB_Password);
                // StoreConfig, like LoadConfig, reports success by returning null.
                Assert.Null(DatapreparerConfig.StoreConfig(config));

                // The path had "KONFIGPRGDATA  \": the XML went to another folder than DATAPREPARER.INI.
                Assert.True(File.Exists(Path.Combine(sys, "KONFIGPRGDATA", "DATAPREPARER", "DATAPREPARER.XML")));
                DatapreparerConfig loaded;
                // Now that a file exists, LoadConfig must return null rather than the "defaults
                // used" error seen above.
                Assert.Null(DatapreparerConfig.LoadConfig(out loaded));
                Assert.Equal(config.DB_Password, loaded.DB_Password);
                Assert.Equal(config.DB_DatabaseName_PREP, loaded.DB_DatabaseName_PREP);
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot hide the real test result.
                try { Directory.Delete(sys, true); } catch (Exception) { }
            }
        }
    }
}
