// Stand-in host: plays the mod loader and the game. It loads the mods in <dataPath>/Mods/, builds
// the level read from standard input, simulates it and prints what the mods did.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using spaar.ModLoader;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host {
	public static void Main(string[] args) {
		Application.dataPath = Path.GetFullPath(args[0]);
		List<Mod> mods = new List<Mod>();
		foreach (string file in Directory.GetFiles(Application.dataPath + "/Mods", "*.dll")) {
			foreach (Type t in Assembly.LoadFrom(file).GetTypes()) {
				if (!t.IsSubclassOf(typeof(Mod)) || t.IsAbstract) continue;
				Mod mod = (Mod)Activator.CreateInstance(t);
				Console.WriteLine("Loading " + mod.DisplayName + " by " + mod.Author + ", version " + mod.Version);
				mod.OnLoad();
				mods.Add(mod);
			}
		}
		GameObject[] hosts = GameObject.scene.ToArray();

		Engine.LoadLevel(1, () => {
			string line;
			while ((line = Console.ReadLine()) != null) if (line.Trim() != "") Add(line);
		});
		for (int i = 0; i < 60; i++) Engine.Frame();
		Simulate(true);
		for (int i = 0; i < 150; i++) Engine.Frame();
		foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) {
			Console.WriteLine($"{rb.name}: height {rb.transform.position.y:0.00}, vertical speed {rb.velocity.y:0.00}, drag {rb.drag:0.##}, angular drag {rb.angularDrag:0.##}" + (rb.GetComponent<FireTag>() ? ", burning" : ""));
		}
		Console.WriteLine("fog: " + (RenderSettings.fog ? "on" : "off"));
		GameObject water = GameObject.Find("Water");
		Console.WriteLine(water ? "water at " + water.transform.position + ", scale " + water.transform.localScale : "no water");

		MonoBehaviour[] floaters = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.GetType().Name == "Floater").ToArray();
		Simulate(false);
		Engine.Frame();
		Console.WriteLine("simulation stopped; Floaters left of " + floaters.Length + ": " + floaters.Count(f => f));
		foreach (Mod mod in mods) mod.OnUnload();
		Console.WriteLine("mods unloaded; their host objects left in the scene: " + hosts.Count(g => g));
	}

	// One object a line: kind name x y z [value], kind camera, static, body, block, burning or objective.
	public static void Add(string line) {
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float[] v = w.Skip(2).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		GameObject g = new GameObject(w[1]);
		g.transform.position = new Vector3(v[0], v[1], v[2]);
		if (w[0] == "camera") g.AddComponent<Camera>();
		if (w[0] == "camera" || w[0] == "static") return;
		g.AddComponent<Rigidbody>().isKinematic = !AddPiece.isSimulating;
		if (w[0] == "block") {
			MyBlockInfo block = g.AddComponent<MyBlockInfo>();
			block.blockName = w[1];
			block.sliderValue = v.Length > 3 ? v[3] : 1;
		} else if (w[0] == "burning") {
			g.AddComponent<FireTag>().fireControllerCode = g.AddComponent<FireController>();
			g.AddComponent<ParticleSystem>();
		} else if (w[0] == "objective") {
			g.tag = "ObjectiveObj";
			g.AddComponent<BreakOnForce>().ForsToBrack = v[3];
		}
	}

	// Parts are kinematic while the machine is being built and move only while it simulates.
	public static void Simulate(bool on) {
		AddPiece.isSimulating = on;
		foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.isKinematic = !on;
	}
}
