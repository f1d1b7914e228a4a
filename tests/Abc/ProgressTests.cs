/*
 * Exercises the upload progress sessions kept in the static session cache. It covers the figures
 * computed from updates, the purge of idle sessions, and the refusal of the Progress class. Each
 * test uses its own session id, since the cache is shared by all tests.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Web;
using WebSupergoo.ABCUpload5;
using Xunit;

namespace Tests.Abc {
    public class ProgressTests {
        public ProgressTests() {
            // The sessions read their settings through the current request, as in a site at the
            // test folder (no web.config there, so every default applies).
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
        }

        [Fact]
        public void SessionReportsProgressFigures() {
            ProgressState state = SessionCache.CreateSession(41);
            // The pause makes the elapsed time nonzero, so a rate and a time left can be computed.
            System.Threading.Thread.Sleep(20);
            state.Update(250, 1000);
            ProgressState read = SessionCache.GetSession(41);
            Assert.Same(state, read);
            Assert.True(read.Started);
            Assert.Equal(23, read.PercentDone());
            Assert.True(read.SecondsLeft() > 0);
            Assert.True(read.BytesPerSecondAverage() > 0);
            // Once all bytes are in and the session is marked finished, the percentage is 100 and
            // no time is left.
            read.Update(1000, 1000);
            read.Finished = true;
            Assert.Equal(100, read.PercentDone());
            Assert.Equal(0, read.SecondsLeft());
        }

        [Fact]
        public void StaleSessionIsPurgedAndUnknownIdGetsAFreshState() {
            ProgressState old = SessionCache.CreateSession(42);
            // Backdates the session's last access by 61 seconds through reflection.
            typeof(ProgressState).GetField("lastAccess", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(old, DateTime.Now.AddSeconds(-61));
            // Creating another session drops the stale one, so the purge runs on creation.
            SessionCache.CreateSession(43);
            Assert.DoesNotContain(42, SessionCache.GetSessionIds());
            Assert.Contains(43, SessionCache.GetSessionIds());
            Assert.NotSame(old, SessionCache.GetSession(42));
            // An unknown id gets a new state, whose note starts as "Connecting...".
            Assert.Equal("Connecting...", SessionCache.GetSession(42).Note);
        }

        [Fact]
        public void ProgressIsRefusedByTheRegistrationCheck() {
            SessionCache.CreateSession(44);
            Assert.Contains(44, Progress.IDs);
            // The session is listed, yet both constructors throw LicenseException.
            Assert.Throws<LicenseException>(() => new Progress(44));
            Assert.Throws<LicenseException>(() => new Progress("44"));
        }
    }
}
