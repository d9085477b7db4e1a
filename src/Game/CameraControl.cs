using UnityEngine;

/// <summary>
/// On the bike: keeps the main camera at its starting offset from the bike, pulled back on a
/// crash (Push) or for the finish (ShowEnd) until Reset.
/// </summary>
public class CameraControl : MonoBehaviour
{
    public Vector3 pushOffset = new Vector3(0f, 1.5f, -4f);
    public Vector3 endOffset = new Vector3(0f, 3f, -8f);
    public float followSpeed = 3f;

    Transform _camera;
    Vector3 _offset;
    Vector3 _extra;
    Vector3 _extraTarget;

    void Start()
    {
        _camera = Camera.main.transform;
        _offset = _camera.position - transform.position;
    }

    void LateUpdate()
    {
        _extra = Vector3.Lerp(_extra, _extraTarget, followSpeed * Time.deltaTime);
        _camera.position = transform.position + _offset + _extra;
    }

    public void Push()
    {
        _extraTarget = pushOffset;
    }

    public void ShowEnd()
    {
        _extraTarget = endOffset;
    }

    public void Reset()
    {
        _extraTarget = Vector3.zero;
        _extra = Vector3.zero;
    }
}
