/*
 * Tests the AR scripts on markers and models. Marker builds a tracked marker whose children carry
 * renderers and colliders, one child inactive, with the handler under test. Statuses are then set
 * on it, and AllOn checks that every component, including those on inactive children, was switched
 * together. Further tests cover the code box trigger animations, spawned special effects, the
 * components that strip or mask content on their first frame, and which player VuforiaBehaviour
 * picks for each platform.
 */
using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;

public class VuforiaTests {
	public VuforiaTests() { Stage.Reset(); }

	static Animator Animated(GameObject go) {
		Animator animator = go.AddComponent<Animator>();
		// An animator with idle and action states, each entered by a trigger of the same name.
		animator.runtimeAnimatorController = new RuntimeAnimatorController()
			.AddState("idle", 1f).AddState("action", 100f).AddTrigger("idle", "idle").AddTrigger("action", "action");
		return animator;
	}

	static bool InState(Animator animator, string state) { return animator.GetCurrentAnimatorStateInfo(0).IsName(state); }

	/// <summary>A marker with its tracker, renderers and colliders on its children (one inactive).</summary>
	static TrackableBehaviour Marker<THandler>(GameObject first) where THandler : Component {
		GameObject marker = Stage.Obj("marker");
		TrackableBehaviour trackable = marker.AddComponent<TrackableBehaviour>();
		marker.AddComponent<THandler>();
		first.transform.SetParent(marker.transform);
		GameObject hidden = Stage.Obj("hidden", marker);
		hidden.SetActive(false);
		foreach (GameObject child in new[] { first, hidden }) {
			child.AddComponent<MeshRenderer>();
			child.AddComponent<BoxCollider>();
			// Only the wireframe handler toggles WireframeBehaviour, so only its marker gets them.
			if (typeof(THandler) == typeof(WireframeTrackableEventHandler)) child.AddComponent<WireframeBehaviour>();
		}
		// One frame lets the handler and the components start before any status is set.
		Host.Frame();
		return trackable;
	}

	static bool AllOn(TrackableBehaviour marker, bool on) {
		// includeInactive is true, so the handler must also switch the hidden child's components.
		return marker.GetComponentsInChildren<Renderer>(true).All(r => r.enabled == on)
			&& marker.GetComponentsInChildren<Collider>(true).All(c => c.enabled == on)
			&& marker.GetComponentsInChildren<WireframeBehaviour>(true).All(w => w.enabled == on);
	}

	[Fact]
	public void CodeBoxShowsContentWhileTrackedAndIdlesWhenLost() {
		GameObject sprite = Stage.Obj("sprite");
		Animator animator = Animated(sprite);
		TrackableBehaviour marker = Marker<CodeBoxTrackableEventHandler>(sprite);
		// Goes through NOT_FOUND before each found status, so each one is checked switching
		// content on from off.
		foreach (TrackableBehaviour.Status found in new[] { TrackableBehaviour.Status.DETECTED, TrackableBehaviour.Status.TRACKED, TrackableBehaviour.Status.EXTENDED_TRACKED }) {
			marker.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
			Assert.True(AllOn(marker, false));
			marker.SetStatus(found);
			Assert.True(AllOn(marker, true));
		}
		Host.Run(0.1f);
		// Action is triggered while tracked; the assertion after NOT_FOUND checks that losing the
		// marker returns the animator to idle.
		animator.SetTrigger("action");
		Host.Run(0.1f);
		marker.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
		Host.Run(0.1f);
		Assert.True(InState(animator, "idle"));
	}

	[Fact]
	public void CodeBoxEnteringTheTriggerPlaysAndLeavingIdles() {
		GameObject box = Stage.Obj("spriteBox");
		box.AddComponent<BoxCollider>();
		box.AddComponent<CodeBoxSpriteMoveController>();
		Animator animator = Animated(Stage.Obj("sprite", box));
		GameObject codeBox = Stage.Obj("CodeBox");
		codeBox.AddComponent<BoxCollider>();
		codeBox.transform.position = new Vector3(5, 0, 0);
		// A first run with the boxes apart, so moving to 0.5 is seen as entering the trigger.
		Host.Run(0.1f);
		codeBox.transform.position = new Vector3(0.5f, 0, 0);
		Host.Run(0.1f);
		Assert.True(InState(animator, "action"));
		codeBox.transform.position = new Vector3(5, 0, 0);
		Host.Run(0.1f);
		Assert.True(InState(animator, "idle"));
	}

