/// <summary>
/// State of a tooth, with implicit values starting at Normal.
/// </summary>
public enum ToothState
{
    Normal,
    Extracted,
    RetainedRoot,
    Denture,
    Implant,
    Bridge
}
