namespace Example
{
    /// <summary>The sdk mode (placeholder until the cloud developer writes it).</summary>
    public static class Sdk
    {
        public static void Run()
        {
        }
    }
}
