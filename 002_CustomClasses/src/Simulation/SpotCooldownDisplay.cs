/*
 * Shows a spot cooldown: it plays an animation and counts the remaining seconds down on a label.
 * Start caches the Animation and registers this view with the injected spot manager. Register
 * subscribes StartCooldown to the manager's cooldown event, and OnDestroy unsubscribes it.
 */
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    public sealed class SpotCooldownDisplay : MonoBehaviour
    {
        [Inject(true)]
        internal ISpotManager spotManager { private get; set; }

        public GameObject AnimationRoot;

        public UILabel TimeLabel;
        public string CooldownAnimation = string.Empty;

        private Animation _animation;

        private float _cooldownTimeRemaining;

        private void Start()
        {
            _animation = AnimationRoot.GetComponent<Animation>();
            spotManager.RegisterView(this);
        }

        private void OnDestroy()
        {
            Unregister();
        }

        private void Update()
        {
            // Counting runs only while time remains; once it drops below zero the label is
            // cleared, and later frames skip this block.
            if (_cooldownTimeRemaining > 0)
            {
                _cooldownTimeRemaining -= Time.deltaTime;
                if (_cooldownTimeRemaining < 0f)
                {
                    TimeLabel.text = string.Empty;
                }
                else
                {
                    // "N" gives a culture-formatted number with the culture's default decimals,
                    // e.g. 3.456 shows as "3.46" in en-US.
                    TimeLabel.text = _cooldownTimeRemaining.ToString("N");
                }
            }
        }

        private void StartCooldown(float cooldownTime)
        {
            // Triggers are ignored while the object is inactive or the component is disabled, so
            // neither the time nor the animation changes.
            if (gameObject.activeInHierarchy && enabled)
            {
                _cooldownTimeRemaining = cooldownTime;

                // Rewind after Play restarts the clip from its beginning if it was already
                // playing.
                _animation.Play(CooldownAnimation);
                _animation.Rewind();
            }
        }

        internal void Register()
        {
            spotManager.SpotCooldownTriggered += StartCooldown;
        }

        private void Unregister()
        {
            spotManager.SpotCooldownTriggered -= StartCooldown;
        }
    }
}
