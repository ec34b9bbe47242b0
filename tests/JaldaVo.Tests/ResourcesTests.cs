using System.Globalization;
using Xunit;

namespace JaldaVo.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void Texts_are_found_in_the_embedded_resources()
        {
            JaldaVo.Resources.Resources.Culture = CultureInfo.InvariantCulture;

            Assert.False(string.IsNullOrEmpty(JaldaVo.Resources.Resources.Cancel));
            Assert.Contains("{0}", JaldaVo.Resources.Resources.About_Version);
        }
    }
}
