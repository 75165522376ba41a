/// <summary>
/// An interstitial ad network, as InterstitialManager drives it.
/// </summary>
public interface IConnector
{
    bool CanShow { get; }

    void Initialize();

    void Show();
}
