using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// Tests that change process-wide state (AppSettings, Meeting.SharedInstance) run here, alone.
    /// </summary>
    [CollectionDefinition("Static state", DisableParallelization = true)]
    public class StaticStateCollection
    {
    }
}
