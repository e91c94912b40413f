/*
 * Gives each rigid body buoyancy and water drag against the shared Water2Mod.water surface. Start
 * picks a per-body lift multiplier from gravity and the block type. FixedUpdate then sorts the
 * body into one of three zones each physics step: more than 0.2 below the surface, more than 0.2
 * above it, or the band between. Drag is raised on entering water and restored on leaving. The
 * component removes itself outside simulation or on any exception, such as water still being null,
 * and Water2Mod re-adds it later.
 */
using System;
using UnityEngine;
namespace Water2 {
public class Floater : MonoBehaviour {
	public float originalDrag = 0;
	public float currentDrag = 0;
	
	public float originalAngularDrag = 0;
	public float currentAngularDrag = 0;
	
	public float originalMass = 1;
	private Rigidbody rigidBody;
	/// <summary>
	/// Lift scale. Example with gravity y of -9.81: a wood block gets 9.81 × 3 = 29.43.
	/// </summary>
	public float multiplier = 1;
	public bool useMassChange = false;
	
	public float dragPlus = 5;
	public float dragMult = 2;
	public float massMultiplier = 2.5f;
	
	public float rotForce = 5;
	public float waterForce = 200;
	/// <summary>
	/// Tracks which side of the surface the body was on last, so the mass and velocity changes run
	/// once per crossing.
	/// </summary>
	private bool above = true;
	private bool isKinematic = false;
	private FireTag fireTag;
	public void Start () {
		rigidBody = GetComponent<Rigidbody>();
		if (rigidBody == null) Destroy(this);
		
		// Lift starts as the gravity magnitude, so a multiplier of 1 exactly cancels gravity.
		multiplier = -Physics.gravity.y;
		MyBlockInfo mbi = gameObject.GetComponent<MyBlockInfo>();
		if(mbi != null)
		{
			string[] metalblock = new string[]{ "BALLAST", "PLOW", "METAL", "HOLDER", "DRILL", "HINGE", "CANNON", "THROWER", "SAW", "SPIKE", "DECOUPLER", "SUSPENSION", "PISTON", "SPINNING", "GRABBER", "STEERING", "COG", "JOINT", "BLADE", "PIPE" };
			if(mbi.blockName == "BALLOON"){
				// Balloons scale with their slider value, e.g. slider 0.5 gives 9.81 × 3.
				multiplier *= mbi.sliderValue*6;
			}else if(mbi.blockName.Contains("WOOD")){
				multiplier *= 3f;
			}else if(mbi.blockName.Contains("WHEEL") || mbi.blockName.Contains("GRIP")){
				multiplier *= 2f;
			}else if(mbi.blockName.Contains("BOULDER")){
				// A zero multiplier still gets water drag, but the below-surface force becomes
				// zero and the near-surface branch is skipped.
				multiplier = 0f;
			}
		}else{
			if(name.Contains("Bone")){
				multiplier = 0f;
			}else if(name.ToUpper().Contains("KNIGHT")){
				// Knights are moved to the water height when the component starts.
				transform.position = new Vector3(transform.position.x, Water2Mod.water.transform.position.y, transform.position.z);
				multiplier *= 2;
			}else if(tag == "ObjectiveObj"){
				BreakOnForce bof = GetComponent<BreakOnForce>();
				if(bof != null){
					// Objective objects with a break threshold under 10 have it doubled, e.g. 6
					// becomes 12.
					if(bof.ForsToBrack < 10){
						bof.ForsToBrack *= 2;
					}
				}
				multiplier = 0f;
			}

		}
		
		
		// Stores the out-of-water values that are restored when the body rises back above the
		// surface.
		originalDrag = rigidBody.drag;
		currentDrag = originalDrag;
		
		originalAngularDrag = rigidBody.angularDrag;
		currentAngularDrag = originalAngularDrag;
		
		originalMass = rigidBody.mass;
		
		fireTag = GetComponent<FireTag>();
	}
	public void FixedUpdate()
	{
		try{
			if(AddPiece.isSimulating){
				
				if(fireTag != null){
					// Fire is put out once the body is within 0.1 above the surface or anywhere
					// lower. FireTag is then destroyed, so this runs only once.
					if(transform.position.y <= Water2Mod.water.transform.position.y+0.1f){
						if(fireTag.fireControllerCode != null){
							fireTag.fireControllerCode.DouseFire();
							Destroy(fireTag.fireControllerCode);
						}
						ParticleSystem[] ps = GetComponentsInChildren<ParticleSystem>();
						for(int i = 0; i < ps.Length; i++){
							ps[i].Stop();
						}
						Destroy(fireTag);
					}
				}
				
				// The 0.2 gap on each side forms a band around the surface where the near-surface
				// branch applies instead.
				if(transform.position.y < Water2Mod.water.transform.position.y-0.2f){	//If the object went below the water
				
					// Applies the water drag only when the stored value no longer matches the
					// body, for example on first entry or after something else changed the drag.
					// Example: drag 1 becomes (1 + 5) × 2 = 12.
					if(currentDrag == rigidBody.drag && currentDrag != originalDrag){}else{
						originalDrag = rigidBody.drag;
						rigidBody.drag += dragPlus;
						rigidBody.drag *= dragMult;
						currentDrag = rigidBody.drag;
					}
					
					// Angular drag uses the same scheme. Example: 0.05 becomes (0.05 + 1) × 3 =
					// 3.15.
					if(currentAngularDrag == rigidBody.angularDrag && currentAngularDrag != originalAngularDrag){}else{
						originalAngularDrag = rigidBody.angularDrag;
						rigidBody.angularDrag += 1;
						rigidBody.angularDrag *= 3;
						currentAngularDrag = rigidBody.angularDrag;
					}
					
					
					if(above){
						above = false;
						if(useMassChange){
							originalMass = rigidBody.mass;
							// With mass change on, entering water multiplies mass by 2.5, cuts
							// velocity by a tenth and then divides it by 2.5. Leaving water
							// reverses the mass change and multiplies velocity by 2.5.
							rigidBody.mass *= massMultiplier;
							if(!rigidBody.isKinematic){
								rigidBody.velocity -= rigidBody.velocity/10;
								rigidBody.velocity /= massMultiplier;
							}
						}else{
							if(!rigidbody.isKinematic){
								// Without mass change, entering water cancels only the vertical
								// velocity.
								rigidbody.velocity -= rigidbody.velocity.y * Vector3.up;
							}
						}
					}
					// Upward acceleration scales with the step length. Example: 29.43 × 200 × 0.02
					// ≈ 117.7 per step.
					rigidbody.AddForce(Vector3.up * multiplier * waterForce * Time.fixedDeltaTime, ForceMode.Acceleration);
				}else if(transform.position.y > Water2Mod.water.transform.position.y+0.2f){
					if(!above){
						above = true;
						if(useMassChange){
							rigidBody.mass = originalMass;
							if(!rigidBody.isKinematic){
								rigidBody.velocity -= rigidBody.velocity/10;
								rigidBody.velocity *= massMultiplier;
							}
						}else{
							if(!rigidbody.isKinematic){
								rigidbody.velocity -= rigidbody.velocity.y * Vector3.up;
							}
						}
						// Leaving water restores the drag values saved when the body entered.
						rigidBody.drag = originalDrag;
						currentDrag = originalDrag;
						rigidBody.angularDrag = originalAngularDrag;
						currentAngularDrag = originalAngularDrag;
					}
				}else if(multiplier > 0){
					if(currentDrag == rigidBody.drag && currentDrag != originalDrag){}else{
						originalDrag = rigidBody.drag;
						rigidBody.drag += dragPlus;
						rigidBody.drag *= dragMult;
						currentDrag = rigidBody.drag;
					}
					
					if(currentAngularDrag == rigidBody.angularDrag && currentAngularDrag != originalAngularDrag){}else{
						originalAngularDrag = rigidBody.angularDrag;
						rigidBody.angularDrag += 1;
						rigidBody.angularDrag *= 3;
						currentAngularDrag = rigidBody.angularDrag;
					}
					
					
					if(above){
						above = false;
						if(useMassChange){
							originalMass = rigidBody.mass;
							rigidBody.mass *= massMultiplier;
							if(!rigidBody.isKinematic){
								rigidBody.velocity -= rigidBody.velocity/10;
								rigidBody.velocity /= massMultiplier;
							}
						}else{
							if(!rigidbody.isKinematic){
								rigidbody.velocity -= rigidbody.velocity.y * Vector3.up;
							}
						}
					}
					
					// Cancels gravity as an acceleration so the body holds its height in the band.
					// It also adds a horizontal term built from angular velocity, scaled by
					// rotForce.
					Vector3 v = -Physics.gravity + new Vector3(-rigidBody.angularVelocity.z, 0, rigidBody.angularVelocity.x) * rotForce;
					rigidbody.AddForce(v, ForceMode.Acceleration);
				}
			}else{
				Destroy(this);
			}
		}catch(Exception e){
			Debug.Log(name + ": "+e.ToString());
			Destroy(this);
		}
	}
}
}
