// Stand-in for the mod loader (spaar.ModLoader) and the game's own types that the mod uses: only
// the members that it calls.
using System;
using UnityEngine;

namespace spaar.ModLoader {
public abstract class Mod {
	public abstract string Name { get; }
	public abstract string DisplayName { get; }
	public abstract string Author { get; }
	public abstract string BesiegeVersion { get; }
	public abstract Version Version { get; }
	public abstract bool CanBeUnloaded { get; }
	public abstract void OnLoad();
	public abstract void OnUnload();
}
}

public class MyBlockInfo : MonoBehaviour {
	public string blockName;
	public float sliderValue;
}

public static class AddPiece {
	public static bool isSimulating;
}

public class FireTag : MonoBehaviour {
	public FireController fireControllerCode;
}

public class FireController : MonoBehaviour {
	public bool burning = true;
	public void DouseFire() { burning = false; }
}

public class BreakOnForce : MonoBehaviour {
	public float ForsToBrack;
}
