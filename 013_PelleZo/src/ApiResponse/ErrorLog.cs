using System;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Error reported from a clinic's computer, with the program version.
    /// </summary>
    public class ErrorLog
    {
        public string IdClinic { get; set; }
        public DateTime Date { get; set; }
        public string Message { get; set; }
        public string ComputerInfo { get; set; }
        public string Version { get; set; }
    }
}
