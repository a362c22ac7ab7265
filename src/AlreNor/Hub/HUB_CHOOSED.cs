namespace AlreNor.Hub
{
    /// <summary>
    /// Orientation of the hub scene that HubAccessBehaviour loads.
    /// </summary>
    public enum HUB_CHOOSED
    {
        PORTRAIT,
        LANDSCAPE,
    }
}
