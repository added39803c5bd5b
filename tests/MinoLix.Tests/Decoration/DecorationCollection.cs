using Xunit;

namespace MinoLix.Tests.Decoration
{
    /// <summary>
    /// The decoration tests that point the data path at the shipped data run after the parallel
    /// collections, so they cannot swap the paths under another collection's fixture (the network
    /// fixture reads its own URL config).
    /// </summary>
    [CollectionDefinition("Decoration", DisableParallelization = true)]
    public class DecorationCollection
    {
    }
}
