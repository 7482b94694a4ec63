/*
 * Checks that Dispose on an IconPowerButton returns while its thread is blocked waiting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IconPowerButtonControl;
using Xunit;

namespace Optimizer.Tests
{
    public class IconPowerButtonTests
    {
        [Fact]
        public void DisposeEndsTheThreadBlockedInWait()
        {
            IconPowerButton button = new IconPowerButton();
            // Gives the thread time to reach its wait before Dispose runs.
            Thread.Sleep(500);
            // Dispose runs on another task so that a hang fails the assertion instead of stalling
            // the run.
            Task dispose = Task.Run(() => button.Dispose());
            Assert.True(dispose.Wait(TimeSpan.FromSeconds(10)), "Dispose did not return");
        }
    }
}
