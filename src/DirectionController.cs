/*
 * Builds a ring of eight trigger borders around one terrain sector and loads neighbouring sectors
 * as a character crosses them. TerrainManager instantiates the controller and calls Reposition,
 * which sizes and places the borders from its sectorData. It then parents the controller at the
 * terrain's origin. Start then raycasts for terrains already lying one sector away on each side.
 * Child FPSCollisionController triggers report crossings to OnEnter and OnExit. On an inner-border
 * exit, OnExit either adopts a terrain found by raycast or asks TerrainManager.AddNewTerrain for
 * one, and a side whose neighbour field is set is not looked up again.
 */
using UnityEngine;

public class DirectionController : MonoBehaviour 
{	
	/// <summary>
	/// Outer borders, laid out by Reposition as 20-unit-thick slabs placed distance in from each
	/// sector edge.
	/// </summary>
	[SerializeField] private GameObject left;
	[SerializeField] private GameObject rigt;
	[SerializeField] private GameObject forward;
	[SerializeField] private GameObject back;

	/// <summary>
	/// Inner borders, 30 units thick and a further disableDistance inside the outer ones; leaving
	/// one of these toward the sector edge is what loads a neighbour.
	/// </summary>
	[SerializeField] private GameObject leftSmall;
	[SerializeField] private GameObject rightSmall;
	[SerializeField] private GameObject forwardSmall;
	[SerializeField] private GameObject backSmall;

	/// <summary>
	/// Cached neighbour terrain per side; null means not yet found, so OnExit looks again on the
	/// next crossing through that side.
	/// </summary>
	private GameObject leftTerrain;
	private GameObject rightTerrain;
	private GameObject forwardTerrain;
	private GameObject backTerrain;

	void Start()
	{		
        FindNeighbor();
	}

