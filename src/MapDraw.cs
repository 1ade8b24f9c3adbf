/*
 * Lets the player mark a map image by clicking it. Start divides the image rect into an
 * m_TileMapSize by m_TileMapSize grid of Tile values, each listing its pixels and center.
 * OnPointerClick turns a click into pixel coordinates measured from the top and finds the tile
 * holding that pixel. It spawns a marker prefab at that tile's center, unless the tile is already
 * marked or Update's camera ray is off the map. Tile is a struct, so lookups return copies, and a
 * mark lasts only once it is written back through SetTileByTileCoords.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lookups outside the grid return new Tile(true), so a missing tile counts as already drawn and
/// gets no marker.
/// </summary>
public struct Tile
{
    /// <summary>
    /// Image-space pixels this tile covers; the pixel lookups search these lists.
    /// </summary>
    public List<Vector2Int> m_Pixels;

    public Vector2Int m_Center;

    /// <summary>
    /// Column and row of the tile, used to write a changed copy back into the grid.
    /// </summary>
    public Vector2Int m_tileCoords;

    public bool m_drew;

    public Tile(bool drawInit)
    {
        m_drew = drawInit;
        m_Pixels = new List<Vector2Int>();
        m_Center = Vector2Int.zero;
        m_tileCoords = Vector2Int.zero;
    }
}

public class MapDraw : MonoBehaviour, IPointerClickHandler
{

    [SerializeField]
    private List<List<Tile>> m_TileList = new List<List<Tile>>();
    [SerializeField]
    private GameObject m_MapTile;
    [SerializeField]
    private bool m_Drawable;
    [SerializeField]
    private Camera m_PlayerCamera;
    [SerializeField]
    private Transform m_parentImageForMap;
    [SerializeField]
    private RectTransform m_MapImage;
    [SerializeField]
    private Vector2 m_MousePosTile;
    [SerializeField]
    private float m_ImageWidth;
    [SerializeField]
    private float m_ImageHeight;
    /// <summary>
    /// Width of one tile in image units; a 400-wide image with 20 tiles gives 20.
    /// </summary>
    [SerializeField]
    private float m_PictureSizeX;
    [SerializeField]
    private float m_PictureSizeY;

    [SerializeField]
    private int m_TileMapSize;
    bool CanBeDrawnOn
    {
        get { return m_Drawable; }
        set { m_Drawable = value; }
    }
    Camera Cam
    {
        get { return m_PlayerCamera; }
        set { m_PlayerCamera = value; }
    }
    GameObject Tile
    {
        get { return m_MapTile; }
        set { m_MapTile = value; }
    }
    private Transform Parent
    {
        get { return m_parentImageForMap; }
        set { m_parentImageForMap = value; }
    }
    RectTransform MapImage
    {
        get { return m_MapImage; }
        set { m_MapImage = value; }
    }

    Vector2 TilePos
    {
        get { return m_MousePosTile; }
        set { m_MousePosTile = value; }
    }

    private void Start()
    {
        m_ImageHeight = MapImage.rect.height;
        m_ImageWidth = MapImage.rect.width;

        // The amount of pixel on the screen, for example 20x10, 20 pixels on the X axis anz 10 pixels on the Y axis
        m_PictureSizeX = m_ImageWidth / m_TileMapSize;
        m_PictureSizeY = m_ImageHeight / m_TileMapSize;


        for (int j = 0; j < m_TileMapSize; j++)
        {
            m_TileList.Add(new List<Tile>());
            for (int i = 0; i < m_TileMapSize; i++)
            {
                Tile newTile = new Tile(false);
                // The loop runs while x is below a fractional size, and each tile's start is
                // truncated. With a size of 12.5, column 0 covers 0 to 12 and column 1 covers 12
                // to 24, so neighbors can share a pixel, and the lookups return the first match in
                // scan order.
                for (int x = 0; x < m_PictureSizeX; x++)
                {

                    for (int y = 0; y < m_PictureSizeY; y++)
                    {
                        int pixelX = (int)(i * m_PictureSizeX) + x;
                        int pixelY = (int)(j * m_PictureSizeY) + y;

                        newTile.m_Pixels.Add(new Vector2Int(pixelX, pixelY));
                    }

                }
                // Example: column 2 with width 20 gives a center x of 40 + 10 = 50.
                int centerX = (int)(i * m_PictureSizeX + m_PictureSizeX / 2);
                int centerY = (int)(j * m_PictureSizeY + m_PictureSizeY / 2);
                newTile.m_Center = new Vector2Int(centerX, centerY);
                newTile.m_tileCoords = new Vector2Int(i, j);
                m_TileList[j].Add(newTile);

            }
        }
    }
    /// <summary>
    /// CanBeDrawnOn is true only while the ray, cast up to 1000 units from the mouse, hits an
    /// object tagged "MapDraw"; when it hits nothing, the flag keeps its last value.
    /// </summary>
    void Update()
    {
        // I need it for debug purpuses

        RaycastHit Hit;
        if (Physics.Raycast(this.Cam.ScreenPointToRay(Input.mousePosition), out Hit, 1000))
        {
            if (Hit.transform.gameObject.tag == "MapDraw")
            {
                this.CanBeDrawnOn = true;
            }
            else this.CanBeDrawnOn = false;
        }
    }

    public void SpawnTile(Vector2Int pos, bool Drawable)
    {
        Debug.Log(pos);


        // we have to invert it (reasons unknown)
        Vector3 Position = new Vector3(pos.x, pos.y, 0);
        // Pixel y from OnPointerClick grows downward from the top, while anchoredPosition y grows
        // upward, so the value is negated to place the marker below its anchor.
        Position.y *= -1;

        GameObject spawnedtile = Instantiate(this.Tile, Vector3.zero, Quaternion.identity, this.Parent);
        spawnedtile.GetComponent<RectTransform>().anchoredPosition = Position;
    }
    /// <summary>
    /// Scans every tile's pixel list in turn; a pixel outside all tiles yields (0,0).
    /// </summary>
    public Vector2Int GetCenterByPixel(int XCoord, int YCoord)
    {
        Vector2Int Pixel = new Vector2Int(XCoord, YCoord);
        for (int j = 0; j < m_TileMapSize; j++)
        {

            for (int i = 0; i < m_TileMapSize; i++)
            {

                if (m_TileList[j][i].m_Pixels.Contains(Pixel))
                {
                    return m_TileList[j][i].m_Center;

                }


            }
        }
        return Vector2Int.zero;
    }

    /// <summary>
    /// Reads row YCoord, column XCoord, matching [j][i] storage.
    /// </summary>
    public Vector2Int GetCenterByTile(int XCoord, int YCoord)
    {
        return m_TileList[YCoord][XCoord].m_Center;
    }

    /// <summary>
    /// Same scan as GetCenterByPixel, but returns a copy of the whole tile.
    /// </summary>
    public Tile GetTileByPixelCoords(int XCoord, int YCoord)
    {
        Vector2Int Pixel = new Vector2Int(XCoord, YCoord);


        for (int j = 0; j < m_TileMapSize; j++)
        {
            for (int i = 0; i < m_TileMapSize; i++)
            {
                if (m_TileList[j][i].m_Pixels.Contains(Pixel))
                {
                    return m_TileList[j][i];

                }

            }
        }
        return new Tile(true);
    }

    public Tile GetTileByTileCoords(int XCoord, int YCoord)
    {
        if (XCoord < 0 || XCoord >= m_TileMapSize || YCoord < 0 || YCoord >= m_TileMapSize)
        {
            return new Tile(true);
        }
        // Row YCoord, column XCoord, as SetTileByTileCoords writes [y][x].
        return m_TileList[YCoord][XCoord];
    }
    /// <summary>
    /// Out-of-range coordinates are ignored.
    /// </summary>
    public void SetTileByTileCoords(Vector2Int coord, Tile tile)
    {
        if (coord.x < 0 || coord.x >= m_TileMapSize || coord.y < 0 || coord.y >= m_TileMapSize)
        {
            return;
        }
        m_TileList[coord.y][coord.x] = tile;
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        Vector2 localPosition;

        bool IsInsideRect = RectTransformUtility.ScreenPointToLocalPointInRectangle(this.MapImage, eventData.position, eventData.pressEventCamera, out localPosition);
        if (!IsInsideRect)
        {
            return;
        }
        float RectWidth = MapImage.rect.width;
        float RectHeight = MapImage.rect.height;
        // Adjust the coordinates to be relative to the top-left corner of the RectTransform

        float adjustedX = Mathf.Clamp(localPosition.x, 0, RectWidth);
        float adjustedY = Mathf.Clamp(localPosition.y, 0, RectHeight);

        // The last pixel column and row are width - 1 and height - 1, so the right and bottom
        // edges are kept inside them.
        adjustedX = Mathf.Clamp(adjustedX, 0, RectWidth - 1);
        // Flips y to count from the top: with height 200, local y 150 becomes 50, and y 0 is
        // raised to 1 so it becomes 199, the last row.
        adjustedY = RectHeight - Mathf.Clamp(adjustedY, 1, RectHeight);

        Tile HoveredTile = GetTileByPixelCoords((int)adjustedX, (int)adjustedY);
        Vector2Int Middle = HoveredTile.m_Center;
        // A tile already drawn, or a click while the ray is off the map, spawns no marker.
        if (HoveredTile.m_drew || !this.CanBeDrawnOn)
        {
            return;
        }
        SpawnTile(Middle, this.CanBeDrawnOn);
        // HoveredTile is a copy, so the mark reaches the grid only through the write-back below.
        HoveredTile.m_drew = true;
        SetTileByTileCoords(HoveredTile.m_tileCoords, HoveredTile);
    }
}
