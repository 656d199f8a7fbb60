using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
	/// <summary>Turns typed commands into what the player does: taps on buttons, swipes, keys and waiting.</summary>
	public static class Host
	{
		public static string Help =
			"tap Method [args] | tap Object.Method [args] | touch | swipe left|right | key escape | wait SECONDS | show | global NAME VALUE | toggle NAME | focus on|off | quit";

		/// <summary>Runs one command; returns false for an unknown one.</summary>
		public static bool Run(string line, Action<string> print)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			switch (words[0])
			{
			case "tap": print(Tap(words[1], words.Skip(2).ToArray())); Engine.Frame(); return true;
			case "touch": Touch(); return true;
			case "swipe": Swipe(words[1] == "left" ? -1 : 1); return true;
			case "key": Input.Key(KeyCode.Escape); Engine.Frame(); return true;
			case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); return true;
			case "show": print(Show()); return true;
			case "global": PlayMakerGlobals.Instance.Variables.GetFsmString(words[1]).Value = words[2]; return true;
			case "toggle": print(Toggle(words[1])); Engine.Frame(); return true;
			case "focus": Engine.Focus(words[1] == "on"); Engine.Frame(); return true;
			default: return false;
			}
		}

		/// <summary>Calls a public method on the active scene's scripts, as an NGUI button does.</summary>
		public static string Tap(string target, string[] args)
		{
			string objectName = null, method = target;
			int dot = target.LastIndexOf('.');
			if (dot > 0) { objectName = target.Substring(0, dot); method = target.Substring(dot + 1); }
			var found = new List<Tuple<MonoBehaviour, MethodInfo>>();
			foreach (MonoBehaviour b in Engine.Behaviours)
			{
				if (objectName != null && b.GetType().Name != objectName && b.name != objectName) continue;
				MethodInfo m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
					.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
				if (m != null) found.Add(Tuple.Create(b, m));
			}
			if (found.Count == 0) return "no active script has " + target + " with " + args.Length + " argument(s)";
			if (found.Select(f => f.Item1.GetType()).Distinct().Count() > 1)
				return "several scripts have " + method + ": " + string.Join(", ", found.Select(f => f.Item1.GetType().Name + "." + method));
			MonoBehaviour script = found[0].Item1;
			MethodInfo call = found[0].Item2;
			object[] values = call.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
			// A coroutine is started, as PlayMaker's "start coroutine" action does.
			try { if (call.Invoke(script, values) is System.Collections.IEnumerator routine) script.StartCoroutine(routine); }
			catch (TargetInvocationException e) { Engine.Errors.Add(e.InnerException); return "[exception] " + e.InnerException; }
			return "tapped " + script.GetType().Name + "." + method;
		}

		static object Convert(string text, Type type)
		{
			if (type == typeof(string)) return text;
			if (type.IsEnum) return Enum.Parse(type, text);
			if (type == typeof(bool)) return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>What tapping an NGUI checkbox does: its mark (a widget, by field name) shows or hides.</summary>
		public static string Toggle(string name)
		{
			UIWidget mark = Engine.AllObjects.Where(o => o.name == name && o.activeInHierarchy).Select(o => o.GetComponent<UIWidget>()).FirstOrDefault(w => w != null);
			if (mark == null) return "no active checkbox " + name;
			mark.alpha = mark.alpha > 0 ? 0 : 1;
			return name + (mark.alpha > 0 ? " ticked" : " unticked");
		}

		/// <summary>A tap on the screen itself (not on a button), in its middle.</summary>
		public static void Touch()
		{
			var at = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
			Input.Press(at); Engine.Frame();
			Input.Release(at); Engine.Frame();
		}

		/// <summary>A one-lane swipe in the middle of the screen, over three frames.</summary>
		public static void Swipe(int direction)
		{
			var start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
			var end = new Vector3(start.x + direction * 80, start.y, 0);
			Input.Press(start); Engine.Frame();
			Input.Drag(end); Engine.Frame();
			Input.Release(end); Engine.Frame();
		}

		/// <summary>The active scene, the panels and popups that are on, and the text of every active label.</summary>
		public static string Show()
		{
			var lines = new List<string> { "scene: " + Application.loadedLevelName };
			var on = SceneSetup.Panels.Where(p => p && p.activeInHierarchy).Select(p => p.name).ToList();
			if (on.Count > 0) lines.Add("on: " + string.Join(", ", on));
			foreach (GameObject go in Engine.AllObjects)
			{
				UILabel label = go.GetComponent<UILabel>();
				if (label == null || !go.activeInHierarchy || label.text.Length == 0) continue;
				// A label inside a list row is named after its row.
				Transform row = go.transform.parent == null ? null : go.transform.parent.parent;
				string name = row != null && row.name.EndsWith("]") ? row.name + "." + go.name : go.name;
				lines.Add(name + ": " + label.text.Replace("\n", "\\n"));
			}
			return string.Join(Environment.NewLine, lines);
		}
	}
}
