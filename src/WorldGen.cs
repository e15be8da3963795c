/*
 * Builds an endless path of run buildings ahead of this object's z position, destroys those left
 * behind, and asks a BackGroundManager to do the same for the background. Each frame, buildings
 * are appended until the newest is minGenAdvance ahead, and the oldest are removed while they are
 * more than maxGenLag behind. buildingQueue keeps the buildings in creation order, and
 * lastGeneratedBuilding is the one each new building is placed from.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldGen : MonoBehaviour
{

    /// <summary>
    /// Random is seeded only in Start, so ResetWorld carries on the same random sequence instead of
    /// repeating the first draws.
    /// </summary>
    public int rngSeed;
    //Distance from last building at which new sections will be generated
    public float minGenAdvance;

    //Distance from first building at which old sections will be destroyed
    public float maxGenLag;

    //Base Building
    public GameObject runBuilding;

    //background Building
    public GameObject sideBuilding;

    //RoadPieces
    public GameObject roadDeadEnd;

    public GameObject roadCorner;

    public GameObject roadOpposites;

    public GameObject roadTpoint;

    public GameObject roadCrossing;

    public GameObject sideWalk;

    /// <summary>
    /// Side step between lanes: each new building sits one step left, in line, or one step right of
    /// the last.
    /// </summary>
    private readonly float XBuildingDistance = 2.7f;

    private readonly float minJumpingDistance = 0.5f;

    private readonly float maxJumpingDistance = 1.5f;

    /// <summary>
    /// With the borders at -3 and 3, starting from x 0 only the lanes -2.7, 0 and 2.7 fit.
    /// </summary>
    private readonly float leftBorder = -3f;
    private readonly float rightBorder = 3f;


    internal readonly float maxBuildingScale = 3f;

    private GameObject lastGeneratedBuilding;

    internal  List<GameObject> buildingQueue = new List<GameObject>();

    //Responsible for managing the background
    private BackGroundManager background;
    // Start is called before the first frame update
    void Start()
    {  
        Random.InitState(rngSeed);      
        background = new BackGroundManager(this);
        InitWorld();
    }

    
    private void InitWorld()
    {
        this.MakeFirstBuilding();
        background.MakeFirstBackground();
        GenWorld();
    }

    public void ResetWorld()
    {
        KillAllWorld();
        InitWorld();
    }


    private void MakeFirstBuilding()
    {
        // The first building keeps the prefab's x and y, and is fixed at z 4 with a y scale of 4.
        lastGeneratedBuilding = Instantiate(runBuilding);
        lastGeneratedBuilding.transform.position = new Vector3(runBuilding.transform.position.x, runBuilding.transform.position.y,4f);
        lastGeneratedBuilding.transform.localScale = new Vector3(1f, 4f, 1f);
        buildingQueue.Add(lastGeneratedBuilding);
    }

    // Update is called once per frame
    void Update()
    {
        GenWorld();
        KillWorld();
    }

    private void GenWorld()
    {
        Vector3 lastBuildingPosition = lastGeneratedBuilding.transform.position;
        float buildingZ = lastBuildingPosition.z;
        
        // The background is asked to generate only on frames where the run path grows.
        if(buildingZ < this.transform.position.z + minGenAdvance)
        {
            GenRunPath();
            background.GenBackGround();
        }
    }

    private void GenRunPath()
    {
        int safetyBrake = 0;
        while(lastGeneratedBuilding.transform.position.z < this.transform.position.z + minGenAdvance)
        {
            this.GenNextRunBuilding();
            // Throws after the 102nd building is added in a single call.
            if(safetyBrake++ > 100)
            {
                throw new System.InvalidProgramException();
            }
        }
    }

    private void GenNextRunBuilding()
    {
        GameObject newBuilding = Instantiate(runBuilding);
        float x = GetNextX();
        float scale = GetNextYScale();
        float jumpDistance = GetNextJumpDistance();
        float z = this.GetNextZ(scale, jumpDistance);
        newBuilding.transform.position = new Vector3(x, newBuilding.transform.position.y, z);
        newBuilding.transform.localScale = new Vector3(1f, scale, 1f);
        buildingQueue.Add(newBuilding);
        lastGeneratedBuilding = newBuilding;

    }

    private float GetNextX()
    {
        Vector3 position = lastGeneratedBuilding.transform.position;
        float oldX = position.x;
        float nextX = 100f;
        // Each try picks one of the three offsets with equal chance and retries while the result
        // lies outside the borders. For example, from x 2.7 a step right gives 5.4, which is past
        // 3 and is redrawn.
        while(nextX > rightBorder || nextX < leftBorder)
        {
            float x = Random.Range(0f,3f);
            if(x<1)
            {
                nextX = oldX - XBuildingDistance;
            }
            else if(x<2)
            {
                nextX = oldX;
            }
            else
            {
                nextX = oldX +XBuildingDistance;
            }
            
        }
        return nextX;
    }

    private float GetNextYScale()
    {
        return GaussianRandom.RangeToMin(1, maxBuildingScale); 
    }

    private float GetNextJumpDistance()
    {
        return GaussianRandom.RangeToMin(minJumpingDistance, maxJumpingDistance);
    }

    private float GetNextZ(float scale, float jumpDistance)
    {
        // The new z is the last building's z plus its y scale, plus the new scale, plus the gap.
        // For example, last at z 4 with scale 4, new scale 2 and gap 1 give 4 + 4 + 2 + 1 = 11.
        float oldZ = lastGeneratedBuilding.transform.position.z + lastGeneratedBuilding.transform.localScale.y;
        float nextZ = oldZ + scale;
        return nextZ + jumpDistance;
    }

    private void KillWorld()
    {
        Vector3 oldestBuildingPosition = buildingQueue[0].transform.position;
        float oldestBuildingZ = oldestBuildingPosition.z;
        // This reads the front of the queue, so it needs at least one building; InitWorld always
        // adds the first one.
        if(oldestBuildingZ < this.transform.position.z - maxGenLag)
        {
            KillRunWorld();
            background.KillBackGround();
        }
    }

    private void KillRunWorld()
    {
        int safetyBreaker = 0;
        while(buildingQueue[0].transform.position.z < this.transform.position.z - maxGenLag)
        {
            // Removes from the front, oldest first, until the front building is within maxGenLag
            // of this object's z.
            Destroy(buildingQueue[0]);
            buildingQueue.RemoveAt(0);
            if(safetyBreaker++ > 100)
            {
                throw new System.InvalidProgramException();
            }
        }
    }

    private void KillAllWorld()
    {
        KillAllRunWorld();
        background.KillAllBackGround();
    }

    private void KillAllRunWorld()
    {
        // Empties the queue whatever the positions; ResetWorld runs this before InitWorld places a
        // new first building.
        while(buildingQueue.Count > 0)
        {
            Destroy(buildingQueue[0]);
            buildingQueue.RemoveAt(0);
        }
    }

    /// <summary>
    /// These wrappers let callers outside this class create copies of the road, sidewalk and tower
    /// prefabs, or destroy objects.
    /// </summary>
    public GameObject InstantiateDeadEnd()
    {
        return Instantiate(roadDeadEnd);
    }

    public GameObject InstantiateCorner()
    {
        return Instantiate(roadCorner); 
    }

    public GameObject InstantiateOpposites()
    {
        return Instantiate(roadOpposites);
    }

    public GameObject InstantiateTPoint()
    {
        return Instantiate(roadTpoint);
    }

    public GameObject InstantiateCrossing()
    {
        return Instantiate(roadCrossing);
    }
    
    public GameObject InstantiateSideWalk()
    {
        return Instantiate(sideWalk);
    }

    internal GameObject InstantiateTower()
    {
        return Instantiate(sideBuilding);
    }

    internal void Remove(GameObject gameObject)
    {
        Destroy(gameObject);
    }
}
