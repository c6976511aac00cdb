using UnityEngine;

/// <summary>
/// Sits on TutorialMain's area-selection RawImage, enabled while the blackout is shown. Its mask
/// texture is the screen shrunk by scaleFactor, so a touch at screen pixel p falls on mask texel
/// p / scaleFactor.
/// </summary>
public class RaycastHitAlphaTest : MonoBehaviour
{
	public int scaleFactor = 1;
}
