using UnityEngine;

/// <summary>
/// One tile of a picker. Type is the colour index, -1 when the pawn is empty.
/// </summary>
public class Pawn : MonoBehaviour
{
    public int Type = -1;

    public SpriteRenderer spriteRenderer;
}
