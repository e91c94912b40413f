/*
 * Registers the mod with the spaar mod loader. On load it creates a host GameObject carrying
 * Water2Mod, and unloading destroys that host, which removes the water logic.
 */
using System;
using spaar.ModLoader;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Water2 {
public class BesiegeModLoader : Mod
{
	public GameObject host;
	public override string Name 
	{
		get
		{
			return "Water2Mod";
		}
	}

	public override string DisplayName
	{
		get
		{
			return "Water Mod 2";
		}
	}
	
	public override string BesiegeVersion 
	{
		get 
		{
			return "v0.10";
		}
	}

	public override string Author 
	{
		get
		{
			return "SolmeTo";
		}
	}
	
	public override Version Version 
	{
		get
		{
			return new Version(100, 100);
		}
	}

	public override bool CanBeUnloaded
	{
		get
		{
			return true;
		}
	}

	public override void OnLoad()
	{
		host = new GameObject();
		host.AddComponent<Water2Mod>();
		// Keeps the host alive across level changes, so Water2Mod receives OnLevelWasLoaded for
		// every level.
		GameObject.DontDestroyOnLoad(host);
	}

	public override void OnUnload()
	{
		GameObject.Destroy(host);
	}
}
}
