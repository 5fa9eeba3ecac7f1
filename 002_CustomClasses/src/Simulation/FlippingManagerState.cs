/*
 * Five states, from NotInitialized through AlignmentActive and CoolingDown to Destroyed.
 */
namespace Simulation
{
    enum FlippingManagerState
    {
        NotInitialized,
        Ready,
        AlignmentActive,
        CoolingDown,
        Destroyed
    }
}
