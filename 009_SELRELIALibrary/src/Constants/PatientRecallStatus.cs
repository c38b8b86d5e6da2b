namespace SELRELIA.Library.Constants
{
    /// <summary>
    /// A person's IdPatientStatus; a new patient starts as Active.
    /// </summary>
    public enum PatientRecallStatus
    {
        Active = 1
    }
}
