/// <summary>
/// Tooth category, numbered explicitly from 1 to 3.
/// </summary>
public enum ToothKind
{
    Aterior = 1,
    Premolar = 2,
    Molar = 3
}
