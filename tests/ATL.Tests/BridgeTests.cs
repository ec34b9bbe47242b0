/*
 * Calls the bridge's Module1 entry points directly and models the host with Module1's static
 * state. AllowedFeatures and UserPrivileges set what the host answers, and PerformedActions
 * records what it was asked to do. Each mapping test runs the same command twice: first with the
 * expected entry missing from that state, then with only that entry present, so a wrong mapping
 * fails one of the two runs. The tests share that static state, so the tests that read it set it
 * first.
 */
using JaldaVo;
using Xunit;

namespace ATL.Tests
{
    // The bridge's paths that load no WPF type: the command mapping to the host's privilege and
    // feature queries, and the button event to PerformAction. The host is the stand-in in stubs/Host.
    public class BridgeTests
    {
        /// <summary>
        /// Each row pairs a command code with the feature it must map to. The offsets are 1, 3 and
        /// 5, so a constant shift of the code would fail these rows.
        /// </summary>
        [Theory]
        [InlineData(0, 1)]
        [InlineData(24, 27)]
        [InlineData(25, 30)]
        public unsafe void MapFeatureCommand_asks_the_host_for_the_mapped_feature(int code, int feature)
        {
            Module1.AllowedFeatures.Clear();
            // Grants every feature from 0 to 39 except the expected one. A false answer therefore
            // rules out the call asking about any other feature in that range.
            for (int f = 0; f < 40; f++)
                if (f != feature)
                    Module1.AllowedFeatures.Add((SLFeatures.eAllowedFeature)f);
            SLCommandArgs args = new SLCommandArgs(SLRoutedEventCommands.IsAllowedFeature, code);
            // The answer comes back twice: as the return value and as 0 or 1 written into
            // m_EventObject.
            Assert.False(Module1.MapFeatureCommand(null, args));
            Assert.Equal(0, args.m_EventObject);

            // Now only the expected feature is granted, so true can come only from asking about
            // exactly that feature.
            Module1.AllowedFeatures.Clear();
            Module1.AllowedFeatures.Add((SLFeatures.eAllowedFeature)feature);
            args = new SLCommandArgs(SLRoutedEventCommands.IsAllowedFeature, code);
            Assert.True(Module1.MapFeatureCommand(null, args));
            Assert.Equal(1, args.m_EventObject);
        }

        [Theory]
        [InlineData(-1)]
        public unsafe void MapFeatureCommand_answers_0_for_an_unmapped_code(int code)
        {
            Module1.AllowedFeatures.Clear();
            // The loop includes -1 itself, so a code passed through without mapping would be
            // answered with 1.
            for (int f = -1; f < 40; f++)
                Module1.AllowedFeatures.Add((SLFeatures.eAllowedFeature)f);
            SLCommandArgs args = new SLCommandArgs(SLRoutedEventCommands.IsAllowedFeature, code);
            Assert.False(Module1.MapFeatureCommand(null, args));
            Assert.Equal(0, args.m_EventObject);
        }

        [Fact]
        public unsafe void MapFeatureCommand_leaves_a_payload_that_is_no_int()
        {
            // A string payload is left unchanged and the call returns false. The user-flags test
            // below shows that MapUserFlagsCommand instead overwrites such a payload with 0.
            SLCommandArgs args = new SLCommandArgs(SLRoutedEventCommands.IsAllowedFeature, "18");
            Assert.False(Module1.MapFeatureCommand(null, args));
            Assert.Equal("18", args.m_EventObject);
        }

        [Theory]
        [InlineData(1, 1)]
        public unsafe void MapUserFlagsCommand_asks_the_host_for_the_mapped_flag(int code, int flag)
        {
            // With flag 1, ~flag is -2: every bit except bit 0. Only a query for the mapped bit
            // itself can then answer false.
            Module1.UserPrivileges = ~flag;
            SLCommandArgs args = new SLCommandArgs(SLRoutedEventCommands.GetUserFlags, code);
            Assert.False(Module1.MapUserFlagsCommand(null, args));
            Assert.Equal(0, args.m_EventObject);

            Module1.UserPrivileges = flag;
            args = new SLCommandArgs(SLRoutedEventCommands.GetUserFlags, code);
            Assert.True(Module1.MapUserFlagsCommand(null, args));
            Assert.Equal(1, args.m_EventObject);
        }

        [Fact]
        public unsafe void MapUserFlagsCommand_answers_0_for_an_unmapped_code()
        {
            // -1 sets every privilege bit, so the 0 for code 13 can only come from the code having
            // no mapping, not from a missing privilege.
            Module1.UserPrivileges = -1;
            SLCommandArgs args = new SLCommandArgs(SLRoutedEventCommands.GetUserFlags, 13);
            Assert.False(Module1.MapUserFlagsCommand(null, args));
            Assert.Equal(0, args.m_EventObject);
        }

        [Fact]
        public unsafe void MapUserFlagsCommand_answers_0_for_a_payload_that_is_no_int()
        {
            // All bits are granted here too, so the 0 comes from the string payload alone.
            Module1.UserPrivileges = -1;
            SLCommandArgs args = new SLCommandArgs(SLRoutedEventCommands.GetUserFlags, "1");
            Assert.False(Module1.MapUserFlagsCommand(null, args));
            Assert.Equal(0, args.m_EventObject);
        }

        [Fact]
        public void WPFButtonClicked_hands_action_and_parameter_to_PerformAction()
        {
            // PerformedActions holds one key/value pair per PerformAction call, with the action as
            // the key and the parameter as the value.
            Module1.PerformedActions.Clear();
            Module1.WPFButtonClicked(null, new MyPageEventArgs("OpenAlbum", "Ferien 2026"));
            Assert.Equal("OpenAlbum", Module1.PerformedActions[0].Key);
            Assert.Equal("Ferien 2026", Module1.PerformedActions[0].Value);
        }
    }
}
