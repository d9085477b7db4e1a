using ClientCore;
using UnityEngine.UI;

// Presents a bike (a new one the player's level unlocks): its name, price and level needed.
public class UIShowBikeWnd : WWindow
{
    public Text txtName;
    public Text txtPrice;
    public Text txtLevel;
    public int carId;
    public bool unlocked;

    public void ShowCar(int id, bool unlocked)
    {
        VehicleCfgInfo cfg = VehicleManager.instance.GetVehicleInfo(id);
        carId = id;
        this.unlocked = unlocked;
        txtName.text = cfg.name;
        txtPrice.text = cfg.gold + "";
        txtLevel.text = cfg.level + "";
    }

    // Opens the garage on the bike the new level unlocks (GaragePanel.Start reads buyBike).
    [ComBind]
    public void OnButton()
    {
        gameObject.SetActive(false);
        PlayerData.instance.buyBike = true;
        HUD.instance.settlement.OpenGarage();
    }
}
