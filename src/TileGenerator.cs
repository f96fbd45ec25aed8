/*
 * Renders the room background on two tiled planes that alternate: one is shown while the other is
 * repainted. Start gives both a flat grid mesh; Init loads a tile atlas by name and fills the
 * first plane with randomly chosen tiles; PrepareChangeRoom repaints the inactive plane, and
 * ResetInactiveBackground parks the active container at WaitPositionTop and swaps ActiveBg. Init
 * must precede those calls, since it sets ActiveBg and the atlas they use.
 */
using UnityEngine;

public class TileGenerator: MonoBehaviour {

    public int size_x;
    public int size_y;
    public float tileSize;
	public Color[] tileColors;

    public static TileGenerator Instance { get; private set; }

	private Texture2D texture;

	public Transform plane;
	public Transform plane1;

    public float Height { get; private set; }
    public float Width { get; private set; }

    public Vector3 WaitPositionTop { get; private set; }
    public Vector3 WaitPositionBottom { get; private set; }

    public Vector3 ZeroPosition { get; private set; }

    public Transform ActiveBg { get; set; }

    public int tileResolution;

	private string activeTileDesign;

    public string[] tileDesigns = new string[]{
		"tiles_concrete",
    };

    private void Awake() {
        // Only the first instance registers; later ones leave Instance unchanged.
        if(Instance == null)
        {
            Instance = this;
        }

        plane.GetComponent<Renderer>().sortingLayerName = "Default";
        plane1.GetComponent<Renderer>().sortingLayerName = "Default";
    }

    private void Start () {
        BuildMesh(plane);
		BuildMesh(plane1);
	}

	public void Init(string tileDesign) {
		ActiveBg = plane;
		LoadTiles(tileDesign);
		activeTileDesign = tileDesign;
		BuildTexture(plane);

		// Centers the grid: half its width left, half its height up, so 10 tiles of size 1 give x
		// = -5.
		ZeroPosition = new Vector3(-(size_x * tileSize) / 2, (size_y * tileSize) / 2, 10);
		plane.localPosition = ZeroPosition;
        GameController.Instance.bgContainer.position = Vector2.zero;

        WaitPositionTop = new Vector3(0, (size_y * tileSize), 10);
        WaitPositionBottom = new Vector3(0, -(size_y * tileSize), 10);

        // The second container starts one grid height above, the same spot as WaitPositionTop.
        GameController.Instance.bgContainer1.position = new Vector3(0, (size_y * tileSize), 10);
        plane1.localPosition = ZeroPosition;
	}

    private void LoadTiles(string tileDesign) {
		texture = Resources.Load<Texture2D>("Graphics/Backgrounds/" + tileDesign);
	}