	[Fact]
	public void EachSpecialEffectCallAddsOneEffectUnderThePoint() {
		CodeBoxSpecialEffect effects = Stage.Add<CodeBoxSpecialEffect>("effects");
		effects.initalPoint = Stage.Obj("point").transform;
		effects.specialEffects = Stage.Prefab("spark");
		effects.PlaySpecialEffects();
		effects.PlaySpecialEffects();
		// Each call adds one copy, so two calls give two clones under the point.
		Assert.Equal(2, effects.initalPoint.childCount);
		Assert.Equal("spark(Clone)", effects.initalPoint.GetChild(1).name);
	}

	[Fact]
	public void WireframeHandlerShowsContentOnlyWhileDetectedOrTracked() {
		TrackableBehaviour marker = Marker<WireframeTrackableEventHandler>(Stage.Obj("content"));
		marker.SetStatus(TrackableBehaviour.Status.DETECTED);
		Assert.True(AllOn(marker, true));
		// Unlike the code box handler, extended tracking hides the wireframe content.
		marker.SetStatus(TrackableBehaviour.Status.EXTENDED_TRACKED);
		Assert.True(AllOn(marker, false));
		marker.SetStatus(TrackableBehaviour.Status.TRACKED);
		Assert.True(AllOn(marker, true));
		marker.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
		Assert.True(AllOn(marker, false));
	}

	[Fact]
	public void TurnOffAndMaskOutBehavioursStripAndMaskTheContent() {
		GameObject turnOff = Stage.Obj("turnOff");
		turnOff.AddComponent<MeshRenderer>();
		turnOff.AddComponent<MeshFilter>();
		turnOff.AddComponent<TurnOffBehaviour>();
		GameObject word = Stage.Obj("word");
		word.AddComponent<MeshRenderer>();
		Stage.Obj("Text", word);
		word.AddComponent<TurnOffWordBehaviour>();
		Material mask = new Material();
		MaskOutBehaviour[] masks = new[] { 1, 3 }.Select(slots => {
			GameObject go = Stage.Obj("mask" + slots);
			go.AddComponent<MeshRenderer>().materials = Enumerable.Range(0, slots).Select(i => new Material()).ToArray();
			MaskOutBehaviour maskOut = go.AddComponent<MaskOutBehaviour>();
			maskOut.maskMaterial = mask;
			return maskOut;
		}).ToArray();
		// One frame runs each component's start; after it the renderer and mesh filter are gone,
		// the word's Text child is removed, and every material slot holds the mask.
		Host.Frame();
		Assert.True(turnOff.GetComponent<MeshRenderer>() == null && turnOff.GetComponent<MeshFilter>() == null);
		Assert.True(word.GetComponent<MeshRenderer>() == null);
		Assert.Equal(0, word.transform.childCount);
		Assert.All(masks, m => Assert.All(m.GetComponent<Renderer>().materials, material => Assert.Same(mask, material)));
		// Masking keeps the slot count: three materials in, three mask references out.
		Assert.Equal(3, masks[1].GetComponent<Renderer>().materials.Length);
	}

	[Fact]
	public void VuforiaBehaviourPicksThePlayerForThePlatform() {
		foreach (RuntimePlatform platform in new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer, RuntimePlatform.LinuxPlayer }) {
			// A reset before each platform, so Instance refers to the VuforiaBehaviour made in
			// this pass.
			Stage.Reset();
			Application.platform = platform;
			VuforiaBehaviour vuforia = Stage.Add<VuforiaBehaviour>("ARCamera");
			// Android and iPhone get their own players; any other platform, here Linux, gets
			// NullUnityPlayer.
			Assert.IsType(platform == RuntimePlatform.Android ? typeof(AndroidUnityPlayer)
				: platform == RuntimePlatform.IPhonePlayer ? typeof(IOSUnityPlayer) : typeof(NullUnityPlayer), vuforia.UnityPlayer);
			Assert.NotNull(vuforia.GetComponent<ComponentFactoryStarterBehaviour>());
			Assert.Same(vuforia, VuforiaBehaviour.Instance);
		}
		VideoBackgroundManager manager = Stage.Add<VideoBackgroundManager>("background");
		Assert.Same(manager, VideoBackgroundManager.Instance);
	}
}
