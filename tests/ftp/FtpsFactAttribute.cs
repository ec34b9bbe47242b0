using System;
using Xunit;

namespace JaldaVo.Tests
{
    // Runs against the local FTPS server that tests/ftp/start-ftps.sh starts (.ci/run sources it).
    public sealed class FtpsFactAttribute : FactAttribute
    {
        public FtpsFactAttribute()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FTPS_TEST_PORT")))
            {
                Skip = "FTPS_TEST_PORT/USER/PASSWORD/DIR are not set: source tests/ftp/start-ftps.sh first";
            }
        }
    }
}
