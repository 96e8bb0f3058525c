using UnityEngine;
using Vuforia;

namespace Vuforia
{
#region PUBLIC_ABSTRACT_CLASSES

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
///
/// Changes made to this file could be overwritten when upgrading the Vuforia version.
/// When implementing custom event handler behavior, consider inheriting from this class instead.
/// </summary>
public class WireframeTrackableEventHandler : MonoBehaviour,
                                              ITrackableEventHandler
{
    #region PRIVATE_MEMBER_VARIABLES

    /// <summary>
    /// Assigned in Start. It stays null when this object has no TrackableBehaviour, and then no
    /// tracking callbacks are ever delivered.
    /// </summary>
    private TrackableBehaviour mTrackableBehaviour;

    #endregion // PRIVATE_MEMBER_VARIABLES



    #region UNTIY_MONOBEHAVIOUR_METHODS

    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        // Registration only happens when a TrackableBehaviour sits on this same object. Without
        // one the handler never hears about found or lost states.
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    #endregion // UNTIY_MONOBEHAVIOUR_METHODS
    #region PUBLIC_METHODS

    /// <summary>
    ///     Implementation of the ITrackableEventHandler function called when the
    ///     tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(
        TrackableBehaviour.Status previousStatus,
        TrackableBehaviour.Status newStatus)
    {
        // Both DETECTED and TRACKED count as found. Every other status, including ones not named
        // here, hides the content.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED)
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


    private void OnTrackingFound()
    {
        // Passing true includes components on inactive children, so content under disabled child
        // objects is switched too.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
        // Wireframe components are toggled along with renderers and colliders, so wireframe
        // drawing follows the same found and lost state.
        WireframeBehaviour [] Wfs  = GetComponentsInChildren<WireframeBehaviour>(true);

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

        foreach (WireframeBehaviour component in Wfs)
        {
            component.enabled = true;
        }

        // mTrackableBehaviour is set here, because callbacks only arrive after Start has
        // registered with it.
        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
    }
    


    /// <summary>
    /// This mirrors OnTrackingFound. Components are disabled rather than destroyed, so a later
    /// detection can enable them again.
    /// </summary>
    private void OnTrackingLost()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
        WireframeBehaviour[] Wfs = GetComponentsInChildren<WireframeBehaviour>(true);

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

        foreach (WireframeBehaviour component in Wfs)
        {
            component.enabled = false;
        }

        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
    }

    #endregion // PRIVATE_METHODS
}
#endregion //class

#region PUBLIC_CLASSES

/// <summary>
/// A component which enables KEEP tracking.
/// </summary>
[RequireComponent(typeof(VuforiaBehaviour))]
public class KeepAliveBehaviour : KeepAliveAbstractBehaviour
{
}
#endregion

#region PUBLIC_CLASSES
/// <summary>
/// A behaviour that is attached to a Unity Camera object in order to allow us to render the camera feed for AR.
/// </summary>
[RequireComponent(typeof(Camera))]
public class VideoBackgroundBehaviour : VideoBackgroundAbstractBehaviour
{ }
#endregion

#region PUBLIC_CLASSES

/// <summary>
/// A behaviour that can overrides the global behaviour to hide augmentation content when tracking is inactive.
/// </summary>
public class TurnOffBehaviour : TurnOffAbstractBehaviour
{
    #region PROTECTED_MEMBER_VARIABLES

    /// <summary>
    /// Destroys the renderer and mesh filter components on this game object.
    /// </summary>
    protected void Awake()
    {
        // The mesh is stripped only while Vuforia is enabled. Otherwise the renderer and mesh
        // filter stay in place.
        if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
        {
            var mr = GetComponent<MeshRenderer>();
            Destroy(mr);
            var mf = GetComponent<MeshFilter>();
            Destroy(mf);
        }
    }
    #endregion
}
#endregion

#region PUBLIC_CLASSES


/// <summary>
/// A component which represents a Smart Terrain prop.
/// </summary>
public class PropBehaviour : PropAbstractBehaviour
{ }
#endregion



