using System.IO;
using System.Reflection;
using JaldaVo;
using Xunit;

namespace JaldaVo.Tests
{
    // UserSettings finds its file through MainView (WPF, not loadable here), so the tests hand it the
    // path it would have found: the private static _sSettingsPath, set before the first instance.
    public class UserSettingsTests
    {
        private static void UseSettingsFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "JaldaVoTests-" + Path.GetRandomFileName() + ".xml");
            File.WriteAllText(path, "<Settings />");
            typeof(UserSettings).GetField("_sSettingsPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, path);
        }

        // A list item and its attributes are written to the file and read back by a new instance,
        // which finds the item whatever the case of its id.
        [Fact]
        public void A_list_item_is_kept_in_the_settings_file()
        {
            UseSettingsFile();
            SLSettingsList presets = new SLSettingsList("ImageSettings", "Export");
            presets.CreateListElement("Holiday");
            presets.Set("quality", 75);

            SLSettingsList again = new SLSettingsList("ImageSettings", "Export");
            Assert.Contains("Holiday", again.GetList());
            Assert.True(again.Select("HOLIDAY"));
            Assert.Equal(75, again.GetInt("quality"));

            Assert.True(again.RemoveListElement("holiday"));
            Assert.Empty(new SLSettingsList("ImageSettings", "Export").GetList());
        }

        // Creating an item whose id is already there (in any case) replaces it, dropping its values.
        [Fact]
        public void Creating_an_existing_item_again_starts_it_afresh()
        {
            UseSettingsFile();
            SLSettingsList presets = new SLSettingsList("ImageSettings", "Export");
            presets.CreateListElement("Web");
            presets.Set("size", 800);
            presets.CreateListElement("WEB");

            Assert.Single(presets.GetList());
            Assert.Equal(-1, presets.GetInt("size", -1));
        }
    }
}