	/// <summary>
	/// Sizes each border collider from TerrainManager.Instance.sectorData and sets its local
	/// position. It logs an error and stops if any of the eight references is missing, while a
	/// missing BoxCollider only skips that one border. Example with size 1000, distance 100 and
	/// disableDistance 50: every collider is 1250 long (1000 + 2*100 + 50) and 400 high. left sits
	/// at local z 100, rigt at z 900, forward at x 100 and back at x 900. The inner ones sit at z
	/// 150, z 850, x 150 and x 850.
	/// </summary>
	public void Reposition()
	{
		if (left == null || rigt == null || forward == null || back	== null || 
			leftSmall == null || rightSmall == null || forwardSmall == null || backSmall == null)
		{
			Debug.LogError("Direction border is not assigned!");
			return;
		}

		BoxCollider leftCollider = left.GetComponent<BoxCollider>();
		if (leftCollider != null)
		{
			leftCollider.size = new Vector3(TerrainManager.Instance.sectorData.size + TerrainManager.Instance.sectorData.distance * 2 + 50,
				400, 20);
			left.transform.localPosition = new Vector3(TerrainManager.Instance.sectorData.size/2, 0, TerrainManager.Instance.sectorData.distance);
		}
		else
		{
			Debug.LogError("leftCollider is null!");
		}

		BoxCollider rigtCollider = rigt.GetComponent<BoxCollider>();
		if (rigtCollider != null)
        {	
			rigtCollider.size = new Vector3(TerrainManager.Instance.sectorData.size + TerrainManager.Instance.sectorData.distance * 2 + 50,
				400, 20);
			rigt.transform.localPosition = new Vector3(TerrainManager.Instance.sectorData.size/2, 0, TerrainManager.Instance.sectorData.size - TerrainManager.Instance.sectorData.distance);
        }
		else
		{
			Debug.LogError("rigtCollider Collider is null!");
		}

		BoxCollider forwardCollider = forward.GetComponent<BoxCollider>();
		if (forwardCollider != null)
        {
			// Forward and back borders run across x, so their long side goes on z instead of x.
			forwardCollider.size = new Vector3(20, 400, TerrainManager.Instance.sectorData.size + TerrainManager.Instance.sectorData.distance * 2 + 50);

			forward.transform.localPosition = new Vector3(TerrainManager.Instance.sectorData.distance, 0, TerrainManager.Instance.sectorData.size/2);
        }
		else
		{
			Debug.LogError("forwardCollider is null!");
		}

		BoxCollider backCollider = back.GetComponent<BoxCollider>();
		if (backCollider != null)
        {
			backCollider.size = new Vector3(20, 400, TerrainManager.Instance.sectorData.size + TerrainManager.Instance.sectorData.distance * 2 + 50);
			back.transform.localPosition = new Vector3(TerrainManager.Instance.sectorData.size - TerrainManager.Instance.sectorData.distance, 0, TerrainManager.Instance.sectorData.size/2);
        }
		else
		{
			Debug.LogError("backCollider is null!");
		}

		BoxCollider leftSmallCollider = leftSmall.GetComponent<BoxCollider>();
		if (leftSmallCollider != null)
        {
			leftSmallCollider.size = new Vector3(TerrainManager.Instance.sectorData.size + TerrainManager.Instance.sectorData.distance * 2 + 50,
				 400, 30);
			leftSmall.transform.localPosition = new Vector3(TerrainManager.Instance.sectorData.size / 2, 0, TerrainManager.Instance.sectorData.distance + TerrainManager.Instance.sectorData.disableDistance);
        }
		else
		{
			Debug.LogError("leftSmallCollider is null!");
		}

		BoxCollider rigtSmalCollider = rightSmall.GetComponent<BoxCollider>();
		if (rigtSmalCollider != null)
        {
			rigtSmalCollider.size = new Vector3(TerrainManager.Instance.sectorData.size + TerrainManager.Instance.sectorData.distance * 2 + 50,
				400, 30);
			rightSmall.transform.localPosition = new Vector3(TerrainManager.Instance.sectorData.size / 2, 0, TerrainManager.Instance.sectorData.size - TerrainManager.Instance.sectorData.distance - TerrainManager.Instance.sectorData.disableDistance);
        }
		else
		{
			Debug.LogError("rigtSmalCollider is null!");
		}

		BoxCollider forwardSmallCollider = forwardSmall.GetComponent<BoxCollider>();
		if (forwardSmallCollider != null)
        {
			forwardSmallCollider.size = new Vector3(30, 400, TerrainManager.Instance.sectorData.size + TerrainManager.Instance.sectorData.distance * 2 + 50);
			forwardSmall.transform.localPosition = new Vector3(TerrainManager.Instance.sectorData.distance + TerrainManager.Instance.sectorData.disableDistance, 0, TerrainManager.Instance.sectorData.size / 2);
        }
		else
		{
			Debug.LogError("forwardSmallCollider is null!");
		}

		BoxCollider backSmallCollider = backSmall.GetComponent<BoxCollider>();
		if (backSmallCollider != null)
        {
			backSmallCollider.size = new Vector3(30, 400, TerrainManager.Instance.sectorData.size + TerrainManager.Instance.sectorData.distance * 2 + 50);
			backSmall.transform.localPosition = new Vector3(TerrainManager.Instance.sectorData.size - TerrainManager.Instance.sectorData.distance - TerrainManager.Instance.sectorData.disableDistance, 0, TerrainManager.Instance.sectorData.size / 2);
        }
		else
		{
			Debug.LogError("backSmallCollider is null!");
		}
	}

	/// <summary>
	/// Fills the four neighbour caches at start-up; a side left null here is looked up again, or
	/// created, when the character leaves through that side's inner border.
	/// </summary>
	void FindNeighbor()
	{
		leftTerrain = GetNeighbor(DirectionEnter.LeftSmall);
        rightTerrain = GetNeighbor(DirectionEnter.RightSmall);
        forwardTerrain = GetNeighbor(DirectionEnter.ForwardSmall);
        backTerrain = GetNeighbor(DirectionEnter.BackSmall);
    }

	public void OnEnter(DirectionEnter dir, Transform tr) {}

