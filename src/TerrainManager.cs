/*
 * Keeps a grid of terrain tiles, by default 11 by 11, loaded and treats it as a wrapping world
 * around the player. Load_Terrains creates one prefab per frame and hides each one. Once all are
 * in, it shows the 3x3 block around the middle tile and starts Check_Player. Check_Player polls
 * the player every 0.1 s; when the player leaves the current tile, it moves the farthest row or
 * column of tiles to the other side and shows the block around the new tile. The static delegates
 * expose height sampling over that block, so other scripts need no reference to this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;

public class TerrainManager : MonoBehaviour
{
	public delegate float dlg_GetMyHeight(Vector3 _pos);
	public delegate float dlg_GetMyHeightForOnce (Transform _transform, bool isParent);

	/// <summary>
	/// Local x and z of the current centre tile; Check_Player and both height lookups measure
	/// positions relative to it.
	/// </summary>
	public static Vector2 curPosition;

	public static int m_iTerrainCount;
	public int m_iWidth = 11;
	public int m_iCurTerrain;
	
	Terrain[] m_Terrains;
	Vector2 newPosition;

	GameObject panel_Loading;

	int tempX;
	int tempY;

	/// <summary>
	/// Indices of the nine shown tiles: slot i*3+k holds the tile k-1 rows and i-1 columns from the
	/// centre, so slot 4 is the centre.
	/// </summary>
	int[] m_iActivatedTerrains;
	bool isLoading;

	public Transform[] trans_Waters;

	public static dlg_GetMyHeight get_MyHeight;
	public static dlg_GetMyHeightForOnce get_MyHeightForOnce;


	void Awake ()
	{
		m_Terrains = new Terrain[m_iWidth * m_iWidth];
		m_iActivatedTerrains = new int[9];

		m_iTerrainCount = 0;

		Timing.RunCoroutine (Load_Terrains ());

		// Static delegates let other scripts sample heights through whichever instance ran Awake
		// last.
		get_MyHeight = new dlg_GetMyHeight (Get_MyHeight);
		get_MyHeightForOnce = new dlg_GetMyHeightForOnce (Get_MyHeightForOnce);


		isLoading = true;

		// The loading panel stays until Load_Terrains has created every tile and destroys it.
		panel_Loading = GameObject.Find ("UI Canvas/Panel_Loading");

		trans_Waters = new Transform[m_iWidth];

		Timing.RunCoroutine (Load_Terrains ());
	}

	void OnDestroy ()
	{ 		
		if (this.enabled) {
			get_MyHeight -= new dlg_GetMyHeight (Get_MyHeight);
		}
	}

	IEnumerator<float> Load_Terrains ()
	{
		while (isLoading) {
			GameObject temp = Instantiate (Resources.Load ("Terrain_" + m_iTerrainCount.ToString ())) as GameObject;
			temp.transform.SetParent (this.transform);
			// Removes the seven-character "(Clone)" suffix that Instantiate appends, so the object
			// keeps the prefab's name.
			temp.name = temp.name.Substring (0, temp.name.Length - 7);
			m_Terrains [m_iTerrainCount] = temp.GetComponent<Terrain> ();

			if (Is_WaterTerrain (m_iTerrainCount)) {
				// Each listed water index divided by 11 lands in a different slot, from 0 to 10,
				// so the eleven water tiles fill every slot.
				trans_Waters [m_iTerrainCount / 11] = m_Terrains [m_iTerrainCount].transform.GetChild (0);
			}

			m_Terrains [m_iTerrainCount].gameObject.SetActive (false);
			m_iTerrainCount++;

			if (m_iTerrainCount.Equals (m_iWidth * m_iWidth)) {
				// With 121 tiles this is index 60, which is row 5, column 5, the middle of the
				// grid.
				Activate_Terrains ((m_iTerrainCount) / 2);



				Timing.RunCoroutine (Check_Player(), Segment.FixedUpdate);
				isLoading = false;
				Destroy (panel_Loading);
				panel_Loading = null;

				GameObject.Find("GameManager").GetComponent<GameManager>().Finish_Loading();

				temp = null;
				break;
			}
			yield return 0f;
		}
	}

	/// <summary>
	/// True only for the eleven listed indices, whose first child is stored in trans_Waters.
	/// </summary>
	bool Is_WaterTerrain(int _idx)
	{


		if (_idx.Equals (5) || _idx.Equals (16)|| _idx.Equals(27)
			|| _idx.Equals(37) || _idx.Equals(48)|| _idx.Equals(59)
			|| _idx.Equals(70) || _idx.Equals(81)|| _idx.Equals(92)
			|| _idx.Equals(103) || _idx.Equals(114)) {
			return true;
		}
		return false;
	}

	public Transform Get_MyWaterTransform()
	{
		// Random.Range with int arguments excludes the upper bound, so any stored water transform
		// can be picked.
		int _targetWaterIndex = Random.Range (0, trans_Waters.Length);
		return trans_Waters[_targetWaterIndex];
	}

	void Activate_Terrains (int curTerrain)
	{
		// Hides the previously shown tiles from last to first; on the first call none are active
		// yet.
		if (Terrain.activeTerrains.Length != 0) {
			for (int i = 8; i >= 0; i--) {
				Terrain.activeTerrains [i].gameObject.SetActive (false);
			}
		}

		m_iCurTerrain = curTerrain;
		curPosition = new Vector2 (m_Terrains [m_iCurTerrain].transform.localPosition.x, m_Terrains [m_iCurTerrain].transform.localPosition.z);

		for (int i = 0; i < 3; i++) {
			// _temp is the tile in the centre's row, one column left, the same, or one right,
			// wrapping within the row. For centre 60 it takes the values 59, 60 and 61. The lines
			// below add the tiles one row before and one row after, wrapping over the whole grid,
			// so i = 0 gives 48, 59 and 70.
			int _temp = ((m_iCurTerrain) - 1 + i + m_iWidth) % m_iWidth + (m_iCurTerrain / m_iWidth) * m_iWidth;
			m_iActivatedTerrains [i * 3] = (_temp - m_iWidth + m_iTerrainCount) % m_iTerrainCount;
			m_iActivatedTerrains [i * 3 + 1] = _temp;
			m_iActivatedTerrains [i * 3 + 2] = (_temp + m_iWidth) % m_iTerrainCount;

			if (!m_Terrains [m_iActivatedTerrains [i * 3]].gameObject.activeSelf) {
				m_Terrains [m_iActivatedTerrains [i * 3]].gameObject.SetActive (true);
			}
			if (!m_Terrains [m_iActivatedTerrains [i * 3 + 1]].gameObject.activeSelf) {
				m_Terrains [m_iActivatedTerrains [i * 3 + 1]].gameObject.SetActive (true);			
			}
			if (!m_Terrains [m_iActivatedTerrains [i * 3 + 2]].gameObject.activeSelf) {
				m_Terrains [m_iActivatedTerrains [i * 3 + 2]].gameObject.SetActive (true);			
			}
		}
	}

	IEnumerator<float> Check_Player ()
	{
		while (Application.isPlaying) {
			tempX = tempY = 0;
			newPosition = new Vector2 (0, 0);

			bool IsChanged = false;

			// The current tile spans 0 to 128 from curPosition, and a swap happens only once the
			// player is 8 units past either edge.
			if (PlayerManager.pData.myPosition.x < curPosition.x - 8) {
				tempX = -1;		
				// 768 is six tiles of 128.
				newPosition.x = -768;
				IsChanged = true;

			}
			if (PlayerManager.pData.myPosition.x > curPosition.x + 136f) {
				tempX = 1;
				newPosition.x = 768;
				IsChanged = true;
			}

			if (PlayerManager.pData.myPosition.z < curPosition.y - 8f) {
				tempY = -1;
				newPosition.y = -768;
				IsChanged = true;
			}
			if (PlayerManager.pData.myPosition.z > curPosition.y + 136f) {
				tempY = 1;
				newPosition.y = 768;
				IsChanged = true;
			}

			if (IsChanged) {
				int _temp = 0;

				if (!tempX.Equals (0)) {
					for (int i = 0; i < m_iWidth; i++) {
						if (tempX < 0) {
							// Takes the row five rows ahead of the centre (with centre row 5 that
							// is row 10) and places it six tiles below curPosition.x. It becomes
							// the new outer row on the side the player moved toward.
							_temp = ((m_iCurTerrain / m_iWidth + m_iWidth / 2) * m_iWidth + i) % m_iTerrainCount;
						} else if (tempX > 0) {
							// Row curRow+6, which wraps to curRow-5, is placed six tiles above
							// curPosition.x instead.
							_temp = ((m_iCurTerrain / m_iWidth + m_iWidth / 2 + 1) * m_iWidth + i) % m_iTerrainCount;
						}
				
						m_Terrains [_temp].transform.position = new Vector3 (curPosition.x + newPosition.x, m_Terrains [_temp].transform.position.y, m_Terrains [_temp].transform.position.z);
					}
				}
	
				if (!tempY.Equals (0)) {
					for (int i = 0; i < m_iWidth; i++) {
						if (tempY < 0) {
							// The same recycling along z uses a column of tiles (index % m_iWidth)
							// instead of a row.
							_temp = ((m_iCurTerrain % m_iWidth) + m_iWidth / 2 + i * m_iWidth) % m_iTerrainCount;
						} else if (tempY > 0) {
							_temp = ((m_iCurTerrain % m_iWidth) + (m_iWidth / 2) + 1 + i * m_iWidth) % m_iTerrainCount;
						}

						m_Terrains [_temp].transform.position = new Vector3 (m_Terrains [_temp].transform.position.x, m_Terrains [_temp].transform.position.y, curPosition.y + newPosition.y);
					}

				}

				// Rows follow x and columns follow z, matching the argument order of
				// Get_TerrainIndex.
				Activate_Terrains (Get_TerrainIndex (tempX, tempY));

			}
			yield return Timing.WaitForSeconds (.1f);
		}
	}

	// The tile _rows rows and _cols columns away from the current one; each wraps around within the grid.
	int Get_TerrainIndex (int _rows, int _cols)
	{
		// For centre 5 (row 0) and _rows -1: (5 - 11 + 121) % 121 = 115, whose row is 10, so the
		// result is 110 + 5 = 115. Adding a full grid or width before each modulo keeps offsets
		// down to minus one width from going negative.
		return (m_iCurTerrain + m_iWidth * _rows + m_iTerrainCount) % m_iTerrainCount / m_iWidth * m_iWidth + (m_iCurTerrain % m_iWidth + _cols + m_iWidth) % m_iWidth;
	}

	/// <summary>
	/// Returns 0 while loading. Otherwise it picks one of the nine shown tiles by the 128-unit band
	/// that the offset from curPosition falls in on each axis, with x picking the row and z the
	/// column. For example, x 200 and z -10 past curPosition selects slot 2: one row ahead and one
	/// column back.
	/// </summary>
	float Get_MyHeight(Vector3 _pos)
	{
		if(isLoading)
		{
			return 0;
		}

		float _xPos = _pos.x - curPosition.x;
		float _zPos = _pos.z - curPosition.y;

		if (_xPos < 0f) {
			if (_zPos < 0f) {
				return m_Terrains[m_iActivatedTerrains[0]].SampleHeight (_pos);
			} else if (_zPos < 128f) {
				return m_Terrains[m_iActivatedTerrains[3]].SampleHeight (_pos);
			} else {
				return m_Terrains[m_iActivatedTerrains[6]].SampleHeight (_pos);
			}
		} else if (_xPos < 128f) {
			if (_zPos < 0f) {
				return m_Terrains[m_iActivatedTerrains[1]].SampleHeight (_pos);
			} else if (_zPos < 128f) {
				return m_Terrains[m_iActivatedTerrains[4]].SampleHeight (_pos);
			} else {
				return m_Terrains[m_iActivatedTerrains[7]].SampleHeight (_pos);
			}
		} else {
			if (_zPos < 0f) {
				return m_Terrains[m_iActivatedTerrains[2]].SampleHeight (_pos);
			} else if (_zPos < 128f) {
				return m_Terrains[m_iActivatedTerrains[5]].SampleHeight (_pos);
			} else {
				return m_Terrains[m_iActivatedTerrains[8]].SampleHeight (_pos);
			}
		}
	}

	float Get_MyHeightForOnce (Transform _transform, bool isParent)
	{
		float _xPos = _transform.position.x - curPosition.x;
		float _zPos = _transform.position.z - curPosition.y;

		if(_xPos < 0f)
		{
			// Shifting negative offsets by one tile makes the truncating division below land on
			// the lower tile: -10 becomes -138 and gives -1, where plain division would give 0.
			_xPos -= 128;
		}

		if(_zPos < 0f)
		{
			_zPos -= 128;
		}

	    int _terrainIndex = Get_TerrainIndex ((int)(_xPos) / 128, (int)(_zPos) / 128);

		// Optionally reparents the transform onto that tile, so it moves along when Check_Player
		// relocates the tile.
		if(isParent)
			_transform.SetParent (m_Terrains [_terrainIndex].transform);
		
		return m_Terrains [_terrainIndex].SampleHeight (_transform.position);

	}
}
