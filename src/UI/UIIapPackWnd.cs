using ClientCore;
using UnityEngine.UI;

// An offer pack window (novice, recommend or special pack): its price, buy and close.
public class UIIapPackWnd : WWindow
{
    public Text txtPrice;
    public int iapId;

    void Start()
    {
        txtPrice.text = "$ " + IapManager.instance.GetIapInfoFromID(iapId).price;
    }

    [ComBind]
    public void OnBuy()
    {
        gameObject.SetActive(false);
        IapManager.instance.InPurchasing(IapManager.instance.GetIapInfoFromID(iapId));
    }

    [ComBind]
    public void OnClose()
    {
        IapManager.instance.GAPackage(iapId, "Close", "Player");
        gameObject.SetActive(false);
    }
}
