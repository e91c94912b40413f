using System;
using System.IO;
using UnityEngine;
using Water2;
using Xunit;
using Object = UnityEngine.Object;

// Each test loads the mod as the loader does and a level through the stand-in engine.
public class Water2Tests : IDisposable {
	BesiegeModLoader mod = new BesiegeModLoader();
	StringWriter log = new StringWriter();
	string bundle;

	public Water2Tests() {
		Console.SetOut(log);
		Application.dataPath = Directory.CreateTempSubdirectory().FullName;
		bundle = Application.dataPath + "/Mods/Resources/Water.unity3d.dll";
		Directory.CreateDirectory(Path.GetDirectoryName(bundle));
		// An empty file is enough, because the stub WWW only checks that the path exists before it
		// hands out a bundle.
		File.WriteAllBytes(bundle, new byte[0]);
		mod.OnLoad();
	}

	public void Dispose() {
		mod.OnUnload();
		// AddPiece.isSimulating is static, and Host.Add reads it to decide whether new parts are
		// kinematic, so it must be reset between tests.
		Host.Simulate(false);
	}

	static void Level(params string[] lines) {
		Engine.LoadLevel(1, () => { foreach (string line in lines) Host.Add(line); });
	}

	static void Frames(int n) {
		for (int i = 0; i < n; i++) Engine.Frame();
	}

	static GameObject Find(string name) { return GameObject.Find(name); }

	[Fact]
	public void HostSurvivesLevelLoadsUntilUnloaded() {
		Level("static bgeL0 0 0 0");
		// Exactly one Water2Mod must outlive the level load, which destroys every object not
		// marked kept.
		Assert.Single(Object.FindObjectsOfType<Water2Mod>());
		mod.OnUnload();
		Assert.Empty(Object.FindObjectsOfType<Water2Mod>());
	}

	[Fact]
	public void WaterNeedsBgeL0AndTheBundle() {
		Level("static bgeL0 0 0 0", "camera cam 0 20 0");
		// After 45 frames, game time is 0.9 s and water must not exist yet. After 55 frames it is
		// 1.1 s and water must exist, so water appears within that window.
		Frames(45);
		Assert.Null(Find("Water"));
		Frames(10);
		GameObject water = Find("Water");
		Assert.Equal(new Vector3(0, 10, 0), water.transform.position);
		Assert.Equal(new Vector3(5, 1, 5), water.transform.localScale);
		Assert.True(water.collider.isTrigger);

		Level("camera cam 0 20 0");
		Frames(60);
		Assert.Null(Find("Water"));

		Level("static bgeL0 0 0 0", "camera cam 0 20 0");
		Frames(60);
		Assert.True(Find("Water"));

		File.Delete(bundle);
		Level("static bgeL0 0 0 0", "camera cam 0 20 0");
		Frames(60);
		Assert.Null(Find("Water"));
		Assert.Contains("Please Install The Water.unity3d", log.ToString());
	}

	[Fact]
	public void FogIsOnOnlyBelowTheWater() {
		Level("static bgeL0 0 0 0", "camera cam 0 5 0");
		Frames(60);
		Assert.True(RenderSettings.fog);
		Assert.Equal(FogMode.ExponentialSquared, RenderSettings.fogMode);
		Assert.Equal(0.015f, RenderSettings.fogDensity);
		Find("cam").transform.position = new Vector3(0, 15, 0);
		Frames(1);
		Assert.False(RenderSettings.fog);
	}

	[Fact]
	public void EveryBodyGetsAFloaterOnceWaterExists() {
		Level("static bgeL0 0 0 0", "camera cam 0 20 0", "body Rock 0 5 0", "block WOOD 0 5 0");
		Frames(45);
		Assert.Empty(Object.FindObjectsOfType<Floater>());
		Frames(10);
		Assert.All(Object.FindObjectsOfType<Rigidbody>(), rb => Assert.True(rb.GetComponent<Floater>()));
	}

	[Fact]
	public void MultiplierFollowsTheMaterial() {
		Level("static bgeL0 0 0 0", "camera cam 0 20 0", "block WOODEN_BLOCK 0 5 0", "block BALLOON 0 5 0 2",
			"block WHEEL 0 5 0", "block BOULDER 0 5 0", "body Bone 0 5 0", "body Knight 0 3 0",
			"objective Weak 0 5 0 6", "objective Strong 0 5 0 10");
		Frames(60);
		Host.Simulate(true);
		Frames(1);
		// A block's multiplier is read one frame after simulation starts, once every Rigidbody has
		// just turned non-kinematic.
		Func<string, float> multiplier = name => Find(name).GetComponent<Floater>().multiplier;
		Assert.Equal(29.43, multiplier("WOODEN_BLOCK"), 3);
		Assert.Equal(117.72, multiplier("BALLOON"), 3);
		Assert.Equal(19.62, multiplier("WHEEL"), 3);
		Assert.Equal(0, multiplier("BOULDER"));
		Assert.Equal(0, multiplier("Bone"));
		Assert.Equal(19.62, multiplier("Knight"), 3);
		Assert.Equal(10, Find("Knight").transform.position.y);
		Assert.Equal(0, multiplier("Weak"));
		Assert.Equal(12, Find("Weak").GetComponent<BreakOnForce>().ForsToBrack);
		Assert.Equal(10, Find("Strong").GetComponent<BreakOnForce>().ForsToBrack);
	}

	[Fact]
	public void PartsFloatWhileSimulating() {
		Level("static bgeL0 0 0 0", "camera cam 0 20 0", "block WOOD 0 5 0", "burning Torch 0 9.5 0");
		Frames(60);
		Host.Simulate(true);
		Rigidbody wood = Find("WOOD").GetComponent<Rigidbody>();
		// The block starts sinking at 3 m/s, so a positive vertical speed after one frame shows
		// that the water pushed it back up.
		wood.velocity = new Vector3(0, -3, 0);
		Frames(1);
		Assert.Equal(10, wood.drag);
		Assert.Equal(3.15, wood.angularDrag, 3);
		Assert.True(wood.velocity.y > 0);
		Assert.Null(Find("Torch").GetComponent<FireTag>());
		Assert.Null(Find("Torch").GetComponent<FireController>());
		Assert.False(Find("Torch").GetComponent<ParticleSystem>().isPlaying);

		Frames(150);
		// After 150 more frames (3 s), the block is expected to rest at the water's height of 10,
		// with vertical speed 0.
		Assert.InRange(wood.transform.position.y, 9.8f, 10.2f);
		Assert.Equal(0, wood.velocity.y);
		Assert.Equal(10, wood.drag);

		// Lifting the block to y 15, above the water at y 10, should bring its drag and angular
		// drag back to the Rigidbody defaults.
		wood.transform.position = new Vector3(0, 15, 0);
		Frames(1);
		Assert.Equal(0, wood.drag);
		Assert.Equal(0.05f, wood.angularDrag);

		Floater floater = wood.GetComponent<Floater>();
		Host.Simulate(false);
		Frames(1);
		// This uses the stub's bool conversion, which is false once an object has been destroyed,
		// so the Floater must be gone one frame after simulation stops.
		Assert.False(floater);
	}
}
