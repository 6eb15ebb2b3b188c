/*
 * Manages a hole's flag pole and a looping 3D wind sound played at its transform. OnEnable,
 * OnDisable and SetFlagActive all go through StartLoopSound and StopLoopSound, which share
 * _loopSound so that a variation already playing is not started again. In play mode, a hole with
 * SecretHole set turns itself off during championship, timed or multiplayer games.
 */
using UnityEngine;

using DarkTonic.MasterAudio;

[ExecuteInEditMode]
public class GolfHole : MonoBehaviour
{
	/// <summary>
	/// Shared by all instances: raised in Awake and lowered in OnDestroy, where it is clamped so it
	/// never drops below zero.
	/// </summary>
	private static int _numFlagsInScene = 0;
	
	public MeshFilter DepthMaskMesh;
	public MeshFilter HoleMesh;
	public GameObject FlagPole;
	public bool Initialized = false;
	[HideInInspector]
	public Vector3[] OriginalHoleVerts;
	public ResourceRefGolfHole OriginalPrefab;
	public MeshRenderer FlagRenderer;
	public HoleData SecretHole;
	public bool UnlocksAllHolesCheat;
	
	[SoundGroupAttribute]
	public string WindyFlagSound;
	
	private SoundGroupVariation _loopSound;
	
	[System.Serializable]
	public class ResourceRefGolfHole : ResourceRef<GolfHole> {}
	
	void Awake()
	{
		_numFlagsInScene += 1;
		
		if (_numFlagsInScene > 1)
		{
			Material flagMaterial = FlagRenderer != null ? FlagRenderer.material : null;
		}
		
		// Deactivate ourself if there is a secret hole around for Championship / Timed / Multiplayer games
		if (Application.isPlaying && SecretHole != null && (GameScene.Instance.InChampionshipMode || GameScene.Instance.InTimedMode || GameScene.InMultiplayerGame))
		{
			gameObject.SetActive(false);
		}
	}
		
	void OnEnable() { StartLoopSound(); }
	
	void OnDisable() { StopLoopSound(); }
	
	private void StartLoopSound()
	{
		// The sound starts only in play mode, with a current hole, a non-empty sound group name
		// and a WindObject in the scene.
		if (!Application.isPlaying) return;
		if (GameScene.CurrentHole == null) return;
		if (string.IsNullOrEmpty(WindyFlagSound)) return;
		if (FindObjectOfType<WindObject>() == null) return;
		if (_loopSound != null && _loopSound.IsPlaying) return;
		
		PlaySoundResult result = MasterAudio.PlaySound3DAtTransform(WindyFlagSound, transform);
		_loopSound = result.ActingVariation;
	}
	
	private void StopLoopSound()
	{
		if (_loopSound == null) return;
		if (!_loopSound.IsPlaying) return;
		
		_loopSound.Stop();
		// This is cleared only after an explicit stop. A variation that ended on its own stays
		// referenced and is replaced on the next start.
		_loopSound = null;
	}
	
	public void SetFlagActive(bool active)
	{
		FlagPole.SetActive(active);
		
		if (!active) StopLoopSound();
		else StartLoopSound();
	}
	
	void OnDestroy()
	{
		_numFlagsInScene = Mathf.Max(0, _numFlagsInScene - 1);
	}
	
	void Update()
	{
	}
}
