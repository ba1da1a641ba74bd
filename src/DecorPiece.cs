/*
 * Restores saved decor pieces onto the grid track and supplies each piece's save record.
 * CreateDecor looks up the saved name, instantiates that prefab, hands the piece the loaded
 * record, then applies the saved rotation and cell. GetDecorSave creates the record on first use.
 */
using DRAVATRO;
using UnityEngine;

//
// Class that represents a piece of the grid track
//
public class DecorPiece : BasePiece {
	public override void SetLayer(int i_Layer) {
		// Only objects that hold a MeshCollider, whether the root or a child, are moved to the
		// layer. Every other object keeps its layer.
		MeshCollider[] l_Colliders = gameObject.GetComponentsInChildren<MeshCollider>();
        for (int i = 0; i < l_Colliders.Length; i++) {
            l_Colliders[i].gameObject.layer = i_Layer;
        }
	}

    public override void SetStatic(bool i_Static) {
        gameObject.isStatic = i_Static;
    }

    #region Decor Savings
    public PieceSave GetDecorSave() {
        if (m_Data == null) {
            m_Data = new PieceSave();
        }
        return m_Data;
    }

    public static void CreateDecor(PieceSave i_Data) {
        // If no decor entry matches the saved name, nothing is created.
        DecorPieceItem l_Decor = DataManager.Instance.m_DecorPieceData.GetDecorPiece(i_Data.m_PieceName);
        if (l_Decor != null) {
            GameObject l_GameObject = l_Decor.m_Prefab.Instantiate<GameObject>();
            l_GameObject.name = i_Data.m_PieceName;
            DecorPiece l_DecorPiece = l_GameObject.GetComponent<DecorPiece>();
            // The loaded record itself becomes the piece's save data, so later GetDecorSave calls
            // return this same object.
            l_DecorPiece.m_Data = i_Data;
            l_DecorPiece.SetRotation(i_Data.m_Rotation);
            l_DecorPiece.SetPosition(i_Data.m_Cell);
        }
    }
    #endregion
}
