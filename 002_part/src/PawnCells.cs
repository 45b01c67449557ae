using UnityEngine;

/// <summary>
/// The cell offsets of a picker's four pawns for one quarter turn, from the picker's anchor cell.
/// </summary>
[System.Serializable]
public class PawnCells
{
    public Vector2Int[] cells = new Vector2Int[4];
}