#region PUBLIC_CLASSES

/// <summary>
/// A behaviour that is used to replace textured Face panels on a model with a solid color masking material.
/// </summary>
public class MaskOutBehaviour : MaskOutAbstractBehaviour
{
    #region PROTECTED_MEMBER_VARIABLES

    /// <summary>
    /// Sets all materials on this game object to be the mask material.
    /// </summary>
    protected void Start()
    {
        if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
        {
            var renderer = GetComponent<Renderer>();
            var numMaterials = renderer.materials.Length;

            // A single slot takes the mask through sharedMaterial. More slots need a new array of
            // the same length so every slot is masked.
            if (numMaterials == 1)
            {
                renderer.sharedMaterial = maskMaterial;
            }
            else
            {
                // For example, three material slots give an array of three references to the same
                // mask material.
                var newMat = new Material[numMaterials];
                for (int i = 0; i < numMaterials; ++i)
                {
                    newMat[i] = maskMaterial;
                }
                renderer.sharedMaterials = newMat;
            }
        }
    }
    #endregion
}
#endregion

#region PUBLIC_CLASSES

/// <summary>
/// A behaviour that overrides the global behaviour to hide augmentation content when tracking is inactive.
/// </summary>
public class TurnOffWordBehaviour : MonoBehaviour
{
    #region PROTECTED_MEMBER_VARIABLES

    /// <summary>
    /// Destroys the renderer component on this game object and the gameobject
    /// called "Text".
    /// </summary>
    protected void Awake()
    {
        if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
        {
            var mr = GetComponent<MeshRenderer>();
            Destroy(mr);

            // A child named "Text" is looked up here. If none exists, only the renderer is
            // removed.
            var child = transform.FindChild("Text");
            if (child != null)
            {
                Destroy(child.gameObject);
            }
        }
    }
    #endregion
}
#endregion

#region PUBLIC_CLASSES

/// <summary>
/// The central Vuforia behaviour; it sets the platform specific unity player before Vuforia starts.
/// </summary>
public class VuforiaBehaviour : VuforiaAbstractBehaviour
{
    #region PRIVATE_MEMBER_VARIABLES

    /// <summary>
    /// This cache is filled lazily by Instance and stays null until a VuforiaBehaviour exists in
    /// the scene.
    /// </summary>
    private static VuforiaBehaviour mVuforiaBehaviour = null;
    #endregion // PRIVATE_MEMBER_VARIABLES

    #region PUBLIC_STATIC_PROPERTIES

    /// <summary>
    /// Returns the singleton instance of the VuforiaBehaviour
    /// </summary>
    public static VuforiaBehaviour Instance
    {
        get
        {
            // Unity's overloaded == treats a destroyed object as null, so a destroyed instance
            // triggers a fresh search.
            if (mVuforiaBehaviour == null)
            {
                // FindObjectOfType returns null when no active instance exists, and then every
                // access searches again.
                mVuforiaBehaviour =  FindObjectOfType<VuforiaBehaviour>();
            }
            return mVuforiaBehaviour;
        }
    }
    #endregion // PUBLIC_STATIC_PROPERTIES



    #region UNITY_MONOBEHAVIOUR_METHODS

    protected override void Awake()
    {
        // This is the fallback for any platform not matched below that is also not play mode.
        IUnityPlayer unityPlayer = new NullUnityPlayer();

        if (Application.platform == RuntimePlatform.Android)
        {
            unityPlayer = new AndroidUnityPlayer();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            unityPlayer = new IOSUnityPlayer();
        }
        else if (VuforiaRuntimeUtilities.IsPlayMode())
        {
            unityPlayer = new PlayModeUnityPlayer();
        }

        // set the platform specific unity player implementation
        SetUnityPlayerImplementation(unityPlayer);

        gameObject.AddComponent<ComponentFactoryStarterBehaviour>();

        // This call comes last, so the player implementation and the factory starter component are
        // in place when the base Awake runs.
        base.Awake();
    }

