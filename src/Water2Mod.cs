/*
 * Sets up water for each loaded level and keeps it working every frame. A coroutine runs after
 * each level load and, when a marker object and the asset bundle file both exist, instantiates the
 * water prefab at height 10. The prefab's colliders are made triggers, so bodies pass through and
 * buoyancy comes only from Floater. Each frame, Update switches underwater fog by camera height
 * and attaches a Floater to any rigid body without one.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Water2 {
public class Water2Mod : MonoBehaviour {
	/// <summary>
	/// Shared with Floater, which reads its height. It stays null until a level loads the water
	/// bundle.
	/// </summary>
	public static GameObject water;
	private void Start()
	{
		
	}
	private IEnumerator SetUpLevel()
	{
		// Waits one second after the level load before looking for the marker object.
		yield return new WaitForSeconds(1F);
		if (GameObject.Find("bgeL0") != null && File.Exists(Application.dataPath+"/Mods/Resources/Water.unity3d.dll")){
			Debug.Log("Loading...");
			WWW www = new WWW("file:///"+Application.dataPath+"/Mods/Resources/Water.unity3d.dll");
			yield return www;
			Debug.Log("Done!");
			AssetBundle assetBundle = www.assetBundle;
			water = (GameObject)Instantiate(assetBundle.Load("Water4Example (Advanced)"), new Vector3(0F, 10F, 0F), new Quaternion());
			// Passing false unloads the bundle data but keeps the instantiated water.
			assetBundle.Unload(false);
			// Widens the surface five times along x and z and leaves its height unchanged.
			water.transform.localScale = new Vector3(water.transform.localScale.x*5,water.transform.localScale.y,water.transform.localScale.z*5);
			water.name = "Water";
			water.collider.isTrigger = true;
			foreach(Collider item in water.GetComponentsInChildren<Collider>()){
				item.isTrigger = true;
			}
		}else if(!File.Exists(Application.dataPath+"/Mods/Resources/Water.unity3d.dll")){
			Debug.Log("Please Install The Water.unity3d");
		}
	}

	private void OnLevelWasLoaded(int level) {
		StartCoroutine(SetUpLevel());
	}
	private void Update()
	{	
		if(water == null) return;
		// The fog is enabled only while the camera is below the water surface.
		if(Camera.main.transform.position.y < water.transform.position.y){
			RenderSettings.fogColor = Color.Lerp(Color.blue, Color.black, 0.5f);
			RenderSettings.fogStartDistance = 0f;
			RenderSettings.fogEndDistance = 0.5f;
			RenderSettings.fogMode = FogMode.ExponentialSquared;
			RenderSettings.fogDensity = 0.015f;
			RenderSettings.fog = true;
		}else{
			RenderSettings.fog = false;
		}
		
		if(water != null){
			// Scans every frame, so bodies spawned later, or whose Floater removed itself, get a
			// new Floater.
			Rigidbody[] bodies = FindObjectsOfType<Rigidbody>();
			for(int i = 0; i < bodies.Length; i++){
				Rigidbody body = bodies[i];
				if(!body.GetComponent<Floater>()){
					body.gameObject.AddComponent<Floater>();
				}
			}
		}
	}
}
}
