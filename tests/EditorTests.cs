using System.Linq;
using DRAVATRO;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>A custom circuit built in the track builder: rejected while open, accepted once closed, saved and read back.</summary>
public class EditorTests : GameTest
{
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

	/// <summary>The palette panel of that piece; its section shown.</summary>
	static PiecePanel Panel(string i_Id)
	{
		PieceType l_Type = DataManager.Instance.m_CircuitPieceData.GetCircuitPiece(i_Id)?.m_PieceType ?? PieceType.Decor;
		typeof(CircuitPieceDisplay).GetMethod("OnClick_Section" + l_Type).Invoke(CircuitPieceDisplay.Instance, null);
		return Object.FindObjectsOfType<PiecePanel>().First(p => p.Data.m_UniqueID == i_Id);
	}

	[Fact]
	public void APieceDraggedFromThePaletteLandsOnTheCellUnderTheFinger()
	{
		OpenEditor(ThemeType.UnderTheBed);
		// The camera looks straight down from above the grid's centre: 6.4 pixels a unit, a cell is 30 units.
		PointerHost.Drag(Panel("Straight_Classic").gameObject, Vector2.zero, new Vector2(540 + 6.4f * 45, 960 + 6.4f * 15));
		Engine.Step();
		Assert.Contains(CircuitManager.Instance.CircuitPieces, p => p.m_Data.m_PieceName == "Straight_Classic" && p.m_Data.m_Cell == new Cell(11, 0, 10));
	}

	[Fact]
	public void ALockedPieceOpensItsLockPopupInsteadOfDragging()
	{
		OpenEditor(ThemeType.UnderTheBed);
		PiecePanel l_Panel = Panel("Peril_Magnet");
		PointerHost.Drag(l_Panel.gameObject, Vector2.zero, new Vector2(636, 1056));
		Assert.DoesNotContain(Object.FindObjectsOfType<PieceConstruct>(), c => c.name == "Peril_Magnet");
		PointerHost.Click(l_Panel.gameObject);
		Engine.Advance(1f);
		Assert.NotNull(Open<ItemLockWithCoinPopup>());
	}

	/// <summary>The camera pad held at full deflection moves the view at the camera's full pad speed, whatever the screen height; the zoom bar's knob sets the zoom from where it is held.</summary>
	[Fact]
	public void TheCameraPadMovesTheViewAtFullSpeedAndTheZoomBarSetsTheZoom()
	{
		OpenEditor(ThemeType.UnderTheBed);
		Transform l_Camera = CircuitEditorCamera.Instance.transform;
		Vector3 l_Start = l_Camera.position;
		PointerHost.Press(Object.FindObjectOfType<CameraInterface_Analog>().gameObject, new Vector2(540, 960));
		Engine.Step();
		PointerHost.Release();
		Assert.Equal(CircuitEditorCamera.Instance.m_UIMoveSpeed, Vector3.Distance(l_Start, l_Camera.position), 2);

		// Held at the right end, then at the left end: the zoom comes back in to its least.
		GameObject l_Bar = Object.FindObjectOfType<CameraInterface_Slider>().gameObject;
		foreach (float l_X in new[] { 200f, -200f })
		{
			Vector3 l_Point = l_Bar.transform.TransformPoint(new Vector3(l_X, 0f, 0f));
			PointerHost.Press(l_Bar, new Vector2(l_Point.x, l_Point.y));
			Engine.Advance(1f);
			PointerHost.Release();
		}
		Assert.InRange(CircuitEditorCamera.Instance.m_CurrentZoom, CircuitEditorCamera.Instance.m_ZoomMinPerspective, CircuitEditorCamera.Instance.m_ZoomMinPerspective + 5f);
	}

	/// <summary>The closed loop of the first test, with its start at (10,10).</summary>
	static void PlaceLoop()
	{
		Place("Start_Classic", 10, 10, 0);
		Place("Curve_Classic", 10, 11, 0);
		Place("Curve_Classic", 11, 11, 1);
		Place("Straight_Classic", 11, 10, 0);
		Place("Curve_Classic", 11, 9, 2);
		Place("Curve_Classic", 10, 9, 3);
	}

