/*
 * Shows the mega SMG kill count as text and registers itself with its presenter once injected.
 */
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    public class MegaSmgKillCountView : MonoBehaviour, IInitialize
    {
        public UILabel killCountLabel;

        [Inject(true)] internal MegaSmgKillCountPresenter presenter { private get; set; }

        public void OnDependenciesInjected()
        {
            // Registration is skipped when no presenter was injected.
            if (presenter != null)
                presenter.RegisterView(this);
        }

        public void SetKillCountLabel(uint val)
        {
            killCountLabel.text = val.ToString();
        }
    }
}