    private void BuildMesh(Transform plane) {
        int numTiles = size_x * size_y;
        int numTris = numTiles * 2;

        // One more vertex than tiles per axis: 2 by 2 tiles give 9 vertices, 8 triangles and 24
        // indices.
        int vsize_x = size_x + 1;
        int vsize_y = size_y + 1;
        int numVerts = vsize_x * vsize_y;

        // Generate the mesh data
        Vector3[] vertices = new Vector3[numVerts];
        Vector3[] normals = new Vector3[numVerts];
        Vector2[] uv = new Vector2[numVerts];

        int[] triangles = new int[numTris * 3];

        int x, y;
        for(y=0; y<vsize_y; y++) {
            for(x=0; x<vsize_x; x++) {
                vertices[y*vsize_x+x] = new Vector3(x*tileSize, 0, -y*tileSize);
                normals[y*vsize_x+x] = Vector3.up;
                // U runs 0 to 1 across; V is flipped so row 0 samples the top of the texture.
                uv[y*vsize_x+x] = new Vector2((float)x / size_x, 1 - (float)y / size_y);
            }
        }

        for (y = 0; y < size_y; y++) {
            for (x = 0; x < size_x; x++) {
                int squareIndex = y * size_x + x;
                int triOffset = squareIndex * 6;
                // Each tile splits along the diagonal from a to a + vsize_x + 1; writing slots 1
                // and 2 in this order fixes the winding, which decides which face survives
                // back-face culling.
                triangles[triOffset + 0] = (y * vsize_x) + x + 0;
                triangles[triOffset + 2] = (y * vsize_x) + x + vsize_x + 0;
                triangles[triOffset + 1] = (y * vsize_x) + x + vsize_x + 1;

                triangles[triOffset + 3] = (y * vsize_x) + x + 0;
                triangles[triOffset + 5] = (y * vsize_x) + x + vsize_x + 1;
                triangles[triOffset + 4] = (y * vsize_x) + x + 1;
            }
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.normals = normals;
        mesh.uv = uv;

        MeshFilter filter = plane.GetComponent<MeshFilter>();
        MeshCollider coll = plane.GetComponent<MeshCollider>();
        filter.mesh = mesh;
    }

    private Color[][] ChopUpTiles() {
        // Integer division drops partial tiles; a 256 by 128 atlas at 32 pixels yields 32 tiles,
        // numbered row by row from the bottom-left.
        int numTilesPerRow = texture.width / tileResolution;
        int numRows = texture.height / tileResolution;

        Color[][] tiles = new Color[numTilesPerRow * numRows][];
        for (int y=0; y<numRows; y++) {
            for (int x=0; x<numTilesPerRow; x++) {
                tiles[y * numTilesPerRow + x] = texture.GetPixels(x * tileResolution, y * tileResolution, tileResolution, tileResolution);
            }
        }

        return tiles;
    }

    private void BuildTexture(Transform _plane) {
        int texWidth = size_x * tileResolution;
        int texHeight = size_y * tileResolution;

        Texture2D newTexture = new Texture2D(texWidth, texHeight, texture.format, false);
		Color[][] tiles = ChopUpTiles();

        int x, y;
        for (y = 0; y < size_y; y++) {
            for (x = 0; x < size_x; x++) {
                // Random.Range(0, 30) picks tiles 0 to 29, so the atlas must hold at least 30.
                Color[] p = tiles[Random.Range(0, 30)];
                newTexture.SetPixels(x * tileResolution, y * tileResolution, tileResolution, tileResolution, p);
            }
        }

        newTexture.anisoLevel = 1;
        newTexture.mipMapBias = 0f;
        // Point filtering and clamping keep tile edges sharp and stop sampling from wrapping
        // across borders.
        newTexture.filterMode = FilterMode.Point;
        newTexture.wrapMode = TextureWrapMode.Clamp;

		newTexture.Apply();

        MeshRenderer meshRenderer = _plane.GetComponent<MeshRenderer>();
        // This writes to the shared material, so every renderer using that material shows the new
        // texture. The texture it replaces is released.
        Destroy(meshRenderer.sharedMaterials[0].mainTexture);
        meshRenderer.sharedMaterials[0].mainTexture = newTexture;
    }


	public void PrepareChangeRoom(string tileDesign) {
		// The atlas reloads only on a design change, but the inactive plane is always repainted,
		// so the visible plane stays as it is.
		if(tileDesign != activeTileDesign) {
			LoadTiles(tileDesign);
			activeTileDesign = tileDesign;
		} 
        ChangeSprites();
    }

    public void ResetInactiveBackground()
    {
        GetActiveContainer().position = WaitPositionTop;
        ActiveBg = GetInactiveBackground();
    }

	public Color GetActiveColor() {
		for(int i = 0; i < tileDesigns.Length; i++) {
			if(tileDesigns[i] == activeTileDesign) {
				return tileColors[i];
			}
		}

		// Fallback when the active design is unlisted, as before Init; tileColors needs an entry
		// per tileDesigns index.
		return tileColors[0];
	}

	public Transform GetActiveBackground() {
		return ActiveBg;
	}

	public Transform GetInactiveBackground() {
		if(ActiveBg == plane) {
			return plane1;
		} else {
			return plane;
		}
	}

	private void ChangeSprites() {	
		BuildTexture(GetInactiveBackground());
	}

	public Transform GetActiveContainer() {
		// plane pairs with bgContainer, plane1 with bgContainer1.
		if(GetActiveBackground() == plane) {
			return GameController.Instance.bgContainer;
		} else {
			return GameController.Instance.bgContainer1;
		}
	}

	public Transform GetInactiveContainer() {
		if(GetActiveBackground() == plane) {
			return GameController.Instance.bgContainer1;
		} else {
			return GameController.Instance.bgContainer;
		}
	}
}
