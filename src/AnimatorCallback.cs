/*
 * Watches layer 0 of an Animator each frame and sends named messages to this GameObject when
 * configured states start, reach a time fraction, end or are left. Update first ages the tracked
 * states through UpdateStates. It then refreshes or creates records for the current and next
 * states through UpdateStateInfo, and finally matches every event against every tracked record by
 * full path hash. Each record keeps the previous and current normalized time, so ComparePercentage
 * can tell whether a target time was crossed during the last frame instead of needing a frame to
 * land on it exactly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One configured callback: the kind of moment to react to, the state it applies to (compared with
/// the Animator's full path hash) and, for percentage events, the fraction of the clip at which to
/// fire.
/// </summary>
[Serializable]
public struct AnimatorCallbackEvent
{
    public AnimatorCallbackType m_EventType;
    public string m_Method;
    public int m_StateHash;
    [Range(0.0f, 1.0f)]
    public float m_Percentage;

    /// <summary>
    /// Sends the method name with no argument; DontRequireReceiver means a GameObject with no
    /// matching method raises no error.
    /// </summary>
    public void SendMessage(GameObject i_Obj)
    {
        i_Obj.SendMessage(m_Method, SendMessageOptions.DontRequireReceiver);
    }
}

public class AnimatorCallback : MonoBehaviour
{
    /// <summary>
    /// Per-state tracking record; Started and Playing are set by UpdateStateInfo, and Stopped is
    /// set by UpdateStates when a state seen on the previous frame is not confirmed again.
    /// </summary>
    public struct StateInfo
    {
        public enum State
        {
            Started,
            Playing,
            Ended,
            Stopped
        }

        public int m_Hash;
        public State m_State;
        public float m_NormalizedTime;
        /// <summary>
        /// Set to -1 when the state is observed at exactly time 0, so a target of 0 still falls
        /// inside the crossed interval.
        /// </summary>
        public float m_PrevNormalizedTime;
        public bool m_Loop;
    }

    public Animator m_Animator;
    public List<AnimatorCallbackEvent> m_Events = new List<AnimatorCallbackEvent>();
    private AnimatorStateInfo m_CurrentStateInfo;
    private AnimatorStateInfo m_NextStateInfo;
    /// <summary>
    /// Hashes of the current and next states as seen on the previous frame; UpdateStates reads them
    /// before overwriting them with this frame's hashes.
    /// </summary>
    private List<int> m_Hashes = new List<int>();
    /// <summary>
    /// Spare records that UpdateStateInfo takes before allocating a new one.
    /// </summary>
    private List<StateInfo> m_Pool = new List<StateInfo>();
    private List<StateInfo> m_CurrentAnims = new List<StateInfo>();

    private void Update()
    {
        m_CurrentStateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
        m_NextStateInfo = m_Animator.GetNextAnimatorStateInfo(0);

        int lCurrAnimHash = m_CurrentStateInfo.fullPathHash;
        int lNextAnimHash = m_NextStateInfo.fullPathHash;

        // Must run before UpdateStateInfo: it marks last frame's states Stopped, and
        // UpdateStateInfo then switches back to Playing only those still present, leaving departed
        // states Stopped for this frame's ExitState and EndAnim checks.
        UpdateStates(lCurrAnimHash, lNextAnimHash);

        UpdateStateInfo(m_CurrentStateInfo);
        UpdateStateInfo(m_NextStateInfo);

        // Every event is checked against every tracked record, so an event fires once for each
        // matching record, and an event whose hash matches no tracked state never fires.
        for (int i = 0; i < m_Events.Count; i++)
        {
            AnimatorCallbackEvent lCurrEvent = m_Events[i];
            for (int j = 0; j < m_CurrentAnims.Count; j++)
            {
                StateInfo lCurrInfo = m_CurrentAnims[j];

                if (lCurrEvent.m_StateHash == lCurrInfo.m_Hash)
                {
                    switch (lCurrEvent.m_EventType)
                    {
                        case AnimatorCallbackType.Percentage:
                            if (ComparePercentage(lCurrEvent.m_Percentage, lCurrInfo))
                            {
                                lCurrEvent.SendMessage(gameObject);
                            }
                            break;
                        case AnimatorCallbackType.StartAnim:
                            // A target of 0 is hit on the frame the state is seen at time 0
                            // (previous time -1), or on the first frame a new record moves past 0,
                            // since its stored time starts at 0.
                            if (ComparePercentage(0, lCurrInfo))
                            {
                                lCurrEvent.SendMessage(gameObject);
                            }
                            break;
                        case AnimatorCallbackType.EndAnim:
                            // Fires when time 1, or its looped equivalent, is crossed, or on the
                            // frame a state leaves the Animator, so a clip interrupted midway
                            // still reports an end.
                            if (ComparePercentage(1, lCurrInfo) ||   //Get last anim frame
                                lCurrInfo.m_State == StateInfo.State.Stopped || //If stops in the middle of ia a loop
                                lCurrInfo.m_State == StateInfo.State.Ended) //If it ends normaly
                            {
                                lCurrEvent.SendMessage(gameObject);
                            }
                            break;
                        case AnimatorCallbackType.EnterState:
                            // Started is only set on the frame a record is created, so this fires
                            // once per entry into the state.
                            if (lCurrInfo.m_State == StateInfo.State.Started)
                            {
                                lCurrEvent.SendMessage(gameObject);
                            }
                            break;
                        case AnimatorCallbackType.ExitState:
                            if (lCurrInfo.m_State == StateInfo.State.Stopped)
                            {
                                lCurrEvent.SendMessage(gameObject);
                            }
                            break;
                    }
                }

                m_CurrentAnims[j] = lCurrInfo;
            }

            m_Events[i] = lCurrEvent;
        }
    }

    /// <summary>
    /// Removes records already reported as finished on the previous frame, marks the remaining ones
    /// that were present last frame as Stopped, then stores this frame's non-zero hashes for the
    /// next call. A hash of 0 is treated as no state, as for the next state when no transition is
    /// running.
    /// </summary>
    private void UpdateStates(int i_CurrentHash, int i_NextHash)
    {
        // Cleaning stopped states
        for (int i = m_CurrentAnims.Count - 1; i >= 0; --i)
        {
            // Iterating backwards keeps indices valid while removing; a record marked Stopped last
            // frame and not reclaimed by UpdateStateInfo is dropped here, one frame after its exit
            // callbacks had their chance.
            if(m_CurrentAnims[i].m_State == StateInfo.State.Stopped ||
                m_CurrentAnims[i].m_State == StateInfo.State.Ended)
            {
                m_CurrentAnims.RemoveAt(i);
            }
            else if (m_Hashes.Contains(m_CurrentAnims[i].m_Hash))
            {
                // StateInfo is a struct, so the modified copy must be written back for the change
                // to stick.
                StateInfo sI = m_CurrentAnims[i];
                sI.m_State = StateInfo.State.Stopped;
                m_CurrentAnims[i] = sI;
            }
        }

        m_Hashes.Clear();

        if (i_CurrentHash != 0)
        {
            m_Hashes.Add(i_CurrentHash);
        }
        if (i_NextHash != 0)
        {
            m_Hashes.Add(i_NextHash);
        }
    }

    /// <summary>
    /// Finds the record for this state's hash, or creates one in the Started state; an existing
    /// record becomes Playing. It then moves the current time into the previous slot and stores the
    /// new time, giving ComparePercentage the interval covered since the last frame.
    /// </summary>
    private void UpdateStateInfo(AnimatorStateInfo i_Info)
    {
        int lIndex = -1;
        StateInfo lInfo = new StateInfo();
        
        if (i_Info.fullPathHash != 0)
        {
            // Checking of the state is already started
            for (int i = 0; i < m_CurrentAnims.Count; i++)
            {
                if (m_CurrentAnims[i].m_Hash == i_Info.fullPathHash)
                {
                    lInfo = m_CurrentAnims[i];
                    lIndex = i;
                    break;
                }
            }

            if (lIndex == -1)
            {
                if(m_Pool.Count > 0)
                {
                    lInfo = m_Pool[0];
                    m_Pool.RemoveAt(0);
                }
                else
                {
                    lInfo = new StateInfo();
                }

                lInfo.m_Hash = i_Info.fullPathHash;
                lInfo.m_State = StateInfo.State.Started;
                m_CurrentAnims.Add(lInfo);
                lIndex = m_CurrentAnims.Count - 1;
            }
            else
            {
                lInfo.m_State = StateInfo.State.Playing;
            }

            // A time of exactly 0 resets the interval to -1..0 so that a target of 0 fires even
            // though no time has passed.
            if (i_Info.normalizedTime == 0)
            {
                lInfo.m_PrevNormalizedTime = -1;
                lInfo.m_NormalizedTime = 0;
            }
            else
            {
                lInfo.m_PrevNormalizedTime = lInfo.m_NormalizedTime;
                lInfo.m_NormalizedTime = i_Info.normalizedTime;
            }

            lInfo.m_Loop = i_Info.loop;

            m_CurrentAnims[lIndex] = lInfo;
        }
    }

    /// <summary>
    /// True when the target lies between the previous and current times, inclusive at either end
    /// but never when both ends are equal, so a frame landing exactly on the target still reports
    /// it.
    /// </summary>
    private bool ComparePercentage(float i_Percentage, StateInfo i_Info)
    {
        float lCurrentPer = i_Percentage;
        // For looping states the normalized time keeps growing past 1, so the target is moved into
        // the current loop: targets that round to 1 or more add the previous time's whole part,
        // others the current time's. Example: target 1 over times 2.95 to 3.05 becomes 3.0 and
        // fires; target 0 over the same frame also becomes 3.0; target 0.3 over 2.2 to 2.4 becomes
        // 2.3.
        if(i_Info.m_Loop && i_Info.m_PrevNormalizedTime > 0)
        {
            if(Mathf.Round(i_Percentage) >= 1)
            {
                lCurrentPer += Mathf.Floor(i_Info.m_PrevNormalizedTime);
            }
            else
            {
                lCurrentPer += Mathf.Floor(i_Info.m_NormalizedTime);
            }
        }
        return (lCurrentPer <= i_Info.m_NormalizedTime && lCurrentPer > i_Info.m_PrevNormalizedTime) || (lCurrentPer < i_Info.m_NormalizedTime && lCurrentPer >= i_Info.m_PrevNormalizedTime);
    }

}
