/*
 * Represents a track piece whose lanes are splines, and caches each lane's length, drift curve and
 * a thinned list of sample points for later queries. Awake applies the shared material and starts
 * a coroutine that fills a dictionary keyed by spline after a 0.1 second wait, so the length,
 * drift and evaluation getters only work once that coroutine has run. AreConnected matches child
 * start and end anchors between two pieces and can set the second piece's m_Inverted flag.
 * CreatePiece rebuilds a piece from a PieceSave.
 */
using Dreamteck.Splines;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CircuitPiece : BasePiece
{
    public SplineComputer m_Road;

    public List<LaneInfo> m_LaneInfos;

    public Transform m_StartTransform;
    public Transform m_EndTransform;

    public bool m_Inverted; //if is end piece, used to say if end or start are to be used on connect, if is not, used to say if should use road inverted

    [Header ("Types")]
    public bool m_IsStart;
    public bool m_HasDrift;
    public bool m_IsPeril;
    public bool m_IsLooping;
    public bool m_IsSteep;

    public static Material m_StandardMaterial;
    public List<CircuitPiece> m_PieceChild;
    public List<MeshRenderer> m_PieceMeshList;

    // Peril attributes
    [Header("Shock Peril")]
    public bool m_CanBeShocked = true;

    /// <summary>
    /// Filled only by SetupSplineValues, keyed by each lane's spline; every lane needs its own
    /// spline because Add rejects a duplicate key.
    /// </summary>
    private Dictionary<SplineComputer, InternalLaneInfo> m_SplinesDictionary = new Dictionary<SplineComputer, InternalLaneInfo>();

    /// <summary>
    /// Step in spline percent between samples, giving about 201 samples over 0 to 1.
    /// </summary>
    private readonly double EVALUATE_PRECISION = 0.005;
    /// <summary>
    /// Compared against a squared distance, so kept points are at least about 0.224 units apart
    /// (the square root of 0.05).
    /// </summary>
    private readonly float EVALUATE_DISTANCE = 0.05f;

    public int m_DriftDirection = 1;

    public override void Awake()
    {
        base.Awake();
        SetTrackTextureTheme();
        StartCoroutine(SetupSplineValues());
    }

    public override void Start()
    {
        base.Start();
        SetTrackTextureTheme();
    }

    public void SetTrackTextureTheme()
    {
        // Only the first renderer of m_PieceMeshList gets the static shared material, so the list
        // needs at least one entry.
        m_PieceMeshList[0].sharedMaterial = m_StandardMaterial;
    }

    private IEnumerator SetupSplineValues()
    {
        // The wait moves lane setup past Awake; until it finishes, dictionary lookups for any lane
        // fail.
        yield return new WaitForSeconds(0.1f);

        foreach (var lane in m_LaneInfos)
        {
            InternalLaneInfo info = new InternalLaneInfo();
            // The curve is stored only on drift pieces; GetLaneDriftValue checks m_HasDrift before
            // reading it.
            info.m_EffectCurve = m_HasDrift ? lane.m_EffectCurve : null;
            info.m_Length = lane.m_Spline.CalculateLength(0, 1);
            info.m_EstimatedPoints = EvaluateLane(lane.m_Spline);
            m_SplinesDictionary.Add(lane.m_Spline, info);
        }
    }

    public static bool AreConnected(CircuitPiece i_A, CircuitPiece i_B, bool i_CheckOrientation)
    {
        // A missing piece, or a piece compared with itself, is never connected.
        if (i_A == null || i_B == null || i_A == i_B)
            return false;

        bool connected = false;
        bool connectionOrientation = false;
        // Every child pair is tested without breaking, and each match overwrites the orientation,
        // so the last matching pair decides m_Inverted.
        for (int i = 0; i < i_A.m_PieceChild.Count; i++)
        {
            for (int j = 0; j < i_B.m_PieceChild.Count; j++)
            {
                Vector3 currentStartTransformPos = i_A.m_PieceChild[i].m_StartTransform.position;
                Vector3 currentEndTransformPos = i_A.m_PieceChild[i].m_EndTransform.position;
                Vector3 otherStartTransformPos = i_B.m_PieceChild[j].m_StartTransform.position;
                Vector3 otherEndTransformPos = i_B.m_PieceChild[j].m_EndTransform.position;

                // A start piece connects only through its own end anchor: B's start there means
                // not inverted, and B's end there means inverted. Other pieces accept either of
                // their own anchors.
                if (i_A.m_IsStart)
                {
                    // A squared distance under 1 means the anchors are less than one unit apart.
                    if (Vector3.SqrMagnitude(currentEndTransformPos - otherStartTransformPos) < 1)
                    {
                        connected = true;
                        connectionOrientation = false;
                    }
                    else if (Vector3.SqrMagnitude(currentEndTransformPos - otherEndTransformPos) < 1)
                    {
                        connected = true;
                        connectionOrientation = true;
                    }
                }
                else
                {
                    if (Vector3.SqrMagnitude(currentStartTransformPos - otherStartTransformPos) < 1 || Vector3.SqrMagnitude(currentEndTransformPos - otherStartTransformPos) < 1)
                    {
                        connected = true;
                        connectionOrientation = false;
                    }
                    else if (Vector3.SqrMagnitude(currentStartTransformPos - otherEndTransformPos) < 1 || Vector3.SqrMagnitude(currentEndTransformPos - otherEndTransformPos) < 1)
                    {
                        connected = true;
                        connectionOrientation = true;
                    }
                }
            }
        }

        // This is the only side effect, and it touches only B.
        if (connected && i_CheckOrientation)
            i_B.m_Inverted = connectionOrientation;

        return connected;
    }

    public override void SetLayer(int i_Layer)
    {
        for (int i = 0; i < m_PieceMeshList.Count; i++)
        {
            if (m_PieceMeshList[i] != null)
            {
                m_PieceMeshList[i].gameObject.layer = i_Layer;
            }
        }
    }

    public override void SetStatic(bool i_Static)
    {
        gameObject.isStatic = i_Static;

        for (int i = 0; i < m_PieceMeshList.Count; i++)
        {
            m_PieceMeshList[i].gameObject.isStatic = i_Static;
        }
    }

    public void DeactivateSplineComputer()
    {
        for (int i = 0; i < m_LaneInfos.Count; i++)
        {
            m_LaneInfos[i].m_Spline.enabled = false;
        }
    }

    /// <summary>
    /// Samples the spline from 0 up to 1 in EVALUATE_PRECISION steps and shifts each point by the
    /// piece position minus the spline position. A point is kept only when its squared distance
    /// from the last kept point is at least 0.05. For example, with samples 0.1 units apart
    /// (squared 0.01), every third sample is kept.
    /// </summary>
    public List<Vector3> EvaluateLane(SplineComputer i_Lane)
    {
        double currentEvaluatePosition = 0;
        List<Vector3> evaluationResult = new List<Vector3>();
        Vector3 point = i_Lane.EvaluatePosition(0);
        point = point - i_Lane.position + transform.position;
        evaluationResult.Add(point);


        while (currentEvaluatePosition <= 1.0f)
        {
            Vector3 newPoint = i_Lane.EvaluatePosition(currentEvaluatePosition);
            newPoint = newPoint - i_Lane.position + transform.position;

            if (Vector3.SqrMagnitude(newPoint - point) >= EVALUATE_DISTANCE)
            {
                evaluationResult.Add(newPoint);
                point = newPoint;
            }

            currentEvaluatePosition += EVALUATE_PRECISION;
        }

        return evaluationResult;
    }

    public SplineComputer GetLane(int i_Index)
    {
        return m_LaneInfos[i_Index].m_Spline;
    }

    public SplineComputer GetOtherLane(SplineComputer i_Lane)
    {
        // Assumes at least two lanes; any spline that is not lane 0 returns lane 0.
        return m_LaneInfos[0].m_Spline == i_Lane ? m_LaneInfos[1].m_Spline : m_LaneInfos[0].m_Spline;
    }

    public int NumberOfLanes()
    {
        return m_LaneInfos.Count;
    }

    public float GetLaneDriftValue(SplineComputer i_Spline, float i_SplinePercentage)
    {
        if (m_HasDrift)
            return m_SplinesDictionary[i_Spline].m_EffectCurve.Evaluate(i_SplinePercentage);
        else
            return 0.0f;
    }

    public float GetSplineLength(SplineComputer i_Spline)
    {
        return m_SplinesDictionary[i_Spline].m_Length;
    }

    /// <summary>
    /// The piece length is taken from the first lane only.
    /// </summary>
    public float GetPieceLength()
    {
        return m_SplinesDictionary[m_LaneInfos[0].m_Spline].m_Length;
    }

    public List<Vector3> GetSplineEvaluation(int i_Index) //0 is A -> B / 1 is B -> A
    {
        return GetSplineEvaluation(m_LaneInfos[i_Index].m_Spline);
    }

    public List<Vector3> GetSplineEvaluation(SplineComputer i_Spline)
    {
         return m_SplinesDictionary[i_Spline].m_EstimatedPoints;
    }

    // --------------------

    public class InternalLaneInfo
    {
        public AnimationCurve m_EffectCurve;
        public float m_Length;
        public List<Vector3> m_EstimatedPoints;
    }

    // ==================================
    // SAVE SYSTEM
    public PieceSave GetCircuitSave()
    {
        if(m_Data == null)
        {
            m_Data = new PieceSave();
        }

        return m_Data;
    }

    /// <summary>
    /// Unknown piece names create nothing. Otherwise the new instance is named after the save and
    /// holds the very same PieceSave object, then gets its saved rotation and cell.
    /// </summary>
    public static void CreatePiece(PieceSave i_Data)
    {
        CircuitPieceItem itemFound = DataManager.Instance.m_CircuitPieceData.GetCircuitPiece(i_Data.m_PieceName);
        if (itemFound != null)
        {
            GameObject circuitPieceObject = itemFound.m_Prefab.Instantiate();
            circuitPieceObject.name = i_Data.m_PieceName;

            CircuitPiece circuitPieceCreated = circuitPieceObject.GetComponent<CircuitPiece>();
            circuitPieceCreated.m_Data = i_Data;

            circuitPieceCreated.SetRotation(i_Data.m_Rotation);
            circuitPieceCreated.SetPosition(i_Data.m_Cell);
        }
    }

    // ==================================
}
