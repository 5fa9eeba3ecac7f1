/// <summary>
/// View that displays entry points and success, starts purchases, including a separate Steam path,
/// and toggles its own visibility.
/// </summary>
public interface IGalaxyCashATMView
{
    void DisplayGalaxyCashEntryPoints(GalaxyCashEntryPointTable table, string currencyView, string currency);
    void DisplaySuccess();
    void StartPurchase();
    void StartPurchaseOnSteam();
    void Show();
    void Hide();
    bool IsActive();
}
