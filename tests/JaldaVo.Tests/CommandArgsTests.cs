using System.Collections.Generic;
using JaldaVo;
using Xunit;

namespace JaldaVo.Tests
{
    public class CommandArgsTests
    {
        [Fact]
        public void SetImageVars_sends_the_image_ids_as_one_comma_separated_string()
        {
            var vars = new SLSetImageVars(SLSetImageVars.SLSetImageVarsRequest.IMAGEINFO_MCID, new List<long> { 3, 8, 12 }, "cont");

            Assert.Equal("3,8,12", vars.m_strImageList);
            Assert.Equal("cont", vars.m_strCont);
            Assert.False(vars.m_bOk);
        }
    }
}
