/*
 * Shows the auto-repair panel while a repair runs. Once dependencies are injected, it registers
 * itself with the auto-repair controller and subscribes to its start and finish events. It then
 * deactivates its own GameObject and hides the cost labels, prompt label and auto-repair label and
 * sprite. At Start it moves itself above the tracked chair.
 */
using Svelto.IoC;
using UnityEngine;

public sealed class RepairTimerDisplay : MonoBehaviour, IInitialize
{
    public UILabel repairCostOnLabel;
    public UILabel repairCostOffLabel;
    public UILabel pushRLabel;

    public GameObject autoRepairOffPanel;
    public UILabel autorepairLabel;
    public UISprite autorepairSprite;
    public GameObject autoRepairOnPanel;

    [Inject(true)]
    internal AutoRepairController autoRepair
    {
        private get; set;
    }

    [Inject(true)]
    internal ChairTracker chairTracker
    {
        private get; set;
    }

    public void OnDependenciesInjected()
    {
        autoRepair.repairInfoDisplay = this;
        autoRepair.OnStartRepair += HandleOnStartRepair;
        autoRepair.OnFinishRepair += HandleOnOnFinishRepair;

        // Unity only calls Start on an active object, so the chair positioning below waits until
        // something reactivates this GameObject.
        gameObject.SetActive(false);

        autoRepairOffPanel.SetActive(false);
        autoRepairOnPanel.SetActive(true);

        repairCostOnLabel.gameObject.SetActive(false);
        repairCostOffLabel.gameObject.SetActive(false);
        pushRLabel.gameObject.SetActive(false);

        autorepairLabel.gameObject.SetActive(false);
        autorepairSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unsubscribes so the controller no longer calls handlers on a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        autoRepair.OnFinishRepair -= HandleOnOnFinishRepair;
        autoRepair.OnStartRepair -= HandleOnStartRepair;
    }

    void HandleOnStartRepair()
    {
        autoRepairOnPanel.SetActive(true);
    }

    void HandleOnOnFinishRepair()
    {
        autoRepairOnPanel.SetActive(false);
    }

    private void Start()
    {
        var chair = chairTracker.GetChair();
        // With no chair, the position stays unchanged; otherwise it sits one world unit above the
        // chair.
        if (chair != null)
            transform.position = chair.position + Vector3.up;
    }
}
