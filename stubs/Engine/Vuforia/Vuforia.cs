// Stand-in for Vuforia (the AR camera SDK): trackables whose status the host sets, and the base behaviours src/Vuforia derives from.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    // A marker the camera may see. No camera here: the host calls SetStatus.
    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND = -1, UNKNOWN = 0, DETECTED = 2, TRACKED = 3, EXTENDED_TRACKED = 4 }

        [SerializeField] string mTrackableName = "";
        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public string TrackableName { get { return mTrackableName; } set { mTrackableName = value; } }
        public Status CurrentStatus { get; private set; }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            if (handler != null && !handlers.Contains(handler)) handlers.Add(handler);
        }

        // Host call: the camera now sees the marker with this status; every registered handler
        // hears (previous, new), each through Host.Guard.
        public void SetStatus(Status status)
        {
            Status prev = CurrentStatus;
            CurrentStatus = status;
            foreach (var h in handlers.ToArray()) Host.Guard(() => h.OnTrackableStateChanged(prev, status));
        }
    }

    public class WireframeBehaviour : MonoBehaviour { }
    public class ComponentFactoryStarterBehaviour : MonoBehaviour { }

    public interface IUnityPlayer { }
    public class NullUnityPlayer : IUnityPlayer { }
    public class AndroidUnityPlayer : IUnityPlayer { }
    public class IOSUnityPlayer : IUnityPlayer { }
    public class PlayModeUnityPlayer : IUnityPlayer { }

    public static class VuforiaRuntimeUtilities
    {
        public static bool IsVuforiaEnabled() { return true; }
        public static bool IsPlayMode() { return false; }
    }

    public class VuforiaAbstractBehaviour : MonoBehaviour
    {
        public IUnityPlayer UnityPlayer { get; private set; }
        public void SetUnityPlayerImplementation(IUnityPlayer player) { UnityPlayer = player; }
        protected virtual void Awake() { }
    }

    public class MaskOutAbstractBehaviour : MonoBehaviour { public Material maskMaterial; }

    // Plain behaviours with nothing to do off the device.
    public class KeepAliveAbstractBehaviour : MonoBehaviour { }
    public class VideoBackgroundAbstractBehaviour : MonoBehaviour { }
    public class VideoBackgroundManagerAbstractBehaviour : MonoBehaviour { }
    public class TurnOffAbstractBehaviour : MonoBehaviour { }
    public class VirtualButtonAbstractBehaviour : MonoBehaviour { }
    public class WebCamAbstractBehaviour : MonoBehaviour { }
    public class TextRecoAbstractBehaviour : MonoBehaviour { }
    public class UserDefinedTargetBuildingAbstractBehaviour : MonoBehaviour { }
    public class SmartTerrainTrackerAbstractBehaviour : MonoBehaviour { }
    public class ReconstructionAbstractBehaviour : MonoBehaviour { }
    public class ReconstructionFromTargetAbstractBehaviour : MonoBehaviour { }

    // Target kinds are trackables, so GetComponent<TrackableBehaviour>() finds them.
    public class MarkerAbstractBehaviour : TrackableBehaviour { }
    public class MultiTargetAbstractBehaviour : TrackableBehaviour { }
    public class ObjectTargetAbstractBehaviour : TrackableBehaviour { }
    public class WordAbstractBehaviour : TrackableBehaviour { }
    public class PropAbstractBehaviour : TrackableBehaviour { }
    public class SurfaceAbstractBehaviour : TrackableBehaviour { }
}
