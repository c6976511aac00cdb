/*
 * Tests that each animation button of the switch test's OnGUI sets a looping animation of that
 * name on track 0 of the child skeleton, cycling through six names.
 */
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Tools
{
	// T3: each button of SpineAnimationSwitchTest's OnGUI sets its looping animation on track 0.
	public class SpineSwitchTests : GameTest
	{
		[Fact]
		public void ButtonsSetTheAnimationOnTrackZero()
		{
			GameObject scene = Object.Instantiate(PrefabReader.Parse(
				"{ \"name\": \"SpineTest\", \"components\": [ { \"type\": \"SpineAnimationSwitchTest\", \"fields\": { \"skeletonAnimation\": {\"ref\": \"Knight\"} } } ], "
				+ "\"children\": [ { \"name\": \"Knight\", \"components\": [ {\"type\": \"Spine.Unity.SkeletonAnimation\"} ] } ] }"));
			SkeletonAnimation skeleton = scene.GetComponentInChildren<SkeletonAnimation>();
			Engine.Step();

			foreach (string animation in new[] { "idle", "fear", "attack", "death", "run", "win" })
			{
				// Each pass presses the button labelled "switch to" plus the name, then runs one
				// OnGUI pass before reading track 0.
				GUI.PressedButton = "switch to " + animation;
				Engine.SendOnGUI();
				Assert.Equal(animation, skeleton.state.GetCurrent(0).animation.name);
				Assert.True(skeleton.state.GetCurrent(0).loop);
			}
			Assert.Empty(Engine.Exceptions);
		}
	}
}
