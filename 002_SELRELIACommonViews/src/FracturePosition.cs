/// <summary>
/// Fracture direction, either vertical or horizontal, with implicit values 0 and 1.
/// </summary>
public enum FracturePosition
{
    Vertical,
    Horisontal
}
