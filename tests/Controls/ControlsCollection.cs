using Xunit;

namespace Tests.Controls
{
    /// <summary>
    /// The controls tests run alone: Mono's drawing library is not safe for windows on several
    /// threads at once, and UndoRedoManager is one for the whole program.
    /// </summary>
    [CollectionDefinition("Controls", DisableParallelization = true)]
    public class ControlsCollection
    {
    }
}
