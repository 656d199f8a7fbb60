// Stand-in for PlayMaker (the visual-scripting store asset): FSMs record the events the game sends and
// hold named variables; global variables live in PlayMakerGlobals. The graphs themselves are content
// that is not rebuilt, so an event drives nothing.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class FsmBool { public bool Value { get; set; } }
	public class FsmFloat { public float Value { get; set; } }
	public class FsmInt { public int Value { get; set; } }
	public class FsmString { public string Value { get; set; } = ""; }
	public class FsmGameObject { public GameObject Value { get; set; } }

	public class FsmVariables
	{
		readonly Dictionary<string, object> variables = new Dictionary<string, object>();
		T Get<T>(string name) where T : new()
		{
			if (!variables.TryGetValue(name, out object v) || !(v is T)) variables[name] = v = new T();
			return (T)v;
		}
		public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
		public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
		public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
		public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
		public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }
	}

	public class Fsm
	{
		public readonly List<string> events = new List<string>();
		public FsmVariables Variables { get; } = new FsmVariables();
		public void Event(string fsmEventName) { events.Add(fsmEventName); }
	}
}

public class PlayMakerFSM : MonoBehaviour
{
	public HutongGames.PlayMaker.Fsm Fsm { get; } = new HutongGames.PlayMaker.Fsm();
	public HutongGames.PlayMaker.FsmVariables FsmVariables { get { return Fsm.Variables; } }
}

public class PlayMakerGlobals
{
	public static PlayMakerGlobals Instance { get; } = new PlayMakerGlobals();
	public HutongGames.PlayMaker.FsmVariables Variables { get; } = new HutongGames.PlayMaker.FsmVariables();
}
