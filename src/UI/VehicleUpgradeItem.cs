using UnityEngine;
using UnityEngine.UI;

// One upgrade button of the garage: the next level's cost of its attribute, or MAX at the top.
public class VehicleUpgradeItem : MonoBehaviour
{
    public Text txtPrice;
    public bool isMax;
    public int price;

    public void SetLevelUpInfo(VehicleLevelUpInfo info, int index)
    {
        isMax = info == null;
        price = isMax ? 0 : info.consumeGold[index];
        txtPrice.text = isMax ? "MAX" : price + "";
    }
}
