/*
 * xUnit tests of AdvPaletteManager that use recording proxies. Proxy logs IssueCommand calls,
 * Proxy2 also logs IssueRevitCommand, and FailingProxy throws from every member. The tests cover
 * version compatibility, delivery of commands to the proxy that was set, the fallback when the
 * proxy lacks the second interface, and that proxy failures or a missing proxy raise nothing.
 */
using System;
using System.Collections.Generic;
using Advance.AdvPalette;
using Xunit;

namespace AdvPalette.Tests
{
    public class AdvPaletteManagerTests
    {
        private class Proxy : IAdvPaletteManagerProxy
        {
            /// <summary>
            /// A public list, so a test can compare the received commands in order.
            /// </summary>
            public List<string> Commands = new List<string>();

            public int IssueCommand(string command)
            {
                Commands.Add(command);
                return 0;
            }

            public void IsCommandActive(out int isCommandActive)
            {
                isCommandActive = 0;
            }
        }

        /// <summary>
        /// Inherits Proxy, so one object serves both interfaces and both logs can be checked.
        /// </summary>
        private class Proxy2 : Proxy, IAdvPaletteManagerProxy2
        {
            public List<string> RevitCommands = new List<string>();

            public int IssueRevitCommand(string command, int nNoInputElem)
            {
                // ("_BEAM", 2) is recorded as "_BEAM/2", so a single string checks both arguments.
                RevitCommands.Add(command + "/" + nNoInputElem);
                return 0;
            }
        }

        private class FailingProxy : IAdvPaletteManagerProxy
        {
            public int IssueCommand(string command)
            {
                throw new InvalidOperationException();
            }

            public void IsCommandActive(out int isCommandActive)
            {
                throw new InvalidOperationException();
            }
        }

        [Fact]
        public void OnlyTheCurrentVersionIsCompatible()
        {
            AdvPaletteManager manager = new AdvPaletteManager();
            int nCurrent, nNewer;
            // The result comes back as an out int used as a flag: 1 for version 2, 0 for version
            // 3.
            manager.IsVersionCompatible(2, out nCurrent);
            manager.IsVersionCompatible(3, out nNewer);
            Assert.Equal(1, nCurrent);
            Assert.Equal(0, nNewer);
        }

        [Fact]
        public void CommandsReachTheProxy()
        {
            AdvPaletteManager manager = new AdvPaletteManager();
            Proxy2 proxy = new Proxy2();
            manager.SetPaletteManagerProxy(proxy);

            manager.IssueCommand("_PLATE");
            manager.IssueRevitCommand("_BEAM", 2);

            // Assert.Same checks that the manager keeps the very proxy object it was given.
            Assert.Same(proxy, manager.PaletteManagerProxy);
            Assert.Equal(new[] { "_PLATE" }, proxy.Commands);
            Assert.Equal(new[] { "_BEAM/2" }, proxy.RevitCommands);
        }

        [Fact]
        public void ElementCountCommandFallsBackToIssueCommand()
        {
            AdvPaletteManager manager = new AdvPaletteManager();
            Proxy proxy = new Proxy();
            manager.SetPaletteManagerProxy(proxy);

            // This proxy lacks the second interface; the expected log "_BEAM" shows the command
            // reaches IssueCommand with the count of 2 dropped.
            manager.IssueRevitCommand("_BEAM", 2);

            Assert.Equal(new[] { "_BEAM" }, proxy.Commands);
        }

        [Fact]
        public void AFailingOrMissingProxyRaisesNoError()
        {
            AdvPaletteManager manager = new AdvPaletteManager();
            // No proxy has been set yet. The test has no asserts and passes only if none of these
            // calls lets an exception escape.
            manager.IssueCommand("_PLATE");

            manager.SetPaletteManagerProxy(new FailingProxy());
            manager.IssueCommand("_PLATE");
            manager.IssueRevitCommand("_BEAM", 2);
        }
    }
}
