using UnityEngine;
using UnityEngine.EventSystems;

using CyveTix.Audio;

/// <summary>
/// Holds the piece the player drags onto the board. Pawn i sits at cellOptions[rotation].cells[i]
/// from the anchor cell, the cell under the picker's position.
/// </summary>
public class Picker : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>
    /// The picker being dragged, or null. The time's-up wait holds until it is dropped.
    /// </summary>
    public static Picker Selected { get; private set; }

    public Pawn[] pawns;

    PickerSlot slot;

    int rotation;

    public Vector2 WorldPosition
    {
        get { return transform.position; }
        set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
    }

    void Start()
    {
        slot = FillGameManager.Instance.FindClosestPickerSlot(WorldPosition);
    }

    public bool HasTiles()
    {
        foreach (var pawn in pawns) {
            if (pawn.Type >= 0) {
                return true;
            }
        }

        return false;
    }

    public void ResetPosition()
    {
        WorldPosition = slot.WorldPosition;
    }

    public void BuildSpriteShape()
    {
        var game = FillGameManager.Instance;
        var cells = game.cellOptions[rotation].cells;

        for (int i = 0; i < pawns.Length; i++) {
            var pawn = pawns[i];

            if (pawn.Type >= 0) {
                pawn.transform.localPosition = new Vector3(cells[i].x, cells[i].y, 0);
                pawn.spriteRenderer.color = game.GetColorWithType(pawn.Type);
                pawn.gameObject.SetActive(true);
            } else {
                pawn.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Every pawn with a Type must land inside the board on a cell without a tile.
    /// </summary>
    bool CanPlace(Vector2Int anchor, int turn)
    {
        var game = FillGameManager.Instance;
        var bounds = game.GetBounds();
        var cells = game.cellOptions[turn].cells;

        for (int i = 0; i < pawns.Length; i++) {
            if (pawns[i].Type >= 0) {
                var cell = anchor + cells[i];

                if (!bounds.Contains((Vector3Int)cell) || game.HasTile(cell)) {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// True when some anchor cell in the board takes every pawn with a Type, in the current quarter
    /// turn or, with rotation on, in any turn.
    /// </summary>
    public bool IsItPossiblePlaceToGrid()
    {
        var game = FillGameManager.Instance;

        for (int turn = 0; turn < game.cellOptions.Length; turn++) {
            if (turn != rotation && !game.AllowRotation) {
                continue;
            }

            foreach (var p in game.GetBounds().allPositionsWithin) {
                if (CanPlace((Vector2Int)p, turn)) {
                    return true;
                }
            }
        }

        return false;
    }

    public void Rotate()
    {
        if (!FillGameManager.Instance.AllowRotation) {
            return;
        }

        rotation = (rotation + 1) % FillGameManager.Instance.cellOptions.Length;

        BuildSpriteShape();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (FillGameManager.Instance.GameState == GameState.Play && HasTiles()) {
            Selected = this;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Selected == this) {
            WorldPosition = Camera.main.ScreenToWorldPoint(eventData.position);
        }
    }

    /// <summary>
    /// Selected is cleared before CheckPickerTiles, which may refill the pickers.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (Selected != this) {
            return;
        }

        Selected = null;

        var game = FillGameManager.Instance;
        var anchor = game.WorldToCellPosition(WorldPosition);

        if (CanPlace(anchor, rotation)) {
            var cells = game.cellOptions[rotation].cells;

            for (int i = 0; i < pawns.Length; i++) {
                if (pawns[i].Type >= 0) {
                    var cell = anchor + cells[i];

                    game.SetTile(pawns[i].Type + 1, cell);
                    game.FillEffect(pawns[i].Type, game.CellToWorldPosition(cell) + new Vector2(0.5f, 0.5f));

                    pawns[i].Type = -1;
                }
            }

            BuildSpriteShape();
            ResetPosition();

            AudioManager.PlaySound("place");

            game.CheckPickerTiles();
        } else {
            ResetPosition();
        }
    }
}
