/// <summary>
/// Passes enable or disable to its interfaceBlurEffect, doing nothing while that Unity object is
/// unassigned or destroyed.
/// </summary>
internal sealed class BlurEffectController
{
    public InterfaceBlurEffect interfaceBlurEffect;
    
    public void EnableEffect(bool enable)
    {
        if ((UnityEngine.Object)this.interfaceBlurEffect == (UnityEngine.Object)null)
            return;
        this.interfaceBlurEffect.EnableEffects(enable);
    }
}
