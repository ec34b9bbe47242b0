/*
 * Pins the exact text SLParams writes: each entry is Name=value; followed by CRLF, and string
 * values are quoted. The second test shows that setting a name again drops its old entry and
 * appends the new one.
 */
using JaldaVo;
using Xunit;

namespace JaldaVo.Tests
{
    public class FilterPresetsTests
    {
        // FilterPresets sends the chosen preset to the host as these two string entries.
        [Fact]
        public void SetParm_builds_the_preset_message_as_the_dialog_sends_it()
        {
            string strOutParams = "";
            SLParams.SetParm("FilterPresetName", "Warm", ref strOutParams, true);
            SLParams.SetParm("FilterPresetFilters", @"C:\f", ref strOutParams, true);

            // In the expected text, the single backslash of C:\f appears doubled inside the
            // quotes.
            Assert.Equal("FilterPresetName=\"Warm\";\r\nFilterPresetFilters=\"C:\\\\f\";\r\n", strOutParams);
            Assert.Equal("Warm", SLParams.GetString(strOutParams, "FilterPresetName"));
        }

        [Fact]
        public void SetParm_replaces_an_entry_and_moves_it_to_the_end()
        {
            string s = "";
            SLParams.SetInt("A", 1, ref s);
            SLParams.SetInt("B", 2, ref s);
            // A=1 disappears, and A=3 is written after B.
            SLParams.SetInt("A", 3, ref s);

            Assert.Equal("B=2;\r\nA=3;\r\n", s);
            Assert.Equal(3, SLParams.GetInt(s, "A"));
        }
    }
}
