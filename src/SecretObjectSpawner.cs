/*
 * At Start, instantiates the matching controller's Prefab here, tagged with this spawner's Id,
 * unless that Id is already found. In the editor it draws a preview of the prefab's mesh where it
 * will appear, or a cyan cube if there is no mesh.
 */
using UnityEngine;


public class SecretObjectSpawner : MonoBehaviour
{
	public SecretObject.EType SecretType;
	public int Id;

	private void Start()
	{
		SecretObjectController[] controllers = FindObjectsOfType<SecretObjectController>();

		for( int i=0; i<controllers.Length; ++i )
		{
			if( controllers[i].SecretType == SecretType && !controllers[i].HasBeenFound( Id ) )
			{
				// Only the first controller whose SecretType matches is used. The copy takes this
				// transform's position, rotation and local scale before it is parented here.
				SecretObject secret = Object.Instantiate( controllers[i].Prefab, transform.position, transform.rotation );
				secret.transform.localScale = transform.localScale;
				secret.transform.parent = transform;
				secret.Id = Id;
				break;
			}
		}
	}



	private void OnDrawGizmos()
	{
		if( !Application.isPlaying )
		{
			SecretObjectController[] controllers = FindObjectsOfType<SecretObjectController>();

			for( int i=0; i<controllers.Length; ++i )
			{
				if( controllers[i].SecretType == SecretType )
				{
					SecretObject prefab = controllers[i].Prefab;

					if( prefab != null && prefab.MeshFilter != null )
					{
						Vector3 scale = transform.localScale;
						Quaternion rotation = transform.rotation;

						// When the mesh sits on a child of the prefab, that child's local scale
						// and rotation are folded in, but its local position is not.
						if( prefab.MeshFilter.transform != prefab.transform )
						{
							scale.Scale( prefab.MeshFilter.transform.localScale );
							rotation *= prefab.MeshFilter.transform.localRotation;
						}

						prefab.MeshFilter.GetComponent<MeshRenderer>().sharedMaterial.SetPass( 0 );

						Matrix4x4 trs = new Matrix4x4();
						trs.SetTRS( transform.position, rotation, scale );
						Graphics.DrawMeshNow( prefab.MeshFilter.sharedMesh, trs );
					}
					else
					{
						Gizmos.color = new Color( 0f, 1f, 1f );
						// Placed and turned by the gizmo matrix, sized by the spawner's scale.
						Gizmos.matrix = Matrix4x4.TRS( transform.position, transform.rotation, Vector3.one );
						Gizmos.DrawCube( Vector3.zero, transform.localScale );
					}
					break;
				}
			}
		}
	}
}
