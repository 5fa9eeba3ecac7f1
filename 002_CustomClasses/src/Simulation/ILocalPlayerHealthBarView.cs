/*
 * A health bar view: initialize it first, then update it with a health ratio.
 */
namespace Simulation
{
    public interface ILocalPlayerHealthBarView
    {
        void InitializeHealth();
        void UpdateHealth(float healthRatio);
    }
}
