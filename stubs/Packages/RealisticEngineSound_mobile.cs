// Stand-in for an engine sound asset: derives the engine sound pitch from the current RPM.
using System;
using UnityEngine;

/// <summary>Engine sound; pitch follows engineCurrentRPM / maxRPMLimit.</summary>
public class RealisticEngineSound_mobile : MonoBehaviour
{
    public float maxRPMLimit;
    public float engineCurrentRPM;
    public float pitch;

    void Update()
    {
        pitch = maxRPMLimit > 0f ? Math.Clamp(engineCurrentRPM / maxRPMLimit, 0f, 1f) : 0f;
    }
}
