/*
 * On each enable, starts an endless yoyo tween that moves the image 12 units down from its current
 * anchored y and back. It uses the configured ease and duration. Before that, it stops a tween
 * still playing from an earlier enable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ImageBlink : MonoBehaviour
{
	[SerializeField] private Ease ease;
	[SerializeField] private float time;
	[SerializeField] private float delay;
	private Image image;
	private Tweener tween;

	private void Awake()
	{
		image = GetComponent<Image>();
	}
	
	private void OnEnable()
	{
		if (tween != null && tween.IsPlaying())
		{
			// Rewinding first puts the image back at its starting y, so a new tween does not start
			// from an offset position.
			tween.Rewind();
			tween.Kill();
			var color = image.color;
			color.a = 1f;
			image.color = color;
		}

		tween = image.rectTransform.DOAnchorPosY(image.rectTransform.anchoredPosition.y - 12f, time).SetEase(ease)
			.SetLoops(-1, LoopType.Yoyo);
	}
}
