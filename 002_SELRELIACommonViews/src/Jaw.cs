/// <summary>
/// Jaw of a tooth, numbered explicitly as 1 and 2.
/// </summary>
public enum Jaw
{
    Uper = 1,
    Lower = 2
}
