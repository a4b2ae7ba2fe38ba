/*
 * Sequence step that never finishes on its own when played; only Skip, or some other caller of
 * Finish, ends it.
 */
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Wait/Wait")]
    public class Wait : SequenceAction
    { 
        public override void InternalPlay()
        {

        }

        public override void Skip()
        {
            Finish();
        }
    }
}
