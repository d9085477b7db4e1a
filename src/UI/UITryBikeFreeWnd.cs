using ClientCore;
using UnityEngine.UI;

// What the free-bike window's button does: take the free ride, or buy the bike.
public enum TryFreeBkeState
{
    Show,
    Buy,
}

// Offers a bike the player doesn't own: a free ride on it (Show) or buying it after the ride (Buy).
public class UITryBikeFreeWnd : WWindow
{
    public Text txtTitle;
    public Text txtContent;
    public Text txtButton;
    public int carId;
    public TryFreeBkeState state;

    public void ShowCar(string title, string text, string button, int id, TryFreeBkeState state)
    {
        txtTitle.text = title;
        txtContent.text = text;
        txtButton.text = button;
        carId = id;
        this.state = state;
    }

    [ComBind]
    public void OnButton()
    {
        gameObject.SetActive(false);
        if (state == TryFreeBkeState.Show)
        {
            PlayerData.instance.UseFreeBike = true;
            LevelManager.instance.ResetLevel();
            return;
        }
        VehicleCfgInfo cfg = VehicleManager.instance.GetVehicleInfo(carId);
        if (PlayerData.instance.gold >= cfg.gold)
        {
            PlayerData.instance.Buy(cfg);
            PlayerData.instance.gold -= cfg.gold;
            PlayerData.instance.Save();
        }
        else
        {
            IapManager.instance.InPurchasing(IapManager.instance.GetIapInfoWithNeedGold(cfg.gold - PlayerData.instance.gold));
        }
    }
}
