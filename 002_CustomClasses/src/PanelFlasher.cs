/*
 * Shows this panel, optionally with new label text, for flashTime seconds and then hides it.
 * Update counts the timer down by frame time.
 */
using UnityEngine;

public sealed class PanelFlasher : MonoBehaviour {
    public UILabel label;
    public float flashTime = 1;

    private float _hideUserNotFoundTimer;
    
    void Update() {
        if(_hideUserNotFoundTimer > 0)
        {
            _hideUserNotFoundTimer -= Time.deltaTime;
            if(_hideUserNotFoundTimer <= 0)
            {
                SetActive(false);
            }
        }
    }

    public void Flash(string s)
    {
        if (label != null)
            label.text = s;

        SetActive(true);
        // Calling again while shown restarts the full countdown. With flashTime at zero or below,
        // Update never reaches the hide step and the panel stays shown.
        _hideUserNotFoundTimer = flashTime;
    }

    private void SetActive(bool active)
    {
        this.enabled = active;
        this.gameObject.SetActive(active);
    }
}
