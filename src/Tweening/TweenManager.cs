/*
 * Wraps DOTween so callers can move, rotate, scale or aim an object in one call. Each method
 * starts one tween on the object's transform or on a Rigidbody, with a start delay and, for
 * transform tweens, an ease that defaults to InOutSine. No tween is returned, so callers stop them
 * through CancelTweensOnGameObject, which kills by target.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelmeLin.Utils;


namespace WelmeLin.Tweening
{
    public class TweenManager : Singleton<TweenManager>
    {
        public void LookAt(GameObject targetGameObject, Vector3 lookTarget, float duration, float delay = 0f)
        {
            // LookAt always uses InOutSine; unlike the other transform methods it takes no ease
            // argument.
            targetGameObject.transform.DOLookAt(lookTarget, duration).SetEase(Ease.InOutSine).SetDelay(delay);
        }

        public void ScaleTo(GameObject targetGameObject, Vector3 targetScale, float duration, float delay = 0f, Ease easeType = Ease.InOutSine)
        {
            targetGameObject.transform.DOScale(targetScale, duration).SetEase(easeType).SetDelay(delay);
        }

        public void MoveTo(GameObject targetGameObject, Vector3 targetPos, float duration, float delay = 0f, Ease easeType = Ease.InOutSine)
        {
            targetGameObject.transform.DOMove(targetPos, duration).SetEase(easeType).SetDelay(delay);
        }
        
        public void MoveToThenReparent(GameObject targetGameObject, Transform newParent, Vector3 targetPos, float duration, float delay = 0f, Ease easeType = Ease.InOutSine)
        {
            // The new parent is set only when the move completes; a tween killed without complete
            // never runs OnComplete, so the parent stays unchanged.
            targetGameObject.transform.DOMove(targetPos, duration).SetEase(easeType).SetDelay(delay).OnComplete(() => { Reparent(targetGameObject, newParent); });
        }

        private void Reparent(GameObject targetGameObject, Transform newParent)
        {
            // Setting parent directly keeps the world position, so the object stays where the move
            // ended.
            targetGameObject.transform.parent = newParent;
        }
        
        public void MoveToLocal(GameObject targetGameObject, Vector3 targetLocalPos, float duration, float delay = 0f, Ease easeType = Ease.InOutSine)
        {
            // The target is in the parent's local space, unlike MoveTo, which uses world space.
            targetGameObject.transform.DOLocalMove(targetLocalPos, duration).SetEase(easeType).SetDelay(delay);
        }

        public void RotateTo(GameObject targetGameObject, Vector3 targetEuler, float duration, float delay = 0f, Ease easeType = Ease.InOutSine)
        {
            targetGameObject.transform.DORotate(targetEuler, duration).SetEase(easeType).SetDelay(delay);
        }

        public void MoveToRigidbody(Rigidbody rigidbody, Vector3 targetPos, float duration, float delay = 0f)
        {
            // Rigidbody tweens use DOTween's default ease rather than InOutSine and take no ease
            // argument.
            rigidbody.DOMove(targetPos, duration).SetDelay(delay);
        }
        
        public void RotateToRigidbody(Rigidbody rigidbody, Vector3 targetEuler, float duration, float delay = 0f)
        {
            rigidbody.DORotate(targetEuler, duration).SetDelay(delay);
        }

        public void CancelTweensOnGameObject(GameObject gameObjectToCancel, bool complete = false)
        {
            // Tweens started through this manager have the object's transform or rigidbody as their
            // target, so those are killed as well as the object itself.
            DOTween.Kill(gameObjectToCancel, complete);
            DOTween.Kill(gameObjectToCancel.transform, complete);
            // With complete true, killed tweens jump to their end values and fire OnComplete, so a
            // MoveToThenReparent still reparents.
            if (gameObjectToCancel.GetComponent<Rigidbody>() != null)
                DOTween.Kill(gameObjectToCancel.GetComponent<Rigidbody>(), complete);
        }
    }
}
