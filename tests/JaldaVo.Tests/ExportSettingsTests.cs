using JaldaVo;
using Xunit;

namespace JaldaVo.Tests
{
    public class ExportSettingsTests
    {
        // ExportSettings.Initialize takes the caller's settings through CopyExportSettings.
        [Fact]
        public void CopyExportSettings_takes_every_setting_of_the_caller()
        {
            ExportSettingsParms caller = new ExportSettingsParms();
            caller.ExportSettingsType = "Mail";
            caller.SettingsNeedSave = "Holiday";
            caller.sImageType = "png";
            caller.nJPGQuality = 75;
            caller.nSizeX = 800;
            caller.bWithExif = false;
            caller.sExportImageList = "1;2";

            ExportSettingsParms copy = new ExportSettingsParms();
            copy.CopyExportSettings(caller);

            Assert.Equal("Mail", copy.ExportSettingsType);
            Assert.Equal("Holiday", copy.SettingsNeedSave);
            Assert.Equal("png", copy.sImageType);
            Assert.Equal(75, copy.nJPGQuality);
            Assert.Equal(800, copy.nSizeX);
            Assert.False(copy.bWithExif);
            Assert.Equal("1;2", copy.sExportImageList);
        }

        // The preset list is named after the type, so a blank type keeps the one before.
        [Fact]
        public void A_blank_settings_type_keeps_the_previous_one()
        {
            ExportSettingsParms parms = new ExportSettingsParms();
            parms.ExportSettingsType = "  ";
            Assert.Equal("Export", parms.ExportSettingsType);
        }
    }
}
