/*
 * Sequence action that switches PlayerViewsManager to the configured view, which also raises
 * OnPlayerViewChanged, and finishes in the same call.
 */
using UnityEngine;
using WelmeLin.Utils;
using WelmeLin.PlayerCamera;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Player/Set Player View")]
    public class SetPlayerView : SequenceAction
    {
        [SerializeField] private PlayerViewType _viewType = PlayerViewType.Gameplay;

        public override void InternalPlay()
        {
            Singleton<PlayerViewsManager>.Instance.SetPlayerView(_viewType);
            Finish();
        }

        public override void Stop()
        {
        }

        public override void Undo()
        {
        }

        /// <summary>
        /// Skip applies the view too, so later steps see the same active rigs as after a normal
        /// play.
        /// </summary>
        public override void Skip()
        {
            Singleton<PlayerViewsManager>.Instance.SetPlayerView(_viewType);
            Finish();
        }
    }
}
