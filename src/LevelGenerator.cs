/*
 * Builds a puzzle in edit mode. Generate lays out a grid of tile prefabs under the level,
 * UpdateTiles hides cells marked invisible, and BuildBlocks cuts the visible cells into randomly
 * shaped, randomly coloured draggable pieces. Each piece grows through MakeBlock by stepping to a
 * random free neighbour, and FindEmptyPlace starts new pieces on cells still untaken. Generate
 * must run first, since the other methods read the Tiles array it fills. ClearAllValues removes
 * the generated objects.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class LevelGenerator : MonoBehaviour
{
    public int xLenght;
    public int yLenght;

    public GameObject prefabTile;
    public GameObject dragTile;

    public int MinTile;
    public int MaxTile;

    public GameObject level;

    public GameObject panels;

    //2 dimensional tile array
    GameObject[,] Tiles;

    int startIndexX;
    int startIndexY;

    /// <summary>
    /// Target number of cells added to the current piece after its first cell. 0 means the next
    /// MakeBlock call starts a new piece.
    /// </summary>
    int itemTilesCount;

    int currentItemTilesCount;

    public GameObject DragPanelPrefab;

    List<GameObject> dragPanels;

    GameObject currentDragPanel;


    public List<Color> colors;

    int currentColor;

    private Vector2[] directions = new Vector2[4];

    private Vector2[] tmpDirections = new Vector2[4];

    /// <summary>
    /// Starts generation of the level
    /// </summary>
    public void Generate()
    {
        dragPanels = new List<GameObject>();

        directions[0] = new Vector2(0, 1);
        directions[1] = new Vector2(1, 0);
        directions[2] = new Vector2(0, -1);
        directions[3] = new Vector2(-1, 0);

        Tiles = new GameObject[xLenght, yLenght];

        // Only the reference is copied, so shuffling tmpDirections also reorders directions.
        tmpDirections = directions;

        // BuildBlocks starts its first piece at this random cell.
        startIndexX = UnityEngine.Random.Range(0, xLenght);
        startIndexY = UnityEngine.Random.Range(0, yLenght);

        for (int x = 0; x < xLenght; x++)
        {
            for (int y = 0; y < yLenght; y++)
            {
                Vector3 vecTmp = new Vector3(x * .55f, y * .55f, 0);

                var placeTemp = Instantiate(prefabTile, new Vector3(0, 0, 0), this.transform.rotation);

                placeTemp.transform.parent = level.transform;
                // Every cell joins Level.tiles, which CheckComplete and DragTile.SetClosestTile
                // scan.
                level.GetComponent<Level>().tiles.Add(placeTemp.GetComponent<Tile>());
                placeTemp.transform.localPosition = vecTmp;

                placeTemp.name = "Tile:" + x + "," + y;
                placeTemp.tag = "Tile";

                Tiles[x, y] = placeTemp;
            }
        }
    }

    public void UpdateTiles()
    {
        foreach (var tile in Tiles)
        {
            Tile TileT = tile.GetComponent<Tile>();
            // Hidden cells are marked snapped and taken, so no piece is built on them and they
            // never block completion.
            if (TileT.Visible == false)
            {
                TileT.IsSnapped = true; 
                TileT.IsTaken = true;
                tile.GetComponent<SpriteRenderer>().enabled = false;
            }
            else
            {
                TileT.IsSnapped = false;
                TileT.IsTaken = false;

                tile.GetComponent<SpriteRenderer>().enabled = true;
            }
        }

    }

    public void BuildBlocks()
    {
        itemTilesCount = 0;
        currentItemTilesCount = 0;
        // Always removes child 0. Unparenting it first makes childCount drop on each pass, and
        // DestroyImmediate is used because this runs in edit mode.
        while (panels.transform.childCount > 0)
        {
            var c = panels.transform.GetChild(0);
            c.parent = null;
            DestroyImmediate(c.gameObject);
        }

        foreach (var gameo in Tiles)
        {
            // Only visible cells are freed, so hidden ones keep the taken flag set by UpdateTiles.
            if (gameo.GetComponent<Tile>().Visible == true)
            {
                gameo.GetComponent<Tile>().IsTaken = false;
            }
        }

        if (level.GetComponent<Level>().dragPanels != null)
        {
            level.GetComponent<Level>().dragPanels.Clear();
        }

        if (dragPanels != null)
        {
            dragPanels.Clear();
        }

        // No first piece is built if the start cell is hidden. FindEmptyPlace covers the rest.
        if (Tiles[startIndexX, startIndexY].GetComponent<Tile>().Visible)
        {
            MakeBlock(startIndexX, startIndexY, new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)));
        }
        FindEmptyPlace();
        Debug.Log(colors[currentColor]);
    }

    public void ClearAllValues()
    {
        while (panels.transform.childCount > 0)
        {
            var c = panels.transform.GetChild(0);
            c.parent = null;
            DestroyImmediate(c.gameObject);
        }

        if (dragPanels != null)
        {
            dragPanels.Clear();
        }

        while (level.transform.childCount > 0)
        {
            var c = level.transform.GetChild(0);
            c.parent = null;
            DestroyImmediate(c.gameObject);
        }
        level.GetComponent<Level>().tiles.Clear();
        itemTilesCount = 0;
    }


    /// <summary>
    /// Make a block on position x and y
    /// </summary>
    private void MakeBlock(int x, int y, Color color)
    {
        // A new piece gets a DragPanel at this cell, its first tile, registration with Level, and
        // a random target size.
        if (itemTilesCount == 0)
        {
            currentDragPanel = Instantiate(DragPanelPrefab, Vector3.zero, this.transform.rotation);
            currentDragPanel.transform.parent = panels.transform;
            currentDragPanel.transform.position = Tiles[x, y].transform.position;
            dragPanels.Add(currentDragPanel);
            level.GetComponent<Level>().dragPanels.Add(currentDragPanel.GetComponent<DragPanel>());
            GameObject tileTmp = Instantiate(dragTile, Tiles[x,y].transform);
            tileTmp.transform.position = Tiles[x, y].transform.position;
            tileTmp.transform.parent = currentDragPanel.transform;
            currentDragPanel.GetComponent<DragPanel>().tiles.Add(tileTmp);
            tileTmp.GetComponent<DragTile>().CorrectTile = Tiles[x, y].GetComponent<Tile>();
            tileTmp.GetComponent<SpriteRenderer>().color = color;
            Tiles[x, y].GetComponent<Tile>().IsTaken = true;
            // The integer Random.Range excludes MaxTile, so the target lies from MinTile to
            // MaxTile - 1.
            itemTilesCount = UnityEngine.Random.Range(MinTile, MaxTile);
        }
        else
        {
            // Example: with a target of 3, the start cell plus three added neighbours give a
            // four-cell piece. In the call for the third neighbour, 3 equals 3, so FindEmptyPlace
            // runs. When it returns every cell is taken, so the neighbour search below adds
            // nothing.
            if (itemTilesCount == currentItemTilesCount)
            {
                FindEmptyPlace();
            }
        }

        ShuffleArray(tmpDirections);
        foreach (var direction in tmpDirections)
        {
            int newX = x + (int)direction.x;
            int newY = y + (int)direction.y;

            if (Tiles.GetLength(0) > newX && newX >= 0 && Tiles.GetLength(1) > newY && newY >= 0)
            {
                if (Tiles[newX, newY].GetComponent<Tile>().IsTaken == false)
                {
                    //make block
                    GameObject tileTmp = Instantiate(dragTile, Tiles[newX, newY].transform);
                    tileTmp.transform.position = Tiles[newX, newY].transform.position;
                    tileTmp.transform.parent = currentDragPanel.transform;
                    currentDragPanel.GetComponent<DragPanel>().tiles.Add(tileTmp);
                    tileTmp.GetComponent<DragTile>().CorrectTile = Tiles[newX, newY].GetComponent<Tile>();
                    tileTmp.GetComponent<SpriteRenderer>().color = color;
                    Tiles[newX, newY].GetComponent<Tile>().IsTaken = true;
                    currentItemTilesCount++;
                    // Only the first free neighbour in shuffled order is used, and the piece grows
                    // depth first from it. A cell with no free neighbour ends the piece below its
                    // target size.
                    MakeBlock(newX, newY, color);

                    return;
                }
            }
        }
    }

    private void FindEmptyPlace()
    {
        for (int x = 0; x < Tiles.GetLength(0); x++)
        {
            for (int y = 0; y < Tiles.GetLength(1); y++)
            {
                if (Tiles[x, y].GetComponent<Tile>().IsTaken == false)
                {
                    // Resetting both counters makes MakeBlock treat this cell as a new piece with
                    // a fresh colour. The scan continues afterwards, so every free cell ends up in
                    // some piece.
                    currentItemTilesCount = 0;
                    //make block
                    itemTilesCount = 0;
                    MakeBlock(x, y, new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)));
                }
            }
        }
    }

    //Get random direction
    private void ShuffleArray(Vector2[] direction)
    {
        // Loops through array
        for (int i = 0; i < direction.Length; i++)
        {
            // Stores it in a variable
            Vector2 tmp = direction[i];
            // Pick a random index using specified range
            int random = UnityEngine.Random.Range(i, direction.Length);

            // Assigns random position to the variable we just stored
            direction[i] = direction[random];
            // Reassigns the position of the first index with the other index
            direction[random] = tmp;
        }
    }
}
