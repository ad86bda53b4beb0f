using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh in the example's scene: the engine stand-in's and the game's
// static state is put back as it was before any test ran, then the start runs its wait for an ad.
public abstract class GameTest {
	static readonly List<(FieldInfo field, object value)> statics = new[] { typeof(GameManager), typeof(Engine) }
		.SelectMany(t => t.Assembly.GetTypes())
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where(f => !f.IsLiteral && !f.DeclaringType.ContainsGenericParameters)
		.Select(f => (f, f.GetValue(null))).ToList();

	protected readonly StringWriter output = new StringWriter();

	protected GameTest(){
		File.Delete(PlayerPrefs.path);
		Restart();
		Frames(Game.adWaitTime + 0.1f);
	}

	// A new start of the game; saved data stays.
	protected void Restart(){
		foreach(var (field, value) in statics){
			(value as IList)?.Clear();
			if(!field.IsInitOnly){
				field.SetValue(null, value);
			}
		}
		System.Console.SetOut(output);
		Program.BuildScene();
		Engine.Frame();
	}

	protected static GameManager Game {
		get { return GameManager.Instance; }
	}

	protected string Output {
		get { return output.ToString(); }
	}

	protected static void Frames(float seconds){
		Engine.Run(seconds);
	}

	protected static string[] Screens(){
		return Game.UIContain.transform.Cast<Transform>().Select(t => t.gameObject.name.Replace("(Clone)", "")).ToArray();
	}

	protected int Count(string text){
		return Output.Split(text).Length - 1;
	}

	protected static void PlayDrift(){
		Screen_Manager.Instance.Screen_MainGame(false);
		Frames(0.1f);
	}
}
