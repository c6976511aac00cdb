/*
 * Debug component that draws six on-screen buttons. Each button replaces track 0 of a Spine
 * SkeletonAnimation with a looping animation chosen by name. Start subscribes to the animation
 * state's Start event, and each time any animation starts, the skeleton is reset to its setup
 * pose. This keeps bones and slots set by the previous animation from carrying over.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections;

public class SpineAnimationSwitchTest : MonoBehaviour 
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private SkeletonAnimator skeletonAnimator;

    [SerializeField]
    private SkeletonDataAsset newskeletonAsset;

    [SerializeField]
    private RuntimeAnimatorController newController;


    [SerializeField]
    private SkeletonAnimation skeletonAnimation;


    void Start()
    {
        skeletonAnimation.state.Start += state_Start;
    }

    void state_Start(Spine.AnimationState state, int trackIndex)
    {
        skeletonAnimation.skeleton.SetToSetupPose();
    }

    void OnGUI()
    {
        // Buttons are 150 by 40 pixels and placed 50 pixels apart vertically, leaving a 10 pixel
        // gap.
        if (GUI.Button(new Rect(20, 20, 150, 40), "switch to idle"))
        {
            // Setting track 0 replaces whatever runs there, and true makes the animation loop.
            skeletonAnimation.state.SetAnimation(0, "idle", true);
        }
        if (GUI.Button(new Rect(20, 70, 150, 40), "switch to fear"))
        {
            skeletonAnimation.state.SetAnimation(0, "fear", true);
        }
        if (GUI.Button(new Rect(20, 120, 150, 40), "switch to attack"))
        {
            skeletonAnimation.state.SetAnimation(0, "attack", true);
        }
        if (GUI.Button(new Rect(20, 170, 150, 40), "switch to death"))
        {
            skeletonAnimation.state.SetAnimation(0, "death", true);
        }
        if (GUI.Button(new Rect(20, 220, 150, 40), "switch to run"))
        {
            skeletonAnimation.state.SetAnimation(0, "run", true);
        }
        if (GUI.Button(new Rect(20, 270, 150, 40), "switch to win"))
        {
            skeletonAnimation.state.SetAnimation(0, "win", true);
        }
    }

    IEnumerator SetupPose()
    {
        yield return new WaitForEndOfFrame();
        skeletonAnimation.Skeleton.SetToSetupPose();
    }

}
