using System;
using System.Collections.Generic;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Error body of a failed API call: its status code, message, the server's list of errors and
    /// the exception behind it.
    /// </summary>
    public class ErrorModel
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
        public List<string> ErrorClasses { get; set; }
        public Exception InnerException { get; set; }

        public ErrorModel()
        {
        }

        public ErrorModel(string message, int statusCode)
        {
            Message = message;
            StatusCode = statusCode;
        }

        public ErrorModel(Exception innerException, string message, int statusCode) : this(message, statusCode)
        {
            InnerException = innerException;
        }
    }
}
