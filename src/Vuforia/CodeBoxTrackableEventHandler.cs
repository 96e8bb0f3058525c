/*
 * Shows or hides a tracked target's content as Vuforia reports tracking. Start registers this
 * component with the TrackableBehaviour on the same object. On each status change, a detected,
 * tracked or extended-tracked target enables every Renderer and Collider beneath it; any other
 * status disables them and sends the first child's Animator back to idle.
 */
using UnityEngine;
using System.Collections;

namespace Vuforia
{
    public class CodeBoxTrackableEventHandler : MonoBehaviour,
                                            ITrackableEventHandler
    {
        #region PRIVATE_MEMBER_VARIABLES

        private TrackableBehaviour mTrackableBehaviour;

        #endregion // PRIVATE_MEMBER_VARIABLES

        #region UNTIY_MONOBEHAVIOUR_METHODS

        void Start()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            // Without a TrackableBehaviour, nothing is registered and this component never
            // receives status changes.
            if (mTrackableBehaviour)
            {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }

        }

        #endregion // UNTIY_MONOBEHAVIOUR_METHODS

        #region PUBLIC_METHODS

        /// <summary>
        /// 本次跟踪状态
        /// </summary>
        public void OnTrackableStateChanged(
                                        TrackableBehaviour.Status previousStatus,
                                        TrackableBehaviour.Status newStatus)
        {
            // Any other status, such as NOT_FOUND, counts as lost.
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED ||
                newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                OnTrackingFound();
            }
            else
            {
                OnTrackingLost();
            }
        }

        #endregion // PUBLIC_METHODS

        #region PRIVATE_METHODS


        /// <summary>
        /// 跟踪中,开启所有Renderer和Collider来响应手势即触发器
        /// </summary>
        private void OnTrackingFound()
        {
            // Passing true includes inactive children, so their components are switched too and
            // are ready when those objects activate.
            Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
            Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

            // Enable rendering:
            foreach (Renderer component in rendererComponents)
            {
                component.enabled = true;
            }

            // Enable colliders:
            foreach (Collider component in colliderComponents)
            {
                component.enabled = true;
            }

            // Status changes only arrive after registration, so mTrackableBehaviour is set here.
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
        }

        /// <summary>
        /// 停止跟踪要关掉所有的Renderer和Collider,主要用于关掉碰撞,和关闭U3D的默认行为
        /// </summary>
        private void OnTrackingLost()
        {
            Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
            Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

            // Disable rendering:
            foreach (Renderer component in rendererComponents)
            {
                component.enabled = false;
            }

            // Disable colliders:
            foreach (Collider component in colliderComponents)
            {
                component.enabled = false;
            }

            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");

            // The first direct child must exist and carry an Animator; an object with no children
            // throws at the index below.
            ArrayList arrayList = new ArrayList();


            foreach (Transform child in gameObject.transform)
            {
                arrayList.Add(child);
            }
            Transform childObject = arrayList[0] as Transform;
            childObject.GetComponent<Animator>().SetTrigger("idle");
        }

        #endregion // PRIVATE_METHODS
    }
}
