/*
 * Collects every Unity log message into a list and draws the most recent ones in a draggable
 * on-screen window. Application.logMessageReceived feeds HandleLog while the component is enabled,
 * and Update flips the shared show flag on the toggle key. OnGUI draws the window only while show
 * is set. HandleLog also sets show on errors and exceptions, so the window opens by itself when
 * one is logged. A Copy button puts the displayed entries and their stack traces on the clipboard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Console : MonoBehaviour
{
	struct Log {
		public string message;
		public string stackTrace;
		public LogType type;
	}

	List<Log> logs = new List<Log>();
	Vector2 scrollPosition;
	Rect titleBarRect = new Rect(0, 0, 10000, 20);

	static readonly Dictionary<LogType, Color> logTypeColors = new Dictionary<LogType, Color> {
		{ LogType.Assert, Color.white },
		{ LogType.Error, Color.red },
		{ LogType.Exception, Color.red },
		{ LogType.Log, Color.white },
		{ LogType.Warning, Color.yellow },
	};

	const int margin = 20;

	Texture2D scrollBgTex;

	void OnEnable () {
		Application.logMessageReceived += HandleLog;
		// The object survives scene loads, so logging continues across scenes for as long as it is
		// enabled.
		DontDestroyOnLoad (gameObject);
	}
	void OnDisable () {
		Application.logMessageReceived -= HandleLog;
	}

	public bool show = false;

	void Update () {
		if (Input.GetKeyDown (toggleKey)) {
			show = !show;
		}
	}

	void OnGUI () {
		if (!show) {
			// Scrolling as far down as possible while the window is hidden makes it show the
			// newest entries when it opens again.
			scrollPosition.y = int.MaxValue;
			return;
		}
		windowRect = GUILayout.Window (123456, windowRect, ConsoleWindow, "Console");
	}

	Texture2D MakeTex( int width, int height, Color col )
	{
		Color[] pix = new Color[width * height];

		for( int i = 0; i < pix.Length; ++i )
		{
			pix[ i ] = col;
		}

		Texture2D result = new Texture2D( width, height );
		result.SetPixels( pix );
		result.Apply();

		return result;
	}

	public KeyCode toggleKey = KeyCode.BackQuote;
	Rect windowRect = new Rect(margin, margin, Screen.width - (margin * 2), Screen.height - (margin * 2));
	void ConsoleWindow (int windowID) {
		// Integer division gives a scrollbar one twentieth of the screen width, for example 1080 /
		// 20 = 54 pixels.
		GUI.skin.verticalScrollbarThumb.fixedWidth = Screen.width / margin;
		GUI.skin.verticalScrollbar.fixedWidth = Screen.width / margin;
		GUIStyle scrollStyle = new GUIStyle (GUI.skin.scrollView);
		// The background texture is made once and then reused on every later GUI pass.
		if (scrollBgTex == null)
			scrollBgTex = MakeTex (1, 1, new Color (0.2f, 0.2f, 0.2f, 1f));
		scrollStyle.normal.background = scrollBgTex;
		scrollPosition = GUILayout.BeginScrollView (scrollPosition, scrollStyle);
		// The value is kept at or above zero. With 60 logs, first is 10 and entries 10 to 59 are
		// drawn. With 10 logs, -40 is raised to 0, so all of them are drawn.
		int first = Mathf.Clamp (logs.Count - 50, 0, logs.Count - 50);
		GUIStyle style = new GUIStyle (GUI.skin.label);
		style.fontSize = margin;
		for (int i = first; i < logs.Count; i++) {
			Log log = logs[i];
			// The table has an entry for each of the five LogType values, so this lookup finds a
			// colour for any type.
			GUI.contentColor = logTypeColors[log.type];
			GUILayout.Label (log.message, style );
			if (log.type == LogType.Error || log.type == LogType.Exception)
				GUILayout.Label (log.stackTrace, style );
		}
		GUILayout.EndScrollView();
		GUI.contentColor = Color.white;
		GUILayout.BeginHorizontal ();
		if (GUILayout.Button ("Copy", GUILayout.Height (60))) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder ();
			for (int i = first; i < logs.Count; i++) {
				sb.AppendLine (logs [i].message);
				sb.AppendLine (logs [i].stackTrace);
			}
			UniClipboard.SetText (sb.ToString());
		}		
		if (GUILayout.Button ("Close", GUILayout.Height (60)))
			show = false;

		GUILayout.EndHorizontal ();
		// Only the 20-pixel strip at the top of the window starts a drag.
		GUI.DragWindow (titleBarRect);
	}

	void HandleLog (string message, string stackTrace, LogType type) {
		logs.Add(new Log() {
			message = message,
			stackTrace = stackTrace,
			type = type,
		});
		// The window opens for errors and exceptions, except when the message is exactly this one
		// text.
		if (type == LogType.Exception || type == LogType.Error) 
			if (!message.Equals ("Some objects were not cleaned up when closing the scene. (Did you spawn new GameObjects from OnDestroy?)"))
				show = true;
	}
}
