using Game.Utils;
using UnityEngine;

namespace UI.Menu
{
	/// <summary>
	/// The map scene's camera rig. It scrolls only along x, from the map's left edge at 0 (MapLoader
	/// places the map at the origin) to the map size given by SetMapSize, so the view never leaves
	/// the map; dragging goes through the SmoothDrag on the same rig.
	/// </summary>
	public class MapCameraController : MonoBehaviour
	{
		static MapCameraController instance;

		/// <summary>
		/// Looked up in the loaded scene on first use, so it works whichever of the map scene's
		/// objects wakes first.
		/// </summary>
		public static MapCameraController Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<MapCameraController>();
				}
				return instance;
			}
		}

		[SerializeField]
		SmoothDrag smoothDrag;

		float mapSize;

		/// <summary>
		/// Half the visible width in world units, from the main camera as CameraController takes
		/// it.
		/// </summary>
		float MinX
		{
			get { return Camera.main.GetComponent<tk2dCamera>().ScreenExtents.width / 2; }
		}

		/// <summary>
		/// A map narrower than the screen leaves the camera at MinX.
		/// </summary>
		float MaxX
		{
			get { return Mathf.Max(MinX, mapSize - MinX); }
		}

		public void SetMapSize(float mapSize)
		{
			this.mapSize = mapSize;
			smoothDrag.SetBounds(new Vector2(MinX, transform.position.y), new Vector2(MaxX, transform.position.y));
		}

		/// <summary>
		/// Centres the view on x, clamped so the view stays on the map.
		/// </summary>
		public void SetXPosition(float x)
		{
			transform.position = new Vector3(Mathf.Clamp(x, MinX, MaxX), transform.position.y, transform.position.z);
		}
	}
}
