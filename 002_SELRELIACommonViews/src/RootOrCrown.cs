/// <summary>
/// Whether something applies to the root, the crown or both.
/// </summary>
public enum RootOrCrown
{
    Root,
    Crown,
    Both
}
