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
            AppNamedPipes pipes = AppNamedPipes.GetInstance();
            pipes.Init();
            try
            {
                Assert.True(pipes.SendData(AppNamedPipes.DOUBLE_CLICK_ICON));
            }
            finally
            {
                pipes.UnInit();
            }
            Assert.False(pipes.SendData(AppNamedPipes.DOUBLE_CLICK_ICON));
        }
    }
}
