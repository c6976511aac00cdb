/*
 * On Start, a coroutine copies testArchive.zip from streaming assets into the persistent data
 * folder. It then extracts the archive into a testArchive subfolder. It logs the files found in
 * both folders and shows the extracted paths, space-separated, in a UI Text.
 */
using ICSharpCode.SharpZipLib.Zip;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class TestZip : MonoBehaviour {

	[SerializeField]
	private Text text;

	void Start () {
		StartCoroutine (LoadStreamingAsset());
	}

	public IEnumerator LoadStreamingAsset() {
		string path = Path.Combine (Application.streamingAssetsPath, "testArchive.zip");
		Debug.Log (path);
		Debug.Log ("start loading");
		// WWW is used because on some platforms the streaming assets path cannot be read with File
		// APIs.
		WWW www = new WWW (path);
		yield return www;

		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log ("load error " + www.error);
			yield break;
		}
		Debug.Log (Application.persistentDataPath);
		File.WriteAllBytes (Path.Combine (Application.persistentDataPath, "testArchive.zip"), www.bytes);
		Debug.Log ("start unzip");
		FastZip fastZip = new FastZip();
		// Overwrite.Always replaces existing files, the null filters extract everything, and true
		// restores entry timestamps.
		fastZip.ExtractZip (Path.Combine (Application.persistentDataPath, "testArchive.zip"), Path.Combine (Application.persistentDataPath, "testArchive"), FastZip.Overwrite.Always, null, null, null, true);
		Debug.Log ("unzip finished");

		Debug.Log ("files from persistent data");
		string[] files = Directory.GetFiles (Application.persistentDataPath);
		foreach (string file in files) {
			Debug.Log (file);		
		}
		Debug.Log ("files from archive");
		// Lists only top-level files, so files in the archive's subfolders are not shown.
		files = Directory.GetFiles (Path.Combine (Application.persistentDataPath, "testArchive"));
		StringBuilder sb = new StringBuilder ();
		foreach (string file in files) {
			Debug.Log (file);
			sb.Append (file);
			sb.Append (' ');
		}
		text.text = sb.ToString ();
	}
}
