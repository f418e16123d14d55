namespace Common.ImageLoader.Enums
{
    /// <summary>
    /// Where an import came from.
    /// </summary>
    public enum LoadEventEnum
    {
        Drag,
        Header,
        Button,
        Sample
    }
}
