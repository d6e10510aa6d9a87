/*
 * Switches the model's renderer material between normal, break and destroyed looks, skipping the
 * assignment when that look is already applied.
 */
using UnitySampleAssets.Vehicles.Car;
using UnityEngine;

public class CarSetMaterial : MonoBehaviour {

	public Transform model;
	public Material MaterialNormal;
	public Material MaterialBreak;
	public Material MaterialDestroyed;
	
	/// <summary>
	/// 1 is normal, 2 break, 3 destroyed. It starts at -1, so the first SetMaterialNormal always
	/// assigns.
	/// </summary>
	private int material_index = -1;
	// Use this for initialization
	void Start () {
		// Without its own break material, the break look is the same as normal.
		if( MaterialBreak == null)
			MaterialBreak = MaterialNormal;
		SetMaterialNormal();
	}
	
	public void SetMaterialNormal(){
		if( material_index == 1)
			return;
		model.gameObject.renderer.material = MaterialNormal;
		material_index = 1;
	}
	public void SetMaterialBreak(){
		if( material_index == 2)
			return;
		model.gameObject.renderer.material = MaterialBreak;
		material_index = 2;
	}
	public void SetMaterialDestroyed(){
		if( material_index == 3)
			return;
		model.gameObject.renderer.material = MaterialDestroyed;
		material_index = 3;
	}
}
