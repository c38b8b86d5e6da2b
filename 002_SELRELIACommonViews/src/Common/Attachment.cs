/*
 * Holds a name and a filesystem-style path as two independent settable strings.
 */
namespace SELRELIA.CommonViews.Common;

public class Attachment
{
    public string Name { get; set; }
    public string Path { get; set; }
}
