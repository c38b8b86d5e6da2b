/*
 * Groups file bytes, a file name and a creation time as private auto-properties.
 */
using System;
namespace PelleZo.ApiResponse
{
    public class DocumentResponse
    {
        byte[] data { get; set; }
        string fileName { get; set; }
        DateTime dateCreated { get; set; }
    }
}
