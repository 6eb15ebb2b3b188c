/*
 * Tracks which of Count secret objects have been found and saves them in PlayerPrefs under
 * SecretKey as a string of '1' and '0' characters, indexed by Id. Awake loads that string.
 * MarkAsFound updates the list, rewrites the string and raises OnSecretObjectFound with the new
 * total. Once NumNeededToFind is reached, it unlocks HoleToUnlock a single time.
 */
using UnityEngine;
using System.Collections.Generic;

public class SecretObjectController : MonoBehaviour
{
	public SecretObject.EType SecretType;
	public SecretObject Prefab;
	public string SecretKey = "secrets_Halloween2017";
	public int Count = 51;
	public int NumNeededToFind = 50;
	public HoleData HoleToUnlock;

	private List<bool> _foundObjects;



	public static OnSecretObjectFoundDelegate OnSecretObjectFound;
	public delegate void OnSecretObjectFoundDelegate( SecretObjectController controller, int newTotal );



	private void Awake()
	{
		Init();
	}

	private void Init()
	{
		// Every slot starts false, so a saved string shorter than Count leaves the tail unfound,
		// and extra characters are ignored.
		_foundObjects = new List<bool>( Count );

		for( int i=0; i<Count; ++i )
		{
			_foundObjects.Add( false );
		}

		if( PlayerPrefs.HasKey( SecretKey ) )
		{
			string data = PlayerPrefs.GetString( SecretKey );
			for( int i=0; i<data.Length && i<_foundObjects.Count; ++i )
			{
				if( data[i] == ('1') )
				{
					_foundObjects[i] = true;
				}
			}
		}
	}

	public bool HasBeenFound( int Id )
	{
		if( Id >= 0 && Id < _foundObjects.Count )
		{
			return _foundObjects[Id];
		}
		
		return false;
	}

	public int GetNumFound()
	{
		int num = 0;
		for( int i=0; i<_foundObjects.Count; ++i )
		{
			if( _foundObjects[i] ) { num += 1; }
		}
		return num;
	}

	public void MarkAsFound( int Id )
	{
		if( Id >= 0 && Id < _foundObjects.Count )
		{
			GA.OnSecretItemFound( SecretKey );

			_foundObjects[Id] = true;

			// The whole save string is rebuilt on each call; for example, flags true,false,true
			// give "101" and a total of 2.
			string data = string.Empty;
			int numFound = 0;
			for( int i=0; i<_foundObjects.Count; ++i )
			{
				data += ( _foundObjects[i] ? "1" : "0" );
				if( _foundObjects[i] ) { numFound += 1; }
			}

			if( OnSecretObjectFound != null )
			{
				OnSecretObjectFound( this, numFound );
			}

			bool foundAll = numFound >= NumNeededToFind;
			// The SecretFound check keeps the unlock, save and OnHoleWon from repeating on later
			// finds.
			if( foundAll && !HoleToUnlock.SecretFound )
			{
				HoleToUnlock.SecretFound = true;
				PlayerData.Save();

				if( GameScene.OnHoleWon != null )
				{
					GameScene.OnHoleWon( null, HoleToUnlock );
				}

				GA.OnSecretUnlocked( SecretKey );
			}

			if( SecretType == SecretObject.EType.Halloween2017 )
			{
				PlayerPrefs.SetString( SecretKey, data );
			}
		}
	}
}
