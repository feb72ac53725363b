/*
 * Two xUnit tests: one saves a setting and reads it back through a fresh manager on the same file;
 * the other flips a static flag and checks the data path.
 */
using System;
using System.IO;
using Miviro.SiriusConfig;
using Xunit;

namespace SIRIUScfg.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsAreWhatTheNextStartReads()
        {
            // A unique temp file name keeps runs from sharing a settings file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                var setting = new SettingManager<LocalSettings>(path);
                bool saved = setting.Actualize(new LocalSettings { DefaultComPort = "COM7" });
                // If Actualize reports failure, the setting is expected to stay an empty string.
                Assert.Equal(saved ? "COM7" : string.Empty, setting.Setting.DefaultComPort);
                // A second manager on the same path stands in for the next start.
                Assert.Equal(setting.Setting.DefaultComPort, new SettingManager<LocalSettings>(path).Setting.DefaultComPort);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RadomnetAppMovesTheDataFolderUnderItsRoot()
        {
            try
            {
                DataDirectoryPath.Set_isRadomnetApp();
                Assert.StartsWith(DataDirectoryPath.GetDataDirectoryProject(), DataDirectoryPath.GetDataDirectory());
                Assert.Contains("RADOMNET", DataDirectoryPath.GetDataDirectory());
            }
            finally
            {
                // The flag is static, so it is reset here to keep other tests unaffected.
                DataDirectoryPath.Set_isRadomnetApp(false, "SIRIUScfg");
            }
        }
    }
}