	/// <summary>The editor's race button: the circuit must be refused; returns the problems the error popup lists, the popup closed.</summary>
	static string RaceRefused()
	{
		typeof(CircuitEditorWindow).GetMethod("OnClick_TestCircuit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(Open<CircuitEditorWindow>(), null);
		Engine.Advance(1f);
		CircuitErrorPopup l_Popup = Open<CircuitErrorPopup>();
		Assert.NotNull(l_Popup);
		Assert.NotNull(Open<CircuitEditorWindow>());
		string l_Errors = l_Popup.m_ErrorMessageLabel.text;
		l_Popup.OnClick_Close();
		Engine.Advance(1f);
		return l_Errors;
	}

	/// <summary>A piece with no free layer on its cell or a decor on a track piece is in conflict: the race is refused with the conflict named until the hud removes it.</summary>
	[Fact]
	public void AConflictingPieceOrDecorIsRefusedUntilRemoved()
	{
		OpenEditor(ThemeType.UnderTheBed);
		PlaceLoop();
		// Two straights rise onto the free layers above the loop's straight; the third finds none.
		Place("Straight_Classic", 11, 10, 0);
		Place("Straight_Classic", 11, 10, 0);
		Place("Straight_Classic", 11, 10, 0);
		Assert.Single(CircuitManager.Instance.InvalidCircuitPieces);
		Assert.Equal("Some pieces are in conflict.\n", RaceRefused());
		// The hud stays on the piece last dropped.
		CircuitPieceHud.Instance.OnClick_Remove();
		Assert.Empty(CircuitManager.Instance.InvalidCircuitPieces);
		Assert.True(CircuitManager.Instance.IsCircuitPlayable(false));

		PointerHost.Drag(Panel("Decor_Block").gameObject, Vector2.zero, new Vector2(540 + 6.4f * 45, 960 + 6.4f * 15));
		Engine.Step();
		Assert.Single(CircuitManager.Instance.InvalidDecorPieces);
		Assert.Equal("Some pieces are in conflict.\n", RaceRefused());
		CircuitPieceHud.Instance.OnClick_Remove();
		Assert.Empty(CircuitManager.Instance.InvalidDecorPieces);
		Assert.True(CircuitManager.Instance.IsCircuitPlayable(false));
	}

	/// <summary>A start joined to a single piece is no loop (a loop needs four pieces); without a start the error lists both.</summary>
	[Fact]
	public void TheErrorListsAMissingStartAndALoopOfTooFewPieces()
	{
		OpenEditor(ThemeType.UnderTheBed);
		Place("Straight_Classic", 10, 11, 0);
		Assert.True(CircuitManager.Instance.IsPieceConnected(CircuitManager.Instance.CircuitPieces.Last()));
		Assert.Equal("The track is not a closed loop.\n", RaceRefused());
		// A tap on the start piece puts the hud on it.
		PointerHost.Press(new Vector2(636, 1056));
		PointerHost.Release();
		CircuitPieceHud.Instance.OnClick_Remove();
		Assert.DoesNotContain(CircuitManager.Instance.CircuitPieces, p => p.m_IsStart);
		Assert.Equal("The track needs a start piece.\nThe track is not a closed loop.\n", RaceRefused());
	}

	/// <summary>A raced circuit loses its best time when a track piece is moved (it must be raced again to upload); a decor keeps it.</summary>
	[Fact]
	public void MovingATrackPieceClearsTheBestTimeButADecorDoesNot()
	{
		OpenEditor(ThemeType.UnderTheBed);
		PlaceLoop();
		CircuitLoader.Instance.m_CurrentCircuitData.m_TimeCompletion = 42.5f;
		PointerHost.Drag(Panel("Decor_Block").gameObject, Vector2.zero, new Vector2(540 + 6.4f * 105, 960 + 6.4f * 15));
		Engine.Step();
		Assert.Single(CircuitManager.Instance.DecorsPieces);
		CircuitPieceHud.Instance.OnClick_Rotate();
		Assert.Equal("0:42", Open<CircuitEditorWindow>().m_BestTimeLabels.text);
		Place("Straight_Classic", 15, 15, 0);
		Assert.Equal(0f, CircuitLoader.Instance.m_CurrentCircuitData.m_TimeCompletion);
		Assert.Equal("__:__", Open<CircuitEditorWindow>().m_BestTimeLabels.text);
	}

	[Fact]
	public void TheEditorsTestRaceEndsInTheCustomResultWhoseEditReopensTheCircuit()
	{
		OpenEditor(ThemeType.UnderTheBed);
		PlaceLoop();
		typeof(CircuitEditorWindow).GetMethod("OnClick_TestCircuit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(Open<CircuitEditorWindow>(), null);
		Engine.Advance(5f);
		InputHost.TouchDown(0, new Vector2(540, 960));
		Engine.Step();
		InputHost.TouchUp(0);
		for (int i = 0; i < 600 && Open<CountdownPopup>() == null; i++) Engine.Step();
		Throttle(60f);
		for (int i = 0; i < 3600 && Open<ResultCustomPopup>() == null; i++) Engine.Step();
		Assert.NotNull(Open<ResultCustomPopup>());
		Assert.True(CircuitLoader.Instance.m_CurrentCircuitData.m_TimeCompletion > 0f);

		Engine.Advance(4f);
		Open<ResultCustomPopup>().OnClick_Edit();
		for (int i = 0; i < 600 && Open<CircuitEditorWindow>() == null; i++) Engine.Step();
		Engine.Advance(3f);
		Assert.Equal(6, CircuitManager.Instance.CircuitPieces.Count);
		Assert.True(CircuitManager.Instance.IsCircuitPlayable(false));
	}

	[Fact]
	public void DeletingASlotAsksFirstAndEmptiesItOnlyWhenConfirmed()
	{
		OpenEditor(ThemeType.UnderTheBed);
		PlaceLoop();
		Open<CircuitEditorWindow>().OnClick_Save();
		typeof(CircuitEditorWindow).GetMethod("OnClick_Back", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(Open<CircuitEditorWindow>(), null);
		for (int i = 0; i < 600 && Open<CircuitCustomWindow>()?.CurrentState.ToString() != "Idle"; i++) Engine.Step();
		Engine.Advance(2f);
		LoadGamePanel l_Slot = Object.FindObjectsOfType<LoadGamePanel>().First(p => p.m_LoadCircuitGroup.activeSelf);
		PointerHost.Click(l_Slot.m_LoadCircuitGroup.transform.GetChild(0).gameObject);
		Engine.Advance(1f);
		Open<CustomCircuitPopup>().OnClick_Delete();
		Engine.Advance(1f);
		Open<DeletePopup>().OnClick_Cancel();
		Engine.Advance(1f);
		Assert.Equal(6, CircuitLoader.Instance.m_CustomList[0].m_CircuitPieceList.Count);
		Open<CustomCircuitPopup>().OnClick_Delete();
		Engine.Advance(1f);
		Open<DeletePopup>().OnClick_Accept();
		Engine.Advance(2f);
		Assert.Empty(CircuitLoader.Instance.m_CustomList[0].m_CircuitPieceList);
		Assert.All(Object.FindObjectsOfType<LoadGamePanel>(), p => Assert.True(p.m_NewCircuitGroup.activeSelf));
	}

	[Fact]
	public void ACustomCircuitIsBuiltCheckedSavedAndReloaded()
	{
		OpenEditor(ThemeType.UnderTheBed);
		Assert.NotNull(Open<CircuitEditorWindow>());
		Assert.Single(CircuitManager.Instance.CircuitPieces);

		Place("Curve_Classic", 10, 11, 0);
		Place("Curve_Classic", 11, 11, 1);
		Place("Straight_Classic", 11, 10, 0);
		Place("Curve_Classic", 11, 9, 2);

		// A second start piece replaces the first.
		Place("Start_Classic", 14, 14, 0);
		Assert.Single(CircuitManager.Instance.CircuitPieces, p => p.m_IsStart);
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