    #endregion // UNITY_MONOBEHAVIOUR_METHODS
}
#endregion


#region PUBLIC_CLASSES
/// <summary>
/// A behaviour that is attached to a Unity Camera in order to allow us to override the rendering for the Vuforia Video Background.
/// </summary>
public class VideoBackgroundManager : VideoBackgroundManagerAbstractBehaviour
{
    #region PRIVATE_MEMBER_VARIABLES

    /// <summary>
    /// Filled lazily by Instance, the same way as the VuforiaBehaviour singleton.
    /// </summary>
    private static VideoBackgroundManager mInstance = null;
    #endregion // PRIVATE_MEMBER_VARIABLES

    #region PUBLIC_STATIC_PROPERTIES

    /// <summary>
    /// Returns the singleton instance of the VideoBackgroundManager
    /// </summary>
    public static VideoBackgroundManager Instance
    {
        get
        {
            // A destroyed instance compares equal to null here, which causes a new scene search.
            if (mInstance == null)
            {
                mInstance = FindObjectOfType<VideoBackgroundManager>();
            }
            return mInstance;
        }
    }

    #endregion // PUBLIC_STATIC_PROPERTIES

}
#endregion

#region PUBLIC_CLASSES
/// <summary>
/// A component which enables MultiTarget tracking.
/// </summary>
public class MultiTargetBehaviour : MultiTargetAbstractBehaviour
{
}
#endregion

#region PUBLIC_CLASSES
/// <summary>
/// A component which enables Marker tracking.
/// </summary>
public class MarkerBehaviour : MarkerAbstractBehaviour
{ }
#endregion

#region PUBLIC_CLASSES

/// <summary>
/// A component which represents a virtual button.
/// </summary>
public class VirtualButtonBehaviour : VirtualButtonAbstractBehaviour
{ }
#endregion

#region PUBLIC_CLASSES

/// <summary>
/// A behaviour that provides the webcam feed when running in play mode.
/// </summary>
public class WebCamBehaviour : WebCamAbstractBehaviour
{}
#endregion

#region PUBLIC_CLASSES
/// <summary>
/// A behaviour that enables word tracking.
/// </summary>
public class TextRecoBehaviour : TextRecoAbstractBehaviour
{ }
#endregion

#region PUBLIC_CLASSES

/// <summary>
/// A component which enables UserDefinedTarget tracking.
/// </summary>
public class UserDefinedTargetBuildingBehaviour : UserDefinedTargetBuildingAbstractBehaviour
{ }
#endregion

#region PUBLIC_CLASSES
/// <summary>
/// A component which enables Object tracking.
/// </summary>
public class ObjectTargetBehaviour : ObjectTargetAbstractBehaviour
{ }
#endregion

#region PUBLIC_CLASSES
/// <summary>
/// A behaviour that enables Word tracking.
/// </summary>
public class WordBehaviour : WordAbstractBehaviour
{ }
#endregion

#region PUBLIC_CLASSES
/// <summary>
/// A behaviour that enables SurfaceTarget tracking.
/// </summary>
public class SurfaceBehaviour : SurfaceAbstractBehaviour
{
}
#endregion

#region PUBLIC_CLASSES
/// <summary>
/// A component which enables Smart Terrain tracking.
/// </summary>
public class SmartTerrainTrackerBehaviour : SmartTerrainTrackerAbstractBehaviour
{ }
#endregion

#region PUBLIC_CLASSES
/// <summary>
/// A component which enables Smart Terrain reconstruction.
/// </summary>
public class ReconstructionBehaviour : ReconstructionAbstractBehaviour
{ }
#endregion

#region PUBLIC_CLASSES
/// <summary>
/// A component which enables Smart Terrain reconstruction starting from a target.
/// </summary>
public class ReconstructionFromTargetBehaviour : ReconstructionFromTargetAbstractBehaviour
{ }
#endregion
}
