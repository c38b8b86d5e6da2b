/*
 * Holds four email usage flags, each true unless set otherwise.
 */
namespace SELRELIA.CommonViews.Common;

public class EmailUsage
{
    public bool InvoicePP { get; set; } = true;
    public bool CostEstimate { get; set; } = true;
    public bool Recall { get; set; } = true;
    public bool Reminder { get; set; } = true;
}
