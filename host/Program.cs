// The host: builds level 0 as its scene would hold it, then plays it from commands on standard input.
using System;
using UnityEngine;

public class Program
{
	/// <summary>
	/// Set by build each time the level loads, so after a restart it names the rebuilt level's game
	/// component, not the first one.
	/// </summary>
	public static MyRay ray;

	static GameObject box(string name, Vector3 position, Vector3 scale)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.transform.localScale = scale;
		// Every box carries a BoxCollider, which is what lets pointer raycasts land on it; a zero
		// in the scale makes it a flat sheet.
		go.AddComponent<BoxCollider>();
		return go;
	}

	static GameObject card(Vector3 position, Vector3 scale, Transform parent)
	{
		GameObject go = box("card", position, scale);
		go.transform.parent = parent;
		go.AddComponent<Rigidbody>();
		go.AddComponent<Renderer>().material = new Material { name = "white" };
		go.AddComponent<DraggableCard>();
		return go;
	}

	static GameObject pair(Vector3 position, Transform parent)
	{
		GameObject go = new GameObject("pair");
		go.transform.position = position;
		go.transform.parent = parent;
		card(position + new Vector3(-.6f, 0, 0), new Vector3(1, 1.4f, .02f), go.transform);
		// Cards sit 0.6 either side of the pair's centre, so two width-1 cards leave a 0.2 gap;
		// only the right-hand card gets the HingeJoint.
		card(position + new Vector3(.6f, 0, 0), new Vector3(1, 1.4f, .02f), go.transform).AddComponent<HingeJoint>();
		return go;
	}

	public static void build()
	{
		Screen.width = 800;
		Screen.height = 600;
		ray = new GameObject("game").AddComponent<MyRay>();
		new GameObject("camera").AddComponent<Camera>().transform.position = new Vector3(0, 4, -10);
		// The backdrop is a sheet with no depth on layer 8, the ground a sheet with no height
		// tagged grd.
		box("backdrop", new Vector3(0, 0, 0), new Vector3(100, 100, 0)).layer = 8;
		box("ground", new Vector3(0, 0, 0), new Vector3(100, 0, 100)).tag = "grd";
		ray.all = new GameObject("all");
		pair(new Vector3(0, .7f, 0), ray.all.transform);
		// Templates are built like scene objects and then taken out of the scene, so no frame runs
		// their behaviours and no raycast hits them; the single card lies flat (1 by 0.02 by 1.4)
		// where scene cards stand.
		ray.vPref = pair(new Vector3(0, 0, 0), null);
		ray.vPref.keepOut();
		ray.orPref = card(new Vector3(0, 0, 0), new Vector3(1, .02f, 1.4f), null);
		ray.orPref.keepOut();
		ray.floter = new GameObject("floter");
		ray.floter.transform.position = new Vector3(0, 2.7f, 0);
		ray.scoreLabel = new GameObject("score").AddComponent<UILabel>();
		ray.bestScoreLabel = new GameObject("best").AddComponent<UILabel>();
		ray.matList = new Material[] { new Material { name = "red" }, new Material { name = "blue" } };
	}

	static void Main()
	{
		// LoadLevel calls builder, so it must be set first.
		Application.builder = build;
		Application.LoadLevel(0);
		string line;
		// Runs until Quit sets quitting or standard input ends; every line steps at least one
		// frame, so an empty or unknown command just advances once.
		while (!Application.quitting && (line = Console.ReadLine()) != null)
		{
			string[] word = line.Split(' ');
			int frames = 1;
			if (word[0] == "down" || word[0] == "move")
				Input.mousePosition = new Vector3(float.Parse(word[1]), float.Parse(word[2]), 0);
			if (word[0] == "down") Input.button = true;
			if (word[0] == "up") Input.button = false;
			// Seconds become whole frames: at the fixed 1/64 s frame "wait 0.5" gives 32 frames,
			// and anything under one frame still gives one.
			if (word[0] == "wait") frames = Math.Max(1, (int)(float.Parse(word[1]) / Time.deltaTime));
			if (word[0] == "escape") Input.key = KeyCode.Escape;
			// Calls the game's restart handler directly, then steps as for any command.
			if (word[0] == "restart") ray.OnRestartButton();
			for (int i = 0; i < frames; i++)
				Application.step();
			// Escape is held for this command's frames only.
			Input.key = KeyCode.None;
			// Read through ray, which build replaces when the level reloads, so the output always
			// reflects the current scene.
			Console.WriteLine("score " + ray.scoreLabel.text + ", " + ray.bestScoreLabel.text);
			Console.WriteLine("camera " + Camera.main.transform.position + ", floater " + ray.floter.transform.position.y.ToString("0.00"));
			foreach (Renderer card in ray.all.GetComponentsInChildren<Renderer>())
				Console.WriteLine("card " + card.transform.position + " " + card.material.name);
		}
	}
}
