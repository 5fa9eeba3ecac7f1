using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.UI
{
    /// <summary>
    /// The depot's cart: what the buy and sell carts cost and pay, and the button that sends them.
    /// </summary>
    internal class DepotCartView : MonoBehaviour
    {
        public UILabel robotPointsCostLabel;
        public UILabel galaxyCashCostLabel;
        public UILabel sellPayLabel;

        [Inject] internal CubeDepotCart cart { private get; set; }

        void Update()
        {
            Balance cost = cart.GetCartBalance();
            robotPointsCostLabel.text = TextFormattingUtility.ToStringWithSpacing(cost.softCurrency);
            galaxyCashCostLabel.text = TextFormattingUtility.ToStringWithSpacing(cost.hardCurrency);
            sellPayLabel.text = TextFormattingUtility.ToStringWithSpacing(cart.GetSellCartBalance());
        }

        public void Buy()
        {
            cart.ProcessCart(delegate { });
        }
    }

    /// <summary>
    /// A cube button's robot-point, galaxy-cash or sell button: one cube of its type into the cart.
    /// </summary>
    internal class DepotCartButton : MonoBehaviour
    {
        public CurrencyType currencyType;

        public void OnClick()
        {
            var cube = GetComponentInParent<DepotCubeButton>();
            FindObjectOfType<DepotCartListener>().Listen(new AddCartButtonData(cube.type, currencyType, 1));
        }
    }
}
