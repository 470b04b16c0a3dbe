/*
 * Checks three helper rules without an agent: how tool output is read as "driver installed", how a
 * message string is split into text and time, and how exception messages are joined.
 */
using BriveTec.Models;
using System;
using Xunit;

namespace BriveTec.Tests
{
    public class RuleTests
    {
        [Fact]
        public void DriverCheckReadsTheToolsOutput()
        {
            Assert.True(Helper.CheckIfDriverAlreadyInstalled(Helper.ExecCmdWithOutput("echo", "Windows TAP Driver is already installed")));
            Assert.False(Helper.CheckIfDriverAlreadyInstalled(Helper.ExecCmdWithOutput("echo", "Device node created. Install is complete")));
            // Null output counts as already installed.
            Assert.True(Helper.CheckIfDriverAlreadyInstalled(null));
        }

        [Fact]
        public void MessageSplitsTextAndTime()
        {
            // Only the first two bar-separated parts are used; "extra" is dropped.
            Message message = new Message("Link up|10:02|extra");
            Assert.Equal("Link up", message.Text);
            Assert.Equal("10:02", message.Time);

            // Without a bar, both text and time stay null.
            message = new Message("no time");
            Assert.Null(message.Text);
            Assert.Null(message.Time);

            message = new Message(null);
            Assert.Null(message.Text);
        }

        [Fact]
        public void ExceptionDetailsAddTheInnerMessageOnce()
        {
            Assert.Equal("A. B", Helper.GetExceptionDetails(new Exception("A", new Exception("B"))));
            // The inner message is not appended when the outer message already contains it.
            Assert.Equal("A: B", Helper.GetExceptionDetails(new Exception("A: B", new Exception("B"))));
        }
    }
}
