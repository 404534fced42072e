namespace net.galvevel
{
    /// <summary>
    /// Shared helpers, imported with "using static" by PlayerRoomData.
    /// </summary>
    public static class Helpers
    {
    }
}
