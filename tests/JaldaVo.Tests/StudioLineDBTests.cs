/*
 * Checks StudioLineSQLDB.GetSQLConnection in two ways: the event commands it routes to
 * StudioLineActionHandler when impersonation is on, and how GetLastDBError follows a failed
 * attempt and a later one.
 */
using System.Collections.Generic;
using StudioLineDB;
using Xunit;

namespace JaldaVo.Tests
{
    public class StudioLineDBTests
    {
        [Fact]
        public void Connection_runs_between_impersonate_and_revert()
        {
            List<SLRoutedDBEventCommands> cmds = new List<SLRoutedDBEventCommands>();
            StudioLineSQLDB db = new StudioLineSQLDB();
            db.StudioLineActionHandler = args => cmds.Add(args.m_eEventCmd);
            // The flag is static, so the finally block resets it and removes the handler for the
            // other tests.
            StudioLineSQLDB._sm_bDoImpersonate = true;
            try
            {
                string sMessage = "";
                Assert.NotNull(db.GetSQLConnection("127.0.0.1", "SLTest", false, ref sMessage));
            }
            finally
            {
                StudioLineSQLDB._sm_bDoImpersonate = false;
                db.StudioLineActionHandler = null;
            }
            // Exactly two commands are expected, impersonate before revert, around the connection.
            Assert.Equal(new List<SLRoutedDBEventCommands> { SLRoutedDBEventCommands.DBTryImpersonate, SLRoutedDBEventCommands.DBTryRevert }, cmds);
        }

        [Fact]
        public void Failed_open_is_kept_as_last_error_until_the_next_attempt()
        {
            StudioLineSQLDB db = new StudioLineSQLDB();
            string sMessage = "";
            // Nothing listens on port 1 of this machine.
            Assert.Null(db.GetSQLConnection("127.0.0.1,1", "SLTest", true, ref sMessage));
            Assert.NotEqual(0, db.GetLastDBError());
            Assert.NotEqual("", sMessage.Trim());

            // With the third argument false, the same unreachable address still returns a
            // connection, and the error goes back to 0.
            Assert.NotNull(db.GetSQLConnection("127.0.0.1,1", "SLTest", false, ref sMessage));
            Assert.Equal(0, db.GetLastDBError());
        }
    }
}
