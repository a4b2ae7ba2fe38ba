/*
 * Sequence step that sets the lock state of topic selection buttons from the user's enrolment
 * data. UpdateButtons walks _topicButtons in order with an index counter. On mobile it matches
 * each entry's TopicId against three known ids, looks first in the enrolment lists held by the
 * APICalls component, and falls back to the statuses returned by AuthenticationManager.Read(). The
 * result is applied through Unlocked_Completed, Unlocked_NotCompleted or Locked, which drive the
 * button proxy, padlock animator and background objects. On VR every button is unlocked. Awake
 * must run before UpdateButtons so that authManager is set.
 */
using Newtonsoft.Json;
using WelmeLin.InteractiveObjects;
using WelmeLin.Platforms;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Database/Toggle Interactive Topic Buttons")]
    public class ToggleInteractiveTopicButtons : SequenceAction
    {
        /// <summary>
        /// An entry's position in this list is the index that UpdateButtons passes to the state
        /// methods. Every reference in an entry must be set, because the state methods dereference
        /// each one without checks.
        /// </summary>
        [SerializeField] public List<TopicButton> _topicButtons = new List<TopicButton>();

        public GameObject topicSelectionWindow;
        /// <summary>
        /// Set in Awake and read only for its skillStatus_ comparison values.
        /// </summary>
        private AuthenticationManager authManager;

        private string StatusAnim_Unlocked = "TopicUnlocked";
        private string StatusAnim_Unlocking = "TopicUnlocking";
        private string StatusAnim_Locked = "TopicLocked";
        private string StatusAnim_Completed = "TopicCompleted";

        [Serializable]
        public class TopicButton
        {
            public string TopicId;
            public InteractiveButtonProxy ButtonProxy;
            public Animator PadLock;
            public GameObject PurchaseButton;
            public GameObject LockedBackground;
            public GameObject UnlockedBackground;
        }

        public override void InternalPlay()
        {
            // The buttons are rebuilt each time the step plays, so enrolment changes made since
            // the last play are picked up.
            UpdateButtons();            
        }

        private void Awake()
        {
            // Expects a GameObject tagged APICalls that carries an AuthenticationManager
            // component. If none exists, FindGameObjectWithTag returns null and the GetComponent
            // call throws.
            authManager = GameObject.FindGameObjectWithTag("APICalls").GetComponent<AuthenticationManager>();
        }

        /// <summary>
        /// Processes all enrolments to see which skills are unlocked
        /// for this user
        /// </summary>
        public void UpdateButtons()
        {
            // A foreach loop gives no index, so this counter tracks topicButton's position. It is
            // incremented at the end of every iteration, even when the TopicId matches no branch.
            int currentButtonInLoop = 0;
            Debug.Log("Updating Topic Buttons");
            topicSelectionWindow.SetActive(true); // Must be active to check status on current enrolments
            
            // The same tagged object must also carry an APICalls component, which holds the
            // enrolment lists read below.
            APICalls apiCalls = GameObject.FindGameObjectWithTag("APICalls").GetComponent<APICalls>();

            foreach (TopicButton topicButton in _topicButtons)
            {
                Debug.Log("Current Loop " + currentButtonInLoop);

                // On mobile the state comes from enrolment data. A TopicId that matches none of
                // the three ids leaves its button untouched.
                if (PlatformManager.IsMobile)
                {
                    if (topicButton.TopicId == "fa_drsabcd")
                    {
                        // The names, ids and status lists are indexed together. Example: if the
                        // names list is [CPR_Description, DRSABCD_Description], index is 1 and the
                        // status is read from enrolmentIDStatusToUpdate[1].
                        if (apiCalls.enrolmentIDNamesToUpdate.Contains(apiCalls.DRSABCD_Description))
                        {
                            Debug.Log("Has Login data");
                            var index = apiCalls.enrolmentIDNamesToUpdate.IndexOf(apiCalls.DRSABCD_Description);
                            var enrolment = apiCalls.enrolmentIDsToUpdate[index];

                            // A status other than Completed, Started or Enrolled matches neither
                            // branch and leaves the button as it was.
                            if (apiCalls.enrolmentIDStatusToUpdate[index] == "Completed")
                            {
                                Unlocked_Completed(currentButtonInLoop);
                            }
                            else if (apiCalls.enrolmentIDStatusToUpdate[index] == "Started" || apiCalls.enrolmentIDStatusToUpdate[index] == "Enrolled")
                            {
                                Unlocked_NotCompleted(currentButtonInLoop);
                            }
                        }
                        else if (AuthenticationManager.Read().drsabcd_status != null && AuthenticationManager.Read().drsabcd_status != string.Empty)
                        {
                            Debug.Log(AuthenticationManager.Read().drsabcd_status);
                            // For this topic, any non-empty status other than completed unlocks
                            // the button. The other two topics also require started or enrolled.
                            if (AuthenticationManager.Read().drsabcd_status == authManager.skillStatus_Completed)
                            {
                                Unlocked_Completed(currentButtonInLoop);
                            }
                            else
                            {
                                Debug.Log("Unlocking" + currentButtonInLoop);
                                Unlocked_NotCompleted(currentButtonInLoop);
                            }
                        }
                        else
                        {
                            // With neither an enrolment nor a stored status, this topic is not
                            // locked; the button keeps whatever state it already had.
                            Debug.Log("Attempting to lock DRSABCD. But drsabcd should never lock. Report to ROBIN if you see this message");
                        }
                    }

                    // Same lookup order as above, except that with no data at all the button is
                    // locked and its purchase button is shown.
                    if (topicButton.TopicId == "fa_cpr")
                    {
                        if (apiCalls.enrolmentIDNamesToUpdate.Contains(apiCalls.CPR_Description))
                        {
                            var index = apiCalls.enrolmentIDNamesToUpdate.IndexOf(apiCalls.CPR_Description);
                            var enrolment = apiCalls.enrolmentIDsToUpdate[index];

                            if (apiCalls.enrolmentIDStatusToUpdate[index] == "Completed")
                            {
                                Unlocked_Completed(currentButtonInLoop);
                            }
                            else if (apiCalls.enrolmentIDStatusToUpdate[index] == "Started" || apiCalls.enrolmentIDStatusToUpdate[index] == "Enrolled")
                            {
                                Unlocked_NotCompleted(currentButtonInLoop);
                            }
                        }
                        else if (AuthenticationManager.Read().cpr_status != null && AuthenticationManager.Read().cpr_status != string.Empty)
                        {
                            if (AuthenticationManager.Read().cpr_status == authManager.skillStatus_Completed)
                            {
                                Unlocked_Completed(currentButtonInLoop);
                            }
                            else if (AuthenticationManager.Read().cpr_status == authManager.skillStatus_Started || AuthenticationManager.Read().cpr_status == authManager.skillStatus_Enrolled)
                            {
                                Unlocked_NotCompleted(currentButtonInLoop);
                            }
                        }
                        else
                        {
                            Locked(currentButtonInLoop);
                        }
                    }

                    // Same rules as the previous topic, using Defib_Description and defib_status.
                    if (topicButton.TopicId == "fa_defib")
                    {
                        if (apiCalls.enrolmentIDNamesToUpdate.Contains(apiCalls.Defib_Description))
                        {
                            var index = apiCalls.enrolmentIDNamesToUpdate.IndexOf(apiCalls.Defib_Description);
                            var enrolment = apiCalls.enrolmentIDsToUpdate[index];

                            if (apiCalls.enrolmentIDStatusToUpdate[index] == "Completed")
                            {
                                Unlocked_Completed(currentButtonInLoop);
                            }
                            else if (apiCalls.enrolmentIDStatusToUpdate[index] == "Started" || apiCalls.enrolmentIDStatusToUpdate[index] == "Enrolled")
                            {
                                Unlocked_NotCompleted(currentButtonInLoop);
                            }
                        }
                        else if (AuthenticationManager.Read().defib_status != null && AuthenticationManager.Read().defib_status != string.Empty)
                        {
                            if (AuthenticationManager.Read().defib_status == authManager.skillStatus_Completed)
                            {
                                Unlocked_Completed(currentButtonInLoop);
                            }
                            else if (AuthenticationManager.Read().defib_status == authManager.skillStatus_Started || AuthenticationManager.Read().defib_status == authManager.skillStatus_Enrolled)
                            {
                                Unlocked_NotCompleted(currentButtonInLoop);
                                Debug.Log("Unlocking Defib " + currentButtonInLoop);
                            }
                        }
                        else
                        {
                            Locked(currentButtonInLoop);
                        }
                    }
                }
                else if (PlatformManager.IsVr)
                {
                    // On VR every listed entry is unlocked as not completed, with no enrolment
                    // check.
                    Unlocked_NotCompleted(currentButtonInLoop);
                }
                currentButtonInLoop++;
            }
        }

        /// <summary>
        /// Displays unlocked -> locked padlock animator, unlocked state
        /// </summary>
        /// <param name="currentButtonInLoop">The currently looped over button</param>
        public void Unlocked_NotCompleted(int currentButtonInLoop)
        {
            // The index must be valid for _topicButtons, or the List indexer throws
            // ArgumentOutOfRangeException. The padlock is switched by state name through
            // Animator.Play.
            _topicButtons[currentButtonInLoop].ButtonProxy.CanPress = true;
            _topicButtons[currentButtonInLoop].PadLock.Play("Unlocked");

            _topicButtons[currentButtonInLoop].UnlockedBackground.SetActive(true);
            _topicButtons[currentButtonInLoop].LockedBackground.SetActive(false);
            _topicButtons[currentButtonInLoop].PurchaseButton.SetActive(false);
        }

        /// <summary>
        /// Displays unlocked -> completed padlock animator, unlocked state
        /// </summary>
        /// <param name="currentButtonInLoop">The currently looped over button</param>
        public void Unlocked_Completed(int currentButtonInLoop)
        {
            // Differs from Unlocked_NotCompleted only in the padlock state it plays.
            _topicButtons[currentButtonInLoop].ButtonProxy.CanPress = true;
            _topicButtons[currentButtonInLoop].PadLock.Play("Completed");

            _topicButtons[currentButtonInLoop].UnlockedBackground.SetActive(true);
            _topicButtons[currentButtonInLoop].LockedBackground.SetActive(false);
            _topicButtons[currentButtonInLoop].PurchaseButton.SetActive(false);
        }

        /// <summary>
        /// Displays unlocked -> locked padlock animator, locked state
        /// </summary>
        /// <param name="currentButtonInLoop">The currently looped over button</param>
        public void Locked(int currentButtonInLoop)
        {
            // The reverse of the two unlocked methods: pressing is blocked, and the locked
            // background and purchase button are shown while the unlocked background is hidden.
            _topicButtons[currentButtonInLoop].ButtonProxy.CanPress = false;
            _topicButtons[currentButtonInLoop].PadLock.Play("Locked");

            _topicButtons[currentButtonInLoop].UnlockedBackground.SetActive(false);
            _topicButtons[currentButtonInLoop].LockedBackground.SetActive(true);
            _topicButtons[currentButtonInLoop].PurchaseButton.SetActive(true);
        }

        public override void Skip()
        {
            // Skipping finishes without touching any button.
            Finish();
        }
    }
}
