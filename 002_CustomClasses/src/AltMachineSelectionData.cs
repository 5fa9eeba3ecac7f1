using Services.Web;
using Services.Web.Internal;

/// <summary>
/// Alternate-robot setting from the server. The slot ids are null when the feature is disabled.
/// </summary>
internal sealed class AltMachineSelectionData
{
    internal bool systemEnabled;
    internal int[] selectedSlotIds;

    public AltMachineSelectionData(bool systemEnabled, int[] selectedIds)
    {
        this.systemEnabled = systemEnabled;
        this.selectedSlotIds = selectedIds;
    }

    internal int maxSelectableMachines
    {
        // Equals the number of slot ids, and zero when none were sent.
        get {
            if (this.selectedSlotIds == null)
            {
                return 0;
            }
            return this.selectedSlotIds.Length;
        }
    }
}
