using Svelto.IoC;
using UnityEngine;

/// <summary>
/// The garage robot's health bar during auto repair; the repair controller fills it cube by cube.
/// </summary>
public sealed class MothershipHealthBarView : MonoBehaviour
{
    public UISlider healthSlider;

    [Inject(true)]
    internal AutoRepairController autoRepairController { private get; set; }

    int _health;
    int _maxHealth;

    void Start()
    {
        autoRepairController.healthBar = this;
    }

    internal void InitializeValues(int health, int maxHealth)
    {
        _health = health;
        _maxHealth = maxHealth;
        Refresh();
    }

    internal void AddHealth(int health)
    {
        _health = Mathf.Min(_health + health, _maxHealth);
        Refresh();
    }

    internal void InstantRepair()
    {
        _health = _maxHealth;
        Refresh();
    }

    void Refresh()
    {
        healthSlider.value = _maxHealth > 0 ? (float)_health / _maxHealth : 1f;
    }
}
