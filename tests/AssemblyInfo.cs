// The engine stand-in and the project keep static state: test classes run one after the other,
// and the example's host notes the project's static fields before any test changes them.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class TestsStart
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void NoteStatics() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Host).TypeHandle);
}
