/*
 * Placement behaviour for decor pieces, mirroring the track version: after each base step it adds
 * or removes the DecorPiece in CircuitManager, and every removal is followed by
 * CheckInvalidHavePlace.
 */
using UnityEngine;

public class DecorPieceConstruct : PieceConstruct
{
    public override void PlacePieceAtTile(Cell i_cell, bool i_Multiple = false)
    {
        base.PlacePieceAtTile(i_cell, i_Multiple);

        CircuitManager.Instance.AddDecorPiece(m_Piece as DecorPiece, m_Placed);
    }

    public override void RemovePieceAtTile(bool i_Multiple = false)
    {
        base.RemovePieceAtTile(i_Multiple);

        CircuitManager.Instance.RemoveDecorPiece(m_Piece as DecorPiece);
        CircuitManager.Instance.CheckInvalidHavePlace();
    }

    public override bool CheckIfValidNow()
    {
        bool valid = base.CheckIfValidNow();

        if (valid)
            CircuitManager.Instance.AddDecorPiece(m_Piece as DecorPiece, m_Placed);

        return valid;
    }
}
