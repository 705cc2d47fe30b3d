/*
 * Spawns the starting terrain sector, a DirectionController for it and an FPS object, and later
 * clones neighbouring sectors on request. Awake publishes this manager through Instance. Start
 * builds a width-by-height grid of terrain prefabs from the terrains array and instantiates the
 * start one. DirectionController.OnExit calls AddNewTerrain, which finds the calling sector's grid
 * cell by its TerrainControllerData index, clones the adjacent prefab and attaches a fresh
 * DirectionController. Every DirectionController reads sectorData to lay out its borders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Grid dimensions in sectors: width counts columns (matrix x) and height counts rows (matrix y).
/// </summary>
[System.Serializable]
public class WorldData
{
    public int width;
    public int height;
}

/// <summary>
/// size is a sector's edge length in world units, distance the inset of the outer borders from each
/// edge, and disableDistance the extra inset of the inner borders.
/// </summary>
[System.Serializable]
public class SectorData
{
    public int size;
    public int distance;
    public int disableDistance;
}

public class TerrainManager : MonoBehaviour {
	static TerrainManager instance;

    [SerializeField] WorldData worldData;
    public SectorData sectorData;
    [SerializeField] int startIndex;
	[SerializeField] GameObject[] terrains;
	/// <summary>
	/// Grid of prefabs, not instances, filled row by row in InitMatrix; cells past the end of
	/// terrains stay null.
	/// </summary>
	GameObject[,] terrainMatrix;

	GameObject currentTerrain;

    public GameObject DirectionController;
    public GameObject FPS;

	public static TerrainManager Instance
    {
        get
        {
            return instance;
        }
    }

	/// <summary>
	/// Set here so other components' Start methods, which run after every Awake, can read Instance.
	/// </summary>
	void Awake()
	{
		instance = this;
	}

	void Start () 
	{
		// Allocated before the checks, so AddNewTerrain finds an empty but valid grid even when
		// setup stops early.
		terrainMatrix = new GameObject[worldData.width, worldData.height];
		
		if(terrains.Length > 0)
		{
			if(startIndex < terrains.Length)
			{
				InitTerraint();
				InitMatrix();
			}
			else
			{
				Debug.LogError("Terrain index is out of range!");
			}
		}
		else
		{
			Debug.LogError("Terrain collection is empty!");
		}
	}

	void InitTerraint()
	{
		if(terrains[startIndex] != null)
		{
			currentTerrain = Instantiate(terrains[startIndex]);
		}
		else
		{
			Debug.LogError("Source terrain data is null!");
			return;
		}

		if(DirectionController != null)
		{
			// Reposition only writes border local positions, so calling it before parenting still
			// leaves the layout relative to the controller, which then sits at the terrain's
			// origin.
			GameObject controller = Instantiate(DirectionController);
			DirectionController directionController = controller.GetComponent<DirectionController>();
			if (directionController != null)
            {
				directionController.Reposition();
            }			
			controller.transform.parent = currentTerrain.transform;
			controller.transform.localPosition = Vector3.zero;
		}
		else
		{
			Debug.LogError("DirectionController is not assigned");
		}

        if(FPS != null)
        {
            GameObject fps = Instantiate(FPS);
            // Puts the FPS object over the start terrain's x and z while keeping its own prefab
            // height.
            fps.transform.localPosition = new Vector3(currentTerrain.transform.localPosition.x, fps.transform.localPosition.y, currentTerrain.transform.localPosition.z);
			// Started by name so the coroutine can end itself with StopCoroutine using the same
			// string.
			StartCoroutine("CheckFPSPosition", fps);
        }
    }

	/// <summary>
	/// Adds a BoxCollider to the FPS object. Each frame it grows the collider by 1000 units per
	/// second on every axis and turns the object 100 degrees per second about y. Once the x size
	/// passes twice sectorData.distance, the collider is destroyed. For example, with distance 100
	/// at 60 frames per second, the box gains about 16.7 units a frame and is removed once x
	/// exceeds 200.
	/// </summary>
	IEnumerator CheckFPSPosition(GameObject fps)
	{
		if(fps != null)
		{
			BoxCollider collider = fps.AddComponent<BoxCollider>();
			while(true)
			{
				collider.size = new Vector3(collider.size.x + Time.deltaTime * 1000, collider.size.y + Time.deltaTime * 1000, collider.size.z + Time.deltaTime * 1000);
				
				var rot = fps.transform.localEulerAngles;
				rot.y += Time.deltaTime * 100.0f;
				fps.transform.localEulerAngles = rot;

				if(collider.size.x > sectorData.distance * 2)
				{
					Destroy(collider);
					StopCoroutine("CheckFPSPosition");
				}
				yield return new WaitForEndOfFrame();
			}

		}
	}

	/// <summary>
	/// Copies terrains into the grid in row-major order. For example, width 3, height 2 and five
	/// prefabs fill cells (0,0), (1,0), (2,0), (0,1) and (1,1), leaving (2,1) null. Prefabs beyond
	/// width*height are ignored.
	/// </summary>
	void InitMatrix()
	{
		int terrainIndex = 0;
		for(int y = 0;y < worldData.height;y++)
		{
			for(int x = 0;x < worldData.width;x++)
			{
				if(terrainIndex < terrains.Length)
				{
					terrainMatrix[x,y] = terrains[terrainIndex];
					
					terrainIndex ++;
				}
			}
		}
	}

	/// <summary>
	/// Scans the whole grid for cells whose prefab index matches the given terrain's
	/// TerrainControllerData index. It then clones that cell's neighbour on the requested side:
	/// LeftSmall x-1, RightSmall x+1, ForwardSmall y-1, BackSmall y+1. Grid edges and null cells
	/// give no clone; if several cells match, each can clone and the last clone is returned. Each
	/// grid prefab and the passed terrain need a TerrainControllerData, or the lookup throws.
	/// </summary>
	public GameObject AddNewTerrain(GameObject terrain, DirectionEnter direction)
	{
		GameObject result = null;
		if(terrains.Length > 0)
		{
			for(int y = 0;y < worldData.height; y++)
			{
				for(int x = 0;x < worldData.width;x ++)
				{
					if(terrainMatrix[x,y] != null && terrainMatrix[x,y].GetComponent<TerrainControllerData>().GetIndex() == terrain.GetComponent<TerrainControllerData>().GetIndex())
					{
						switch(direction)
						{
							case DirectionEnter.LeftSmall:
							{
								if(x != 0 && terrainMatrix[x-1, y]!=null)
								{
									// Cloned with no position argument, so the copy takes the
									// prefab's own saved position.
									result = Instantiate(terrainMatrix[x-1, y]);
								}
							}
							break;
							case DirectionEnter.RightSmall:
						    {
								if(x < worldData.width-1 && terrainMatrix[x+1, y]!=null)
								{
									result = Instantiate(terrainMatrix[x+1, y]);
								}
							}
						    break;
							case DirectionEnter.ForwardSmall:
							{
								if(y != 0 && terrainMatrix[x, y-1]!=null)
								{
									result = Instantiate(terrainMatrix[x, y-1]);
								}
							}
						    break;
						    case DirectionEnter.BackSmall:
						    {
								if(y < worldData.height-1 && terrainMatrix[x, y+1]!=null)
								{
									result = Instantiate(terrainMatrix[x, y+1]);
								}
						    }
					        break;
						}						
					}
				}
			}
		}
		else
		{
			Debug.LogError("Terrains collections is empty!");
		}
		// The new sector gets its own DirectionController, set up the same way as the start one in
		// InitTerraint.
		if(result != null)
		{
			if(DirectionController != null)
			{
				GameObject controller = Instantiate(DirectionController);
				DirectionController directionController = controller.GetComponent<DirectionController>();
				if (directionController != null)
				{
					directionController.Reposition();
				}			
				controller.transform.parent = result.transform;
				controller.transform.localPosition = Vector3.zero;
			}
			else
			{
				Debug.LogError("DirectionController is not assigned");
			}
		}
		return result;
	}
}
