using System.Linq;
using System.Threading;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace NemoClient.Tests
{
    /// <summary>
    /// The second start hands its argument to the running first one over the named pipe.
    /// What the first one then does with it goes to AppUIState, which needs WPF and is not run here.
    /// </summary>
    public class AppNamedPipesTests
    {
        [Fact]
        public void SendData_ReachesTheListeningInstanceUntilItStops()
        {
            MemoryAppender logged = new MemoryAppender();
            BasicConfigurator.Configure(logged);
            AppNamedPipes pipes = AppNamedPipes.GetInstance();
            pipes.Init();
            try
            {
                Assert.True(pipes.SendData(AppNamedPipes.DOUBLE_CLICK_ICON));
                // the listener hands what it got to AppUIState, which can't load here: the failure it logs shows the
                // message reached it
                Assert.True(SpinWait.SpinUntil(() => logged.GetEvents().Any(e => e.LoggerName == "AppNamedPipes"
                    && e.RenderedMessage.Contains("AppUIState")), 5000));
            }
            finally
            {
                pipes.UnInit();
            }
            Assert.False(pipes.SendData(AppNamedPipes.DOUBLE_CLICK_ICON));
        }
    }
}
