using JaldaVo;
using Xunit;

namespace JaldaVo.Tests
{
    public class ExportSettingsTests
    {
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
