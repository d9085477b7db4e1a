using UnityEngine;

/// <summary>
/// On the main camera: jitters its rotation a little more the faster the bike rides while racing,
/// plus a stronger one-off shake on a hit that dies away.
/// </summary>
public class CameraShaker : MonoBehaviour
{
    public float speedShakeFactor = 0.002f;   // degrees per km/h
    public float crashShakeFactor = 0.03f;    // degrees per km/h at the hit
    public float crashShakeDecay = 4f;        // degrees per second

    float _speedShake;
    float _crashShake;
    Quaternion _baseRotation;

    // The current shake in degrees (the speed part counts only while racing).
    public float shakeAmount
    {
        get { return _crashShake + (GameStateManager.state == GameState.Running ? _speedShake : 0f); }
    }

    void Start()
    {
        _baseRotation = transform.localRotation;
    }

    public void ShakeWithSpeed(float kmh)
    {
        _speedShake = Mathf.Max(0f, kmh) * speedShakeFactor;
    }

    public void CrashWithSpeed(float kmh)
    {
        _crashShake = Mathf.Max(_crashShake, kmh * crashShakeFactor);
    }

    void LateUpdate()
    {
        _crashShake = Mathf.MoveTowards(_crashShake, 0f, crashShakeDecay * Time.deltaTime);
        float a = shakeAmount;
        transform.localRotation = _baseRotation * Quaternion.Euler(Random.Range(-a, a), Random.Range(-a, a), 0f);
    }
}