	/// <summary>
	/// Casts a ray straight down from height 10000 at the point one sector size away on the given
	/// side. It returns the hit object only if it carries a Terrain component, otherwise null.
	/// Sides map to axes as LeftSmall -z, RightSmall +z, ForwardSmall -x and BackSmall +x. For
	/// example, with the controller at (2000, 0, 3000) and size 1000, RightSmall probes from (2000,
	/// 10000, 4000).
	/// </summary>
	GameObject GetNeighbor(DirectionEnter direction)
	{
		GameObject terrain = null;
        RaycastHit hit;
		Vector3 position = Vector3.zero;

		switch(direction)
		{
			case DirectionEnter.LeftSmall:
			{
				position = new Vector3(transform.position.x, 10000, transform.position.z - TerrainManager.Instance.sectorData.size);
			}
			break;
			case DirectionEnter.RightSmall:
			{
				position = new Vector3(transform.position.x, 10000, transform.position.z + TerrainManager.Instance.sectorData.size);
			}
			break;
			case DirectionEnter.ForwardSmall:
			{
				position = new Vector3(transform.position.x - TerrainManager.Instance.sectorData.size, 10000, transform.position.z);
			}
			break;
			case DirectionEnter.BackSmall:
			{
				position = new Vector3(transform.position.x + TerrainManager.Instance.sectorData.size, 10000, transform.position.z);
			}
			break;
		}

        // Only the first collider hit counts, so any non-terrain object above the probe point
        // makes this return null.
        if (Physics.Raycast(position, -Vector3.up, out hit))
        {
            if (hit.transform.gameObject.GetComponent<Terrain>() != null)
            {
				terrain = hit.transform.gameObject;
            }
        }

		return terrain;
	}

	/// <summary>
	/// Called with the character's transform after it leaves a border trigger. For an inner border,
	/// the character must be on the sector-edge side of that border, for example z at or below
	/// leftSmall's world z for LeftSmall, and that side's cache must be empty. A terrain found by
	/// raycast is then reused; otherwise AddNewTerrain clones the grid neighbour of this
	/// controller's parent terrain. A null from AddNewTerrain leaves the cache empty, so the next
	/// exit tries again.
	/// </summary>
	public void OnExit(DirectionEnter dir, Transform tr) 
	{
		Vector3 pos = tr.position;

		switch(dir)
		{
			case DirectionEnter.Left:
			{}
			break;
			
			case DirectionEnter.Right:
			{}
			break;

			case DirectionEnter.Forward:
			{}
			break;

			case DirectionEnter.Back:
			{}
			break;

			case DirectionEnter.LeftSmall:
			{
                if (pos.z <= leftSmall.transform.position.z && leftTerrain == null)
                {
					GameObject terrain = GetNeighbor(dir);
					if(terrain != null)
					{
						leftTerrain = terrain;
					}
					else
					{
						// The parent is the terrain TerrainManager attached this controller to;
						// its TerrainControllerData index locates it in the grid.
						leftTerrain = TerrainManager.Instance.AddNewTerrain(transform.parent.gameObject, dir);
					}
                }				
			}
			break;

			case DirectionEnter.RightSmall:
			{
                if (pos.z >= rightSmall.transform.position.z && rightTerrain == null)
                {
					GameObject terrain = GetNeighbor(dir);
					if(terrain != null)
					{
						rightTerrain = terrain;
					}
					else
					{
						rightTerrain = TerrainManager.Instance.AddNewTerrain(transform.parent.gameObject, dir);
					}
                }
			}
			break;

			case DirectionEnter.ForwardSmall:
			{
                if (pos.x <= forwardSmall.transform.position.x && forwardTerrain == null)
                {
					GameObject terrain = GetNeighbor(dir);
					if(terrain != null)
					{
						forwardTerrain = terrain;
					}
					else
					{
						forwardTerrain = TerrainManager.Instance.AddNewTerrain(transform.parent.gameObject, dir);
					}
                }
			}
			break;

			case DirectionEnter.BackSmall:
			{
                if (pos.x >= backSmall.transform.position.x && backTerrain == null)
                {
					GameObject terrain = GetNeighbor(dir);
					if(terrain != null)
					{
						backTerrain = terrain;
					}
					else
					{
						backTerrain = TerrainManager.Instance.AddNewTerrain(transform.parent.gameObject, dir);
					}
                }
			}
			break;
		}
	}
}
