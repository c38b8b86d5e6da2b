namespace SELRELIA.Library.Constants
{
    /// <summary>
    /// A person's IdGender, as the patient dialog stores it.
    /// </summary>
    public enum Gender
    {
        Male = 1,
        Female = 2,
        Divers = 3
    }
}
