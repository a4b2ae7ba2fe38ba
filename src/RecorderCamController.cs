using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using Debug = UnityEngine.Debug;

#pragma warning disable 0219

public class RecorderCamController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Global switch, so headset rendering stops for every camera, not only this one.
        XRSettings.enabled = false;
    }
}
