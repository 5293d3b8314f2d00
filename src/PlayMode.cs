/// <summary>
/// How a Rail runs between its nodes: straight lines or a Catmull-Rom curve through them.
/// </summary>
public enum PlayMode
{
    Linear,
    Catmull
}
