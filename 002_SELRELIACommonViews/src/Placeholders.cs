/// <summary>
/// Placeholder kinds with explicit values that are not consecutive.
/// </summary>
public enum Placeholders
{
    Person = 1,
    Practitioner = 2,
    Appointment = 4,
    Salutation = 7 // Anrede
}
