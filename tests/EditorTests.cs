using System.Linq;
using DRAVATRO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>A custom circuit built in the track builder: rejected while open, accepted once closed, saved and read back.</summary>
public class EditorTests : GameTest
{
	static T Open<T>() where T : BaseWindow => WindowManager.Instance.GetAllWindows().OfType<T>().LastOrDefault();

	static void Launch()
	{
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Engine.Advance(15f);
	}

	/// <summary>Drops a palette piece on a cell and turns it, as the editor's drag and rotate button do.</summary>
	static void Place(string i_Id, int i_X, int i_Z, int i_Turns)
	{
		CircuitPieceItem l_Item = DataManager.Instance.m_CircuitPieceData.GetCircuitPiece(i_Id);
		GameObject l_Go = l_Item.m_Prefab.Instantiate<GameObject>();
		l_Go.name = l_Item.m_UniqueID;
		PieceConstruct l_Construct = l_Go.GetComponent<PieceConstruct>();
		l_Construct.Moving(new Cell(i_X, 0, i_Z));
		l_Construct.FinishMoving();
		for (int i = 0; i < i_Turns; i++) l_Construct.Rotate();
		Engine.Step();
	}

	[Fact]
	public void ACustomCircuitIsBuiltCheckedSavedAndReloaded()
	{
		Launch();
		Open<MainMenuWindow>().OnClick_TrackBuilder();
		Engine.Advance(3f);
		Object.FindObjectsOfType<LoadGamePanel>().First().OnAcceptTheme(ThemeType.UnderTheBed);
		for (int i = 0; i < 600 && Open<CircuitEditorWindow>() == null; i++) Engine.Step();
		Engine.Advance(3f);
		Assert.NotNull(Open<CircuitEditorWindow>());
		Assert.Single(CircuitManager.Instance.CircuitPieces);

		Place("Curve_Classic", 10, 11, 0);
		Place("Curve_Classic", 11, 11, 1);
		Place("Straight_Classic", 11, 10, 0);
		Place("Curve_Classic", 11, 9, 2);
		Assert.False(CircuitManager.Instance.IsCircuitPlayable(true));
		Engine.Advance(2f);
		Assert.NotNull(Open<CircuitErrorPopup>());
		Open<CircuitErrorPopup>().Close();
		Engine.Advance(1f);

		// A second start piece replaces the first; one without a start is not a circuit.
		Place("Start_Classic", 14, 14, 0);
		Assert.Single(CircuitManager.Instance.CircuitPieces, p => p.m_IsStart);
		Assert.False(CircuitManager.Instance.IsCircuitPlayable(false));
		Place("Start_Classic", 10, 10, 0);
		Place("Curve_Classic", 10, 9, 3);
		Assert.Equal(6, CircuitManager.Instance.CircuitPieces.Count);
		Assert.True(CircuitManager.Instance.IsCircuitPlayable(false));
		Open<CircuitEditorWindow>().OnClick_Save();
		Engine.Advance(1f);

		Engine.Reset();
		Launch();
		CircuitSave l_Saved = CircuitLoader.Instance.m_CustomList[0];
		Assert.True(l_Saved.m_Playable);
		Assert.Equal(6, l_Saved.m_CircuitPieceList.Count);
		Assert.Contains(l_Saved.m_CircuitPieceList, p => p.m_PieceName == "Curve_Classic" && p.m_Cell == new Cell(10, 0, 9) && p.m_Rotation == 270);
	}
}
