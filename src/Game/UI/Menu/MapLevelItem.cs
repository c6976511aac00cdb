/*
 * Represents one level point on a map: callers set its level number, sprite state and star count,
 * and a click raises the static LevelSelected event with that number. SetStars shows the group
 * that matches the count and places a new star instance under each child transform of that group.
 * SetBlocked also disables the BoxCollider. Because level starts at -1 and only SetLevel changes
 * it, clicks that come before SetLevel raise nothing.
 */
using Game.Base.Configs;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System;
using UI.Menu;

namespace Game.UI.Menu
{
	public class MapLevelItem : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField]
		GameObject threeStarsGroup;
		[SerializeField]
		GameObject twoStarsGroup;
		[SerializeField]
		GameObject oneStarGroup;
		[SerializeField]
		tk2dSprite pointSprite;
		[SerializeField]
		GameObject starPrefab;
		[SerializeField]
		tk2dTextMesh levelText;
		[SerializeField]
		Transform evilCharPlaceholder;

		public Transform EvilCharPlaceholder {
			get {
				return evilCharPlaceholder;
			}
		}

		public int Level {
			get {
				return level;
			}
		}

		const string POINT_NORMAL_SPRITE = "03_point";
		const string POINT_NIGHT_SPRITE = "01_point";
		const string POINT_CAPTAINS_SPRITE = "02_point";
		const string POINT_BLOCKED_SPRITE = "04_point";

		int level = -1;

		/// <summary>
		/// Static, so every item on the map reports through this one event, passing its level
		/// number.
		/// </summary>
		public static event Action<int> LevelSelected;

		/// <summary>
		/// Counts other than 1, 2 or 3 (for example 0) leave every group hidden and create no
		/// stars.
		/// </summary>
		public void SetStars (int count)
		{
			GameObject StarGroup = null;
			if (count == 1) {
				StarGroup = oneStarGroup;
			} else if (count == 2) {
				StarGroup = twoStarsGroup;
			} else if (count == 3) {
				StarGroup = threeStarsGroup;
			} 

			if (StarGroup != null) {
				StarGroup.gameObject.SetActive (true);

				// GetComponentsInChildren also returns the group's own transform, so the root is
				// skipped below; a group with three child points gets three stars.
				Transform[] points = StarGroup.GetComponentsInChildren <Transform>();
				foreach (Transform point in points) {
					if (point == StarGroup.transform) {
						continue;
					}
					GameObject star = Instantiate <GameObject> (starPrefab);
					star.transform.parent = point;
					star.transform.localPosition = Vector3.zero;
					star.transform.localRotation = Quaternion.identity;
				}
			}
		}
				
		public void SetNormal ()
		{
			pointSprite.SetSprite (POINT_NORMAL_SPRITE);
		}

		public void SetNight ()
		{
			pointSprite.SetSprite (POINT_NIGHT_SPRITE);
		}

		public void SetCaptainsMode ()
		{
			pointSprite.SetSprite (POINT_CAPTAINS_SPRITE);
		}

		public void SetBlocked ()
		{
			pointSprite.SetSprite (POINT_BLOCKED_SPRITE);
			// Items without a BoxCollider only change their sprite; with one, the collider is
			// switched off so it no longer receives pointer hits.
			BoxCollider collider = GetComponent<BoxCollider> ();
			if (collider != null) {
				collider.enabled = false;
			}
		}

		public void SetLevel (int num)
		{
			levelText.text = num.ToString ();
			level = num;
		}

		public void OnPointerClick (PointerEventData eventData)
		{
			if (LevelSelected != null && level != -1) {
				LevelSelected (level);
			}
		}
	}
}
