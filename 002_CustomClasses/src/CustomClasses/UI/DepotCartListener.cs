using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.UI
{
    /// <summary>
    /// Puts the cubes of an add-to-cart request into the depot's buy or sell cart, within the purchase limit.
    /// </summary>
    internal class DepotCartListener : MonoBehaviour
    {
        [Inject] internal CubeDepotCart cart { private get; set; }

        public void Listen(AddCartButtonData data)
        {
            if (!cart.ValidatePurchaseLimit(data))
                return;
            if (data.currencyType == CurrencyType.SellSC)
                cart.AmmendCartSellCubes(data.cubeType, data.numberToAdd);
            else
                cart.AmmendCartCubes(data.cubeType, data.numberToAdd, data.currencyType);
        }
    }
}
