/*
 * Checks that every Trace call is written as its own CRLF-separated line in the shared log file,
 * which TestBase.LogText reads. A fresh marker keeps lines left by earlier runs from matching.
 * Only LogEnter formats its arguments; LogDebug keeps "{0}" literally.
 */
using System;
using Xunit;
using Zentevik.GALNENIA.SpeechExec;

namespace DpmConnectForMinoza.Tests
{
    public class TraceTests
    {
        [Fact]
        public void EachCallLandsAsALineInTheLogFile()
        {
            string marker = Guid.NewGuid().ToString("N");

            Trace.LogEnter("TraceTests", "Method", "{0}, {1}", marker, 7);
            Trace.LogError("failed " + marker, new InvalidOperationException("boom"));
            Trace.LogDebug("braces {0} stay " + marker);

            string[] lines = TestBase.LogText().Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Contains(lines, l => l.Contains(" - START "));
            Assert.Contains(lines, l => l.EndsWith("ENTER TraceTests.Method(" + marker + ", 7)"));
            Assert.Contains(lines, l => l.Contains("ERROR failed " + marker + " System.InvalidOperationException: boom"));
            Assert.Contains(lines, l => l.EndsWith("DEBUG braces {0} stay " + marker));
        }
    }
}
