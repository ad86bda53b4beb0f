// The example host: it does the engine's part. It builds the objects that the game's scene and
// prefabs would hold, runs the frame loop and reads commands a line at a time:
//   wait SECONDS              runs that much game time
//   OBJECT METHOD [ARGS...]   calls a method, as a button, the vehicle or the engine would
//   OBJECT FIELD VALUE        sets a field, as the vehicle's physics would
// OBJECT is a scene object's name or a class's name (its live component, or its statics).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Program {

	// Builds the scene; the tests build the very same one.
	public static void BuildScene(){
		Screen.width = 1280;
		Screen.height = 720;
		Screen.dpi = 320;
		Application.systemLanguage = SystemLanguage.English;

		GameObject manager = new GameObject("GameManager");
		GameManager game = manager.AddComponent<GameManager>();
		manager.AddComponent<Screen_Manager>();
		IAS_Manager ias = manager.AddComponent<IAS_Manager>();
		ias.BundleID = "com.example.drift";
		ias.AppVersion = "1.0";
		manager.AddComponent<GoogleAnalytics>();
		game.RootUI = GameObject.CreatePrefab("RootUI");
		foreach(FieldInfo field in typeof(GameManager).GetFields().Where(f => f.Name.EndsWith("_Prefab"))){
			field.SetValue(game, GameObject.CreatePrefab(field.Name));
		}
		for(int i = 0; i < 2; i++){
			GameObject vehicle = GameObject.CreatePrefab("Vehicle" + i);
			vehicle.transform.position = game.spawnPosition;
			vehicle.AddComponent<Motorcycle_Controller>().body = vehicle;
			game.availableVehicles.Add(vehicle);
		}
		game.healthEnabled = true;

		GameObject camera = new GameObject("Camera");
		camera.transform.position = new Vector3(90, 20, -200);
		camera.AddComponent<Camera>();
		camera.AddComponent<CamEffects>();
		new GameObject("Billboards").AddComponent<BillboardManager>();
		new GameObject("NearBillboard").AddComponent<Billboarder>().transform.position = new Vector3(120, 5, -150);
		new GameObject("FarBillboard").AddComponent<Billboarder>().transform.position = new Vector3(500, 5, 400);

		GameObject hud = new GameObject("HUD");
		Bonus_Handler bonus = hud.AddComponent<Bonus_Handler>();
		bonus.bonusNumber = Label("BonusNumber", hud, "clearBonusNumber", out bonus.bonusNumberTween);
		bonus.bonusText = Label("BonusText", hud, "clearBonusText", out bonus.bonusTextTween);
		bonus.bonusCombo = Label("BonusCombo", hud, "clearBonusCombo", out bonus.bonusComboTween);
		hud.AddComponent<Score_Handler>();
		GameObject countdown = new GameObject("Countdown");
		countdown.AddComponent<UILabel>();
		countdown.AddComponent<CountdownText>();
		GameObject hint = new GameObject("RingHint");
		UILabel hintLabel = hint.AddComponent<UILabel>();
		hintLabel.text = "Fly through all 8 rings!";
		hintLabel.enabled = false;
		hint.AddComponent<RingHint_Handler>().hintLabel = hintLabel;
		new GameObject("Tracker").AddComponent<c_tracker>();
	}

	// A HUD label with its tweener, which tells the receiver when it has finished.
	static UILabel Label(string name, GameObject receiver, string callWhenFinished, out UITweener tween){
		GameObject label = new GameObject(name);
		tween = label.AddComponent<UITweener>();
		tween.eventReceiver = receiver;
		tween.callWhenFinished = callWhenFinished;
		return label.AddComponent<UILabel>();
	}

	public static void Main(){
		BuildScene();
		Engine.Frame();
		Show();
		string line;
		while((line = Console.ReadLine()) != null){
			string[] words = Regex.Matches(line, "\"([^\"]*)\"|\\S+").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
			if(words.Length == 0){
				continue;
			}
			try{
				Run(words[0], words.Length > 1 ? words[1] : "", words.Skip(2).ToArray());
			}catch(Exception e){
				Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
			}
			Show();
		}
	}

	static void Run(string name, string member, string[] args){
		if(name == "wait"){
			Engine.Run(float.Parse(member, CultureInfo.InvariantCulture));
			return;
		}
		var targets = new List<(object, Type)>();
		GameObject go = GameObject.Find(name);
		if(go != null){
			targets.AddRange(go.GetComponents<Component>().Select(c => ((object)c, c.GetType())));
		}
		Type type = typeof(GameManager).Assembly.GetType(name);
		if(type != null){
			targets.AddRange(UnityEngine.Object.FindObjectsOfType(type).Select(c => ((object)c, type)));
			targets.Add((null, type));
		}
		foreach(var (target, targetType) in targets){
			BindingFlags flags = BindingFlags.Public | BindingFlags.Static | (target != null ? BindingFlags.Instance : 0);
			MethodInfo method = targetType.GetMethods(flags).FirstOrDefault(m => m.Name == member && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
			if(method != null){
				object[] values = method.GetParameters().Select((p, i) => i < args.Length ? Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture) : Type.Missing).ToArray();
				if(method.Invoke(target, values) is IEnumerator routine){
					((MonoBehaviour)target).StartCoroutine(routine);
				}
				return;
			}
			FieldInfo field = targetType.GetField(member, flags);
			if(field != null && args.Length == 1){
				field.SetValue(target, Convert.ChangeType(args[0], field.FieldType, CultureInfo.InvariantCulture));
				return;
			}
		}
		Console.WriteLine("No " + member + " on " + name);
	}

	// What the screen shows: the UI under the UI root, the enabled labels' text and the score.
	static void Show(){
		GameManager game = GameManager.Instance;
		IEnumerable<string> screens = game.UIContain.transform.Cast<Transform>().Select(t => t.gameObject.name);
		IEnumerable<string> labels = UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().Where(l => l.enabled && l.text != "").Select(l => "\"" + l.text + "\"");
		Console.WriteLine("[screen] " + string.Join(", ", screens) + " [labels] " + string.Join(", ", labels) + " [score] " + game.score);
	}
}
