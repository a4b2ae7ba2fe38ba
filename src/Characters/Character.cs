/*
 * Holds a character's inspector-set references: name, avatar sprite, audio source, animator, IK
 * controller, and an optional caption panel and text.
 */
using WelmeLin.Utils;
using WelmeLin.OvrScripts;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.Characters
{
    public class Character : MonoBehaviour
    {
        public string Name;
        public Sprite Avatar;
        public AudioSource AudioSource;
        public Animator Animator;
        public FinalIkController IkController;
        public bool UseCustomCaptions;
        public CanvasGroup CaptionsPanel;
        public Text CaptionsText;
    }
}
