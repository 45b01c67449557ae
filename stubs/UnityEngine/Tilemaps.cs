// Stand-in for Unity's Grid and Tilemaps (Tilemap, TileBase, Tile) and the 2D extras' RuleTile:
// tiles are kept by cell; cells are unit squares placed through the parent Grid's position.
using System.Collections.Generic;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
        [SerializeField] Vector3 m_CellSize = new Vector3(1, 1, 0);

        // A tilemap's cells are its parent grid's.
        internal virtual GridLayout Layout { get { return this; } }

        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            GridLayout g = Layout;
            Vector3 p = worldPosition - g.transform.position;
            return new Vector3Int(Mathf.FloorToInt(p.x / g.m_CellSize.x), Mathf.FloorToInt(p.y / g.m_CellSize.y), 0);
        }

        public Vector3 CellToWorld(Vector3Int cellPosition)
        {
            GridLayout g = Layout;
            return g.transform.position + new Vector3(cellPosition.x * g.m_CellSize.x, cellPosition.y * g.m_CellSize.y, cellPosition.z * g.m_CellSize.z);
        }
    }

    public sealed class Grid : GridLayout { }

    /// <summary>The 2D extras' rule tile: a tile whose look follows its neighbours (nothing is drawn here).</summary>
    public class RuleTile : TileBase { }
}

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
    }

    public sealed class Tilemap : GridLayout
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        [SerializeField] Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }

        public GridLayout layoutGrid { get { return GetComponentInParent<Grid>(); } }

        internal override GridLayout Layout { get { return layoutGrid ?? (GridLayout)this; } }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) tiles.Remove(position);
            else tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position)
        {
            return tiles.TryGetValue(position, out TileBase t) ? t : null;
        }
    }
}
