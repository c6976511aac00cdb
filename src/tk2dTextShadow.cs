/*
 * Copies a tk2d text mesh's text onto a separate shadow text mesh whenever the source text
 * changes. Init can build the shadow by cloning the source object. Awake removes the component if
 * there is no source text mesh on the object.
 */
using UnityEngine;

public class tk2dTextShadow : MonoBehaviour 
{
	public Color color = Color.black;
	
	[SerializeField]
	private tk2dTextMesh shadowGO;
	[SerializeField]
	public Vector2 size;
	
	private tk2dTextMesh sourceText;
	private string cachedText;

	public tk2dTextMesh ShadowText
	{
		get { return shadowGO; }
	}
	
	public tk2dTextMesh SourceText
	{
		get { return sourceText; }
	}
	
	void Awake () 
	{
		sourceText = GetComponent<tk2dTextMesh>();
		
		if (sourceText == null)
		{
			Debug.LogError("text not setted up", gameObject);
			Destroy(this);
			return;
		}
		
		if (shadowGO == null)
		{
			Debug.LogError("text shadow not setted up", gameObject);
		}

		// Caching the text lets Update copy it to the shadow only when it changes.
		cachedText = sourceText.text;
	}

	public void Init()
	{
		sourceText = GetComponent<tk2dTextMesh>();
		if (sourceText != null && shadowGO == null)
		{
			// Instantiate copies the whole object with all its components, so the clone starts
			// with the same text and settings.
			shadowGO = Instantiate(sourceText);
			shadowGO.name = "Shadow";
			var components = shadowGO.GetComponents<MonoBehaviour>();
			foreach (var monoBehaviour in components)
			{
				// This also removes the clone's copy of this component, so the shadow does not try
				// to set up a shadow of its own.
				if (!(monoBehaviour is tk2dTextMesh))
				{
					DestroyImmediate(monoBehaviour);
				}
			}

			shadowGO.transform.parent = transform;
		}
	}

	private void Update()
	{
		if (cachedText != sourceText.text)
		{
			cachedText = sourceText.text;
			shadowGO.text = cachedText;
		}
	}
}
