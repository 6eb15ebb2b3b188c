/*
 * Applies this object's wave and foam settings to the materials of its three water mesh renderers
 * when it wakes. Awake must find all three filters and renderers set.
 */
using UnityEngine;

public class WaterBlockReplacement : MonoBehaviour 
{
	public MeshFilter Filter;
	public MeshFilter FringesFilter;
	public MeshFilter EdgesFilter;
	public bool UseWaves = true;
	public bool ScrollWater = true;
	public float WaveHeight = 0.1f;
	public float WaveSpeed = 0.28f;
	public float FoamLength = 0.3f;
	public float FoamSpeed = 0.3f;
	public bool FadeFoam;
	
	[System.NonSerialized] public GameObject Prefab;
	Material _meshMat;
	Material _fringeMat;
	Material _edgeMat;

	public void Awake()
	{
		// Renderer.material returns an instance for this renderer, so the settings touch only this
		// object; OnDestroy destroys these instances.
		_meshMat = Filter.GetComponent<Renderer>().material;
		_fringeMat = FringesFilter.GetComponent<Renderer>().material;
		_edgeMat = EdgesFilter.GetComponent<Renderer>().material;

		UpdateShader();
	}

	void OnDestroy()
	{
		Destroy(_meshMat);
		Destroy(_fringeMat);
		Destroy(_edgeMat);
	}

	void UpdateShader()
	{
		// Shader.EnableKeyword and Shader.DisableKeyword set global keywords, affecting every
		// material, not just these three.
		if(UseWaves)
			Shader.EnableKeyword("WATER_WAVES");
		else
			Shader.DisableKeyword("WATER_WAVES");

		if(ScrollWater)
			Shader.EnableKeyword("SCROLL_WATER");
		else
			Shader.DisableKeyword("SCROLL_WATER");

		_meshMat.SetFloat("_WaveHeight", WaveHeight);
		_fringeMat.SetFloat("_WaveHeight", WaveHeight);
		_edgeMat.SetFloat("_WaveHeight", WaveHeight);

		_meshMat.SetFloat("_WaveSpeed", WaveSpeed);
		_fringeMat.SetFloat("_WaveSpeed", WaveSpeed);
		_edgeMat.SetFloat("_WaveSpeed", WaveSpeed);

		// Foam values go only to the fringe material.
		_fringeMat.SetFloat("_FoamSpeed", FoamSpeed);
		_fringeMat.SetFloat("_FadeFoam", FadeFoam ? 1 : 0);
	}
}
