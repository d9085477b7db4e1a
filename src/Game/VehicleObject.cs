using UnityEngine;

/// <summary>
/// A traffic car: drives along the road at curSpeed while the race runs (toward the bike on the
/// opposite lane) and reports an overtake once when the bike gets past it without hitting it.
/// </summary>
public class VehicleObject : MonoBehaviour
{
    public float curSpeed;           // moveSpeed units per second (km/h / 2.5)
    public float frontLength = 2.5f; // from posZ to the car's front
    public float backLength = 2.5f;  // from posZ to the car's back
    public bool isOnOppositeLane;
    public bool hasBeenHit;

    bool _overtaken;

    public float posX
    {
        get { return transform.position.x; }
    }

    public float posZ
    {
        get { return transform.position.z; }
    }

    void Update()
    {
        if (GameStateManager.state != GameState.Running)
        {
            return;
        }
        float step = (isOnOppositeLane ? -curSpeed : curSpeed) * Time.deltaTime;
        transform.position += new Vector3(0f, 0f, step);

        BikeControlEx bike = BikeControlEx.instance;
        if (!_overtaken && !hasBeenHit && bike != null && bike.posZ > posZ + frontLength)
        {
            _overtaken = true;
            HUD.instance.PlayOverTakeCar(true);
            HUD.instance.PlayFloatEffect(posX > bike.posX);
        }
    }

    // Hides the car (false shows it again).
    public void Deactivate(bool hide)
    {
        gameObject.SetActive(!hide);
    }
}
