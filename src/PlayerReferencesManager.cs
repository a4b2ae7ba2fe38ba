/*
 * On VR, finds the VR rig's hand meshes, palm transforms and interactive hands by fixed child
 * paths and exposes them to other code. It runs in Start, after the Awake in which
 * PlayerViewsManager creates the rig. On other platforms every property stays null and the list
 * stays empty.
 */
using System.Collections.Generic;
using UnityEngine;
using WelmeLin.PlayerCamera;
using WelmeLin.InteractiveObjects;
using WelmeLin.Utils;
using WelmeLin.Platforms;

public class PlayerReferencesManager : Singleton<PlayerReferencesManager>
{
    private SkinnedMeshRenderer _vrPlayerHandMeshRight;
    private SkinnedMeshRenderer _vrPlayerHandMeshLeft;
    private Transform _vrPlayerHandPalmRight;
    private Transform _vrPlayerHandPalmLeft;

    private List<InteractiveHand> _vrInteractiveHands = new List<InteractiveHand>();

    public SkinnedMeshRenderer VrPlayerHandMeshRight { get { return _vrPlayerHandMeshRight; } }
    public SkinnedMeshRenderer VrPlayerHandMeshLeft { get { return _vrPlayerHandMeshLeft; } }
    public Transform VrPlayerHandPalmRight { get { return _vrPlayerHandPalmRight; } }
    public Transform VrPlayerHandPalmLeft { get { return _vrPlayerHandPalmLeft; } }
    public List<InteractiveHand> VrInteractiveHands { get { return _vrInteractiveHands; } }

    void Start()
    {
        if (!PlatformManager.IsVr)
            return;

        Transform vrPlayer = PlayerViewsManager.Instance.VrPlayer.transform;
        // These paths must match the rig prefab's hierarchy; a renamed child makes Find return
        // null and the GetComponent call throw.
        _vrPlayerHandMeshRight = vrPlayer.Find("Hand Models/LoPoly_Hands_Right_Rig/LoPoly_Hand_Mesh_Right").GetComponent<SkinnedMeshRenderer>();
        _vrPlayerHandMeshLeft = vrPlayer.Find("Hand Models/LoPoly_Hands_Left_Rig/LoPoly_Hand_Mesh_Left").GetComponent<SkinnedMeshRenderer>();
        _vrPlayerHandPalmRight = vrPlayer.Find("Hand Models/LoPoly_Hands_Right_Rig/R_Wrist/R_Palm");
        _vrPlayerHandPalmLeft = vrPlayer.Find("Hand Models/LoPoly_Hands_Left_Rig/L_Wrist/L_Palm");
        // The right hand is added first, so index 0 is the right hand and index 1 the left.
        _vrInteractiveHands.Add(vrPlayer.Find("Hand Models/LoPoly_Hands_Right_Rig/R_Wrist/R_Palm/RightInteractiveHand").GetComponent<InteractiveHand>());
        _vrInteractiveHands.Add(vrPlayer.Find("Hand Models/LoPoly_Hands_Left_Rig/L_Wrist/L_Palm/LeftInteractiveHand").GetComponent<InteractiveHand>());
    }
}
