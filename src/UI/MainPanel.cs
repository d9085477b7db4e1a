using ClientCore;
using UnityEngine;

// The main menu: it shows the bike in use; when that changes, the preview bike is replaced at the same angle.
public class MainPanel : MonoBehaviour
{
    public static MainPanel instance
    {
        get { return TSingletonn<MainPanel>.Instance; }
    }

    public bool changebike;

    // Before GaragePanel.Start, which takes this model (PlayerData.curPreviewMotor) as the one on show.
    void Awake()
    {
        LoadBikeInUse(new Vector3(0f, 120f, 0f));
    }

    void Update()
    {
        // The garage shows its own preview: the main menu reloads once the garage is closed.
        if (!changebike || (GaragePanel.instance != null && GaragePanel.instance.isActiveAndEnabled))
        {
            return;
        }
        changebike = false;
        GameObject old = PlayerData.instance.curPreviewMotor;
        Vector3 angles = new Vector3(0f, 120f, 0f);
        if (old != null)
        {
            angles = old.transform.localEulerAngles;
            Destroy(old);
        }
        LoadBikeInUse(angles);
    }

    void LoadBikeInUse(Vector3 angles)
    {
        VehicleManager.instance.LoadPreviewModel(VehicleManager.instance.GetVehicleInfo(PlayerData.instance.curUseVehicle), angles);
    }
}
