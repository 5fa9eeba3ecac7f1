/*
 * Carries a single LoseType value supplied at construction.
 */
using CustomClasses;
using Mothership;
using Services.Local;

internal class ReportLoseDependency
{
    public LoseType loseType;

    public ReportLoseDependency (LoseType lt)
    {
        loseType = lt;
    }
}
