/*
 * Spawns timed electric patches on the track ahead of a kart. While the circuit is active and
 * unpaused, Update counts toward a random interval. When the interval passes, the timer resets and
 * SpawnShock chooses the player or an AI kart, finds the point m_DistanceVehicle ahead of it, and
 * takes a pooled lane effect there if that piece allows shocks. Contact shocks a kart only after
 * m_TimeWarning seconds of the new interval have passed.
 */
using DRAVATRO;
using DRAVATRO.Attribute;
using UnityEngine;

public class PerilShocker : PerilPiece {
    [Header("Shock Effect")]
    [ResourceName]
    public string m_ShockFxLane;

    [Header("Shock Activation Timer")]
    public float m_TimeBetweenShockMin = 3.0f;
    public float m_TimeBetweenShockMax = 8.0f;
    private float m_TimeBeforeShockDone;
    private float m_TimeBeforeShockToDo;

    [Header("Shock Spawn")]
    public float m_TimeWarning = 2.0f;
    private float m_DistanceVehicle;
    public float m_TimeEffectOnTrack = 10.0f;
    public float m_DistanceVehicleMin = 50.0f;
    public float m_DistanceVehicleMax = 60.0f;
    public float m_ChanceSpawnOnPlayer = 0.75f;

    private void Start() {
        SetTimeBeforeShock();
    }

    private void Update() {
        if (CircuitManager.Instance.CircuitState == CircuitManager.GameState.Active && !CircuitManager.Instance.isGamePaused) {
            m_TimeBeforeShockDone += Time.deltaTime;
            if (m_TimeBeforeShockDone > m_TimeBeforeShockToDo) {
                SetTimeBeforeShock();
                SpawnShock();
            }
        }
    }

    protected override void CollidedWithKart(Kart i_Kart, Vector3 i_CollisionPoint) {
        // Time since the last reset also serves as the warning window. With 2 s, contact 1.5 s
        // after a spawn does nothing.
        if (m_TimeBeforeShockDone < m_TimeWarning) {
            return;
        }

        i_Kart.ShockCollision();
        if (i_Kart == CircuitManager.Instance.PlayerKart) {
            CircuitManager.Instance.CircuitWindow.ShowShockedFx(i_Kart.m_ShockPerilDuration);
        }
    }

    private void SetTimeBeforeShock() {
        m_TimeBeforeShockDone = 0;
        m_TimeBeforeShockToDo = Random.Range(m_TimeBetweenShockMin, m_TimeBetweenShockMax);
    }

    private void SpawnShock() {
        // Get Kart (player or AI)
        Kart l_Kart;
        // The integer Range excludes 100, giving 0..99. With a chance of 0.75, the values 0..74
        // pick the player, a 75% chance.
        if (Random.Range(0, 100) < m_ChanceSpawnOnPlayer * 100) {
            l_Kart = CircuitManager.Instance.PlayerKart;
        } else {
            l_Kart = CircuitManager.Instance.AIKart;
            // Falls back to the player when there is no AI kart.
            if (l_Kart == null) {
                l_Kart = CircuitManager.Instance.PlayerKart;
            }
        }

        // Get Shock information
        Vector3 l_Position = Vector3.zero;
        m_DistanceVehicle = Random.Range(m_DistanceVehicleMin, m_DistanceVehicleMax);
        CircuitPiece l_CurrentPiece;
        Circuit.PositionInfo l_Info = Circuit.PosAfterActor(l_Kart.Actor, m_DistanceVehicle, out l_CurrentPiece);

        // If the piece cannot be shocked, the spawn is skipped, but the timer has already reset,
        // so the next try waits a full new interval.
        if (l_CurrentPiece.m_CanBeShocked) {
            // Instantiate Fx
            GameObject l_Shock = PoolManager.Instance.GetObjectForType(m_ShockFxLane, l_Info.m_Position, l_Info.GetRotation(), false);

            // Set Timing
            l_Shock.GetComponent<PerilShockerLaneFx>().SetTime(m_TimeEffectOnTrack, m_TimeWarning);
            
            l_Shock.transform.SetParent(transform);
        }
    }
}
