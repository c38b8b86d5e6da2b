/*
 * Holds one email attachment's bytes and file name, both marked Required.
 */
using System.ComponentModel.DataAnnotations;

namespace PelleZo.ApiRequest
{
	public class EmailAttachment
	{
		[Required]
		public byte[] Attachment { get; set; }
		[Required]
		public string FileName { get; set; }
	}
}
