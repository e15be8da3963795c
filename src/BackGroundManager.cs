/*
 * Builds and recycles a background grid of 13 columns, 2.7 units apart, that extends along world z
 * ahead of the WorldGen object. Each new row is first planned as a list of cell types and then
 * turned into road, sidewalk and tower objects that WorldGen instantiates. typeRows keeps one row
 * more than objectRows, so a road tile can look at the planned row ahead of it when choosing its
 * shape. Entries of world.buildingQueue shape the plan and decide where towers appear.
 * MakeFirstBackground must run before GenBackGround.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackGroundManager
{
    /// <summary>
    /// Unknown marks a cell that no planning step has settled yet; FillWithRoad replaces every
    /// remaining one, so stored rows hold only the other three values.
    /// </summary>
    enum Types { Road, Building, Empty, Unknown }

    private readonly WorldGen world;
    /// <summary>
    /// X of column 0: column i sits at xBegin + i * 2.7, so the 13 columns span -16.2 to 16.2, and
    /// column 6 is at 0.
    /// </summary>
    private readonly float xBegin = -16.2f;
    /// <summary>
    /// Planned rows in z order: typeRows[k] describes objectRows[k], followed by one trailing row
    /// that is planned but not yet built.
    /// </summary>
    private List<List<Types>> typeRows = new List<List<Types>>();
    private List<List<GameObject>> objectRows = new List<List<GameObject>>();
    private List<GameObject> backGroundTowers = new List<GameObject>();

    public BackGroundManager(WorldGen worldGen)
    {
        this.world = worldGen;
    }

    public void MakeFirstBackground()
    {
        // Odd columns become roads and even ones empty, giving six straight roads between seven
        // sidewalk strips.
        var firstRow = new List<Types>();
        for (int i = 0; i < 13; i++)
        {
            if (i % 2 == 1)
            {
                firstRow.Add(Types.Road);
            }
            else
            {
                firstRow.Add(Types.Empty);
            }
        }
        // The same row is added twice, so the first generated row already has both rows behind it
        // that CreateNextRoads reads.
        typeRows.Add(firstRow);
        typeRows.Add(firstRow);

        var firstTiles = new List<GameObject>();
        for (int i = 0; i < 13; ++i)
        {
            GameObject tile;
            if (i % 2 == 1)
            {
                tile = getRoad(true, false, true, false);
            }
            else
            {
                tile = getSideWalk();
            }
            tile.transform.position = new Vector3((float)(xBegin + i * 2.7), tile.transform.position.y, 0);
            firstTiles.Add(tile);
        }
        objectRows.Add(firstTiles);
    }

    internal void GenBackGround()
    {
        int deadCounter = 0;
        // Keeps adding rows until the newest tile row reaches the world's z plus minGenAdvance,
        // less 1.1 times maxBuildingScale. Each pass plans one row and builds the row planned
        // before it.
        while (objectRows[objectRows.Count - 1][0].transform.position.z < world.transform.position.z + world.minGenAdvance - world.maxBuildingScale * 1.1)
        {
            GenNextTypeRow();

            CreateNextRoads();
            CreateNextTowers();

            if (deadCounter++ > 1000)
            {
                throw new System.InvalidProgramException();
            }
        }
    }

    private void GenNextTypeRow()
    {
        // Order matters: a cell set by an earlier step is no longer Unknown, so later steps skip
        // it. Cells next to buildings are emptied first, road squares are broken before roads are
        // prolonged, and whatever is left becomes road.
        var newRow = getUnknownTypesRow();
        CoverBuilding(newRow);
        MakeRoadSquaresImpossible(newRow);
        ProlongAllRoads(newRow);
        FillPartlyWithBuildings(newRow);
        FillWithRoad(newRow);

        typeRows.Add(newRow);
    }

    private List<Types> getUnknownTypesRow()
    {
        var result = new List<Types>();
        for (int i = 0; i < 13; ++i)
        {
            result.Add(Types.Unknown);
        }

        return result;
    }

    private void CoverBuilding(List<Types> newRow)
    {
        // find building infront of the new row
        float thisZ = objectRows[objectRows.Count - 1][0].transform.position.z + 5.4f;
        // thisZ is two rows past the newest tile row, which is where this plan row will be built
        // on the next pass. A building reaching that z empties the first column from 1 upward
        // whose x exceeds the building's x minus 0.01. A building at x 0 empties column 6, and one
        // at x 1 empties column 7.
        for (int i = world.buildingQueue.Count - 1; i >= 0; --i)
        {
            var currentObject = world.buildingQueue[i];
            if (IsInBuildingZ(thisZ, currentObject))
            {
                for (int col = 0; col < 13; ++col)
                {
                    if (currentObject.transform.position.x < (xBegin + (col + 1) * 2.7) + 0.01)
                    {
                        newRow[col + 1] = Types.Empty;
                        break;
                    }
                }
            }
        }
    }

    private bool IsInBuildingZ(float z, GameObject building)
    {
        float buildingBack = building.transform.position.z - building.transform.localScale.y;
        float buildingCenter = building.transform.position.z;
        float buildingFront = building.transform.position.z + building.transform.localScale.y;

        // Matches when z lies within half a row (1.35) of the back or front edge, or within the
        // half-length (localScale.y) of the centre. A building at z 20 with scale y 4 therefore
        // matches z from 14.65 to 25.35, exclusive.
        return System.Math.Abs(buildingBack - z) < 1.35 || System.Math.Abs(buildingFront - z) < 1.35 || System.Math.Abs(buildingCenter - z) < building.transform.localScale.y;
    }

    private void MakeRoadSquaresImpossible(List<Types> newRow)
    {
        var lastRow = typeRows[typeRows.Count - 1];
        for (int i = 0; i < 12; i++)
        {
            // If two neighbouring roads from the previous row would both be prolonged, one of the
            // two new cells becomes a building, with even chance, so these two rows cannot form a
            // 2x2 block of road.
            if (lastRow[i] == Types.Road && lastRow[i + 1] == Types.Road && newRow[i] == Types.Unknown && newRow[i + 1] == Types.Unknown)
            {
                float randomvalue = Random.Range(0f, 2f);
                if (randomvalue < 1f)
                {
                    newRow[i] = Types.Building;
                }
                else
                {
                    newRow[i + 1] = Types.Building;
                }
            }
        }
    }

    private void ProlongAllRoads(List<Types> newRow)
    {
        var lastRow = typeRows[typeRows.Count - 1];
        for (int i = 0; i < 13; ++i)
        {
            if (newRow[i] == Types.Unknown && lastRow[i] == Types.Road)
            {
                newRow[i] = Types.Road;
            }
        }
    }

    private void FillPartlyWithBuildings(List<Types> newRow)
    {
        // Each cell still open becomes a building with a 30% chance; towers appear only on
        // building cells.
        const float buildingProb = 0.3f;
        for (int i = 0; i < 13; ++i)
        {
            if (newRow[i] == Types.Unknown && Random.Range(0f, 1f) < buildingProb)
            {
                newRow[i] = Types.Building;
            }
        }
    }

    private void FillWithRoad(List<Types> newRow)
    {
        for (int i = 0; i < 13; i++)
        {
            if (newRow[i] == Types.Unknown)
            {
                newRow[i] = Types.Road;
            }
        }
    }

    private void CreateNextRoads()
    {
        // Tiles the second-to-last planned row at 2.7 past the newest tile row. Its neighbours are
        // the last planned row (top, further along z), the row before it (bottom) and the cells to
        // either side.
        float thisZ = objectRows[objectRows.Count - 1][0].transform.position.z;
        var nextRow = new List<GameObject>();
        for (int i = 0; i < 13; ++i)
        {
            GameObject tile;
            switch (typeRows[typeRows.Count - 2][i])
            {
                case Types.Road:
                    // Outside the grid counts as road, so roads at the edges open outward. A road
                    // in column 12 with roads above and below, but not to its left, gets the T
                    // piece open to the top, right and bottom.
                    tile = getRoad(
                        typeRows[typeRows.Count - 1][i],
                        i == 12 ? Types.Road : typeRows[typeRows.Count - 2][i + 1],
                        typeRows[typeRows.Count - 3][i],
                        i == 0 ? Types.Road : typeRows[typeRows.Count - 2][i - 1]
                        );
                    break;
                case Types.Empty:
                    tile = getSideWalk();
                    break;
                // Building cells get the same sidewalk tile as empty cells; their tower is added
                // by CreateNextTowers.
                case Types.Building:
                    tile = getSideWalk();
                    break;
                default:
                    throw new System.InvalidProgramException();
            }

            tile.transform.position = new Vector3((float)(xBegin + i * 2.7), tile.transform.position.y, thisZ + 2.7f);
            nextRow.Add(tile);
        }
        objectRows.Add(nextRow);
    }

    private void CreateNextTowers()
    {
        // Reads the row that CreateNextRoads just added, so it must run right after that method.
        float thisZ = objectRows[objectRows.Count - 1][0].transform.position.z;
        for (int i = 0; i < 13; ++i)
        {
            // A building cell gets a tower only while some queued building overlaps this row's z.
            // The break limits it to one tower per cell.
            if (typeRows[typeRows.Count - 2][i] == Types.Building)
            {
                for (int bi = world.buildingQueue.Count - 1; bi >= 0; --bi)
                {
                    var currentObject = world.buildingQueue[bi];
                    if (IsInBuildingZ(thisZ, currentObject))
                    {
                        var tower = getTower();
                        float scaleZ;
                        // Towers within 3 units of x from that building get a z scale of 0.5 to 1;
                        // other towers get up to 1.5.
                        if (System.Math.Abs(currentObject.transform.position.x - (xBegin + i * 2.7)) < 3)
                        {
                            scaleZ = Random.Range(0.5f, 1);
                        }
                        else
                        {
                            scaleZ = Random.Range(0.5f, 1.5f);
                        }
                        tower.transform.localScale = new Vector3(1, 1, scaleZ);
                        tower.transform.position = new Vector3((float)(xBegin + i * 2.7), tower.transform.position.y, thisZ);
                        backGroundTowers.Add(tower);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only Road counts as an open side, so Empty and Building neighbours close that side.
    /// </summary>
    private GameObject getRoad(Types top, Types right, Types bot, Types left)
    {
        return getRoad(top == Types.Road, right == Types.Road, bot == Types.Road, left == Types.Road);
    }

    /// <summary>
    /// The branches cover each of the 16 combinations of open sides exactly once: four dead ends,
    /// four corners, two straights, four T pieces, one crossing, and a sidewalk when no side is
    /// open. No combination reaches the throw.
    /// </summary>
    private GameObject getRoad(bool top, bool right, bool bot, bool left)
    {
        if (top && !right && !bot && !left)
        {
            return getDeadEnd(0);
        }

        if (!top && right && !bot && !left)
        {
            return getDeadEnd(90);
        }

        if (!top && !right && bot && !left)
        {
            return getDeadEnd(180);
        }

        if (!top && !right && !bot && left)
        {
            return getDeadEnd(270);
        }

        if (top && right && !bot && !left)
        {
            return getCorner(90);
        }

        if (!top && right && bot && !left)
        {
            return getCorner(180);
        }

        if (!top && !right && bot && left)
        {
            return getCorner(270);
        }

        if (top && !right && !bot && left)
        {
            return getCorner(0);
        }

        if (top && !right && bot && !left)
        {
            return getOpposites(0);
        }

        if (!top && right && !bot && left)
        {
            return getOpposites(90);
        }

        if (top && right && bot && !left)
        {
            return getTPoint(180);
        }

        if (!top && right && bot && left)
        {
            return getTPoint(270);
        }

        if (top && !right && bot && left)
        {
            return getTPoint(0);
        }

        if (top && right && !bot && left)
        {
            return getTPoint(90);
        }

        if (top && right && bot && left)
        {
            return getCrossing();
        }

        if (!top && !right && !bot && !left)
        {
            return getSideWalk();
        }

        throw new System.InvalidProgramException("At least one of the previous ifs is wrong for (" + top + ", " + right + ", " + bot + ", " + left + ") ");
    }

    /// <summary>
    /// Rotate adds this turn about world y to whatever rotation the prefab already has.
    /// </summary>
    private GameObject getDeadEnd(int rotation)
    {
        var result = world.InstantiateDeadEnd();
        result.transform.Rotate(new Vector3(0, rotation, 0), Space.World);
        return result;
    }

    private GameObject getCorner(int rotation)
    {
        var result = world.InstantiateCorner();
        result.transform.Rotate(new Vector3(0, rotation, 0), Space.World);
        return result;
    }

    private GameObject getOpposites(int rotation)
    {
        var result = world.InstantiateOpposites();
        result.transform.Rotate(new Vector3(0, rotation, 0), Space.World);
        return result;
    }

    private GameObject getTPoint(int rotation)
    {
        var result = world.InstantiateTPoint();
        result.transform.Rotate(new Vector3(0, rotation, 0), Space.World);
        return result;
    }

    private GameObject getCrossing()
    {
        return world.InstantiateCrossing();
    }

    private GameObject getSideWalk()
    {
        return world.InstantiateSideWalk();
    }

    private GameObject getTower()
    {
        return world.InstantiateTower();
    }

    internal void KillBackGround()
    {
        KillTiles();
        KillTowers();
    }

    private void KillTiles()
    {
        int counter = 0;
        // Rows are in increasing z, so removal stops at the first row that is less than maxGenLag
        // behind the world. typeRows is trimmed in step with objectRows so that their indices keep
        // matching.
        while (objectRows[0][0].transform.position.z < world.transform.position.z - world.maxGenLag)
        {
            for (int i = 0; i < 13; ++i)
            {
                world.Remove(objectRows[0][i]);
            }

            objectRows.RemoveAt(0);
            typeRows.RemoveAt(0);

            if (counter++ > 100)
            {
                throw new System.InvalidProgramException("looped too long");
            }
        }
    }

    private void KillTowers()
    {
        int counter = 0;
        // Towers were added in nondecreasing z, so the front of the list is always the one
        // furthest behind.
        while (backGroundTowers.Count > 0 && backGroundTowers[0].transform.position.z < world.transform.position.z - world.maxGenLag)
        {
            world.Remove(backGroundTowers[0]);
            backGroundTowers.RemoveAt(0);

            if (counter++ > 100)
            {
                throw new System.InvalidProgramException("looped too long");
            }
        }
    }

    internal void KillAllBackGround()
    {
        KillAllTiles();
        KillAllTowers();
    }

    private void KillAllTiles()
    {
        while (objectRows.Count > 0)
        {
            for (int i = 0; i < 13; ++i)
            {
                world.Remove(objectRows[0][i]);
            }

            objectRows.RemoveAt(0);
            typeRows.RemoveAt(0);
        }
    }

    private void KillAllTowers()
    {
        while (backGroundTowers.Count > 0)
        {
            world.Remove(backGroundTowers[0]);
            backGroundTowers.RemoveAt(0);
        }
    }
}
