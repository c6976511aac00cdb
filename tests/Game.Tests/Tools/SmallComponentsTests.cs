/*
 * Tests that small game components behave as expected over a few frames. Each test builds its own
 * object tree from a JSON prefab description, steps the engine by a number of frames and checks
 * positions, sizes, text, rotation or font size. The step counts assume 30 frames make one second,
 * as the Follow test's comment shows. Build and Near are the only shared helpers, and no state is
 * kept between tests.
 */
using System.Linq;
using Game.Base.Configs;
using Game.Controllers;
using Game.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tools
{
	// T5: each small component does what its OnEnable/Update sets out to do over a few frames.
	public class SmallComponentsTests : GameTest
	{
		/// <summary>
		/// The parsed prefab is only a template; every assertion runs against the instantiated copy
		/// that this returns.
		/// </summary>
		static GameObject Build(string json) => Object.Instantiate(PrefabReader.Parse(json));

		// Vector3's == compares as the engine does, within 1e-5.
		static bool Near(Vector3 a, Vector3 b) => a == b;

		[Fact]
		public void ImageBlinkBobsTwelveUnitsDownAndBackAndReEnablingRestoresAlpha()
		{
			GameObject go = Build("""
				{ "name": "Arrow", "components": [ {"type": "UnityEngine.RectTransform"}, {"type": "UnityEngine.UI.Image"},
					{"type": "ImageBlink", "fields": {"ease": "Linear", "time": 1}} ] }
				""");
			var rect = (RectTransform)go.transform;
			// With a linear ease and a time of 1, 15 frames are half a second, so the arrow is
			// halfway down its 12 units: -6.
			Engine.Step(15);
			Assert.Equal(-6f, rect.anchoredPosition.y, 2);
			Engine.Step(15);
			Assert.Equal(-12f, rect.anchoredPosition.y, 2);
			// The way back takes the same second, 30 frames, and returns the arrow to 0.
			Engine.Step(30);
			Assert.Equal(0f, rect.anchoredPosition.y, 2);

			Image image = go.GetComponent<Image>();
			// The alpha is dimmed before the disable and re-enable, so a full alpha afterwards can
			// only come from the component resetting it in OnEnable.
			image.color = new Color(1f, 1f, 1f, 0.2f);
			go.SetActive(false);
			go.SetActive(true);
			Assert.Equal(1f, image.color.a);
		}

		[Fact]
		public void LimitGridLayoutRowsWidensTheGridToTheColumnsItsActiveChildrenNeed()
		{
			// Eight children are built and only the first seven are active, so the inactive eighth
			// must be left out of the column count.
			string children = string.Join(",", Enumerable.Range(0, 8).Select(i => "{\"name\": \"Item" + i + "\", \"active\": " + (i < 7 ? "true" : "false") + "}"));
			GameObject go = Build("""
				{ "name": "Grid", "components": [ {"type": "UnityEngine.RectTransform", "fields": {"sizeDelta": [0, 50]}},
					{"type": "UnityEngine.UI.GridLayoutGroup", "fields": {"cellSize": [100, 100], "spacing": [10, 0]}},
					{"type": "LimitGridLayoutRows", "fields": {"maxRows": 3}} ],
				  "children": [
				""" + children + "] }");
			// 7 active children in rows of 3 need 3 columns: 3 * (100 + 1) + 2 * 10.
			Assert.Equal(new Vector2(323f, 50f), ((RectTransform)go.transform).sizeDelta);
		}

		// Without a text mesh of its own, the shadow removes itself in Awake and gets no Update.
		[Fact]
		public void TextShadowFollowsTheSourceTextOrRemovesItselfWithoutOne()
		{
			GameObject go = Build("""
				{ "name": "Title", "components": [ {"type": "tk2dTextMesh"}, {"type": "tk2dTextShadow", "fields": {"shadowGO": {"ref": "Shadow"}}} ],
				  "children": [ { "name": "Shadow", "components": [ {"type": "tk2dTextMesh"} ] } ] }
				""");
			// The bare object has a shadow component but no text mesh of its own.
			GameObject bare = Build("""{ "name": "Bare", "components": [ {"type": "tk2dTextShadow"} ] }""");
			go.GetComponent<tk2dTextMesh>().text = "Level 7";
			Engine.Step();
			Assert.Equal("Level 7", go.GetComponent<tk2dTextShadow>().ShadowText.text);
			Assert.Null(bare.GetComponent<tk2dTextShadow>());
			// No exceptions means the self-removed shadow on the bare object never ran an Update.
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AnimatedTextSizeSetsTheFontSizeFromSize()
		{
			// An empty ref points at the built object itself, here its own Text.
			GameObject go = Build("""
				{ "name": "Counter", "components": [ {"type": "UnityEngine.UI.Text"},
					{"type": "Game.Utils.AnimatedTextSize", "fields": {"text": {"ref": ""}, "size": 23.9}} ] }
				""");
			Engine.Step();
			// A size of 23.9 gives a font size of 23, so the value is truncated, not rounded.
			Assert.Equal(23, go.GetComponent<Text>().fontSize);
			// Changing size after the first frame takes effect on the next frame, so the size is
			// applied on every update, not once.
			go.GetComponent<AnimatedTextSize>().size = 40f;
			Engine.Step();
			Assert.Equal(40, go.GetComponent<Text>().fontSize);
		}

		[Fact]
		public void SimpleRotationTurnsTheImageBySpeedDegreesASecond()
		{
			GameObject go = Build("""
				{ "name": "Lights", "components": [ {"type": "UnityEngine.UI.Image"},
					{"type": "Game.Utils.SimpleRotation", "fields": {"rotateImage": {"ref": ""}, "lightsRotationSpeed": 90}} ] }
				""");
			// At 90 degrees a second, 30 frames make one second, which turns the image 90 degrees
			// about z.
			Engine.Step(30);
			Assert.Equal(90f, go.transform.rotation.eulerAngles.z, 1);
		}

		[Fact]
		public void FollowMovesAtItsSpeedThenFollowsInstantly()
		{
			GameObject go = Build("""
				{ "name": "Pair", "children": [ { "name": "Target" },
					{ "name": "Follower", "components": [ {"type": "Game.Utils.Follow", "fields": {"target": {"ref": "Target"}, "speed": 30}} ] } ] }
				""");
			Follow follow = go.GetComponentInChildren<Follow>();
			// The target is 5 units away, in the direction (0.6, 0.8).
			follow.target.position = new Vector3(3f, 4f, 0f);
			Engine.Step(2);
			// 30 units a second is one unit a frame along the way to the target.
			Assert.Equal(new Vector3(1.2f, 1.6f, 0f), follow.transform.position, Near);
			// Three more frames cover the remaining 3 units, so the follower reaches the target
			// and switches to instant following.
			Engine.Step(3);
			Assert.True(follow.instantFollow);
			follow.target.position = new Vector3(100f, -5f, 0f);
			// Once following instantly, a 105-unit jump is covered in a single frame.
			Engine.Step();
			Assert.Equal(new Vector3(100f, -5f, 0f), follow.transform.position, Near);
		}

		[Fact]
		public void SmoothDragMovesWithTheDragThenGlidesWithInertiaInsideItsBounds()
		{
			PlayerParams.TutorialEnabled = false;
			// The drag converts screen pixels to world units through a camera, so one is created
			// before the map is built.
			new GameObject("Main Camera", typeof(Camera));
			GameObject go = Build("""
				{ "name": "Map", "components": [ {"type": "Game.Controllers.InputController"},
					{"type": "Game.Utils.SmoothDrag", "fields": {"inertia": 0.5, "dragX": true, "dragY": false,
						"minPosition": [-10, -10], "maxPosition": [1.2, 10], "inputController": {"ref": ""}}} ] }
				""");
			var input = go.GetComponent<InputController>();
			var pointer = new PointerEventData(null) { pointerId = 0 };
			// Screen 1080x1920, camera size 5: 100 pixels across are 100 / 540 * 2.8125 world units.
			const float step = 100f / 540f * 2.8125f;

			// Pressing at the screen centre and dragging by (100, 100) pixels moves the map by
			// step along x only, because dragY is false.
			Input.SetMousePosition(new Vector3(540f, 960f));
			input.OnPointerDown(pointer);
			Engine.Step();
			Input.SetMousePosition(new Vector3(640f, 1060f));
			input.OnDrag(pointer);
			Assert.Equal(new Vector3(step, 0f, 0f), go.transform.position, Near);
			Engine.Step();
			input.OnPointerUp(pointer);
			// Released after one frame: it glides the last step each frame, halved by the inertia.
			Engine.Step();
			Assert.Equal(new Vector3(2f * step, 0f, 0f), go.transform.position, Near);
			// Even an endless glide that halves every frame adds at most one more step, which
			// would take x to about 1.56. Either way x passes maxPosition's 1.2 and is clamped
			// there, while y stays at 0.
			Engine.Step(10);
			Assert.Equal(new Vector3(1.2f, 0f, 0f), go.transform.position, Near);
		}
	}
}
