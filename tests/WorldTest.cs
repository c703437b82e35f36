using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts from an empty world, as entering play mode does.
    /// </summary>
    public abstract class WorldTest
    {
        protected WorldTest()
        {
            Host.Reset();
        }
    }
}
