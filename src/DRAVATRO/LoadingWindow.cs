/*
 * Runs a queue of coroutine steps while the loading window is shown: custom operations, a scene
 * switch through an intermediate scene with asset bundle swaps, a minimum display time, opening a
 * follow-up window and a callback. Callers set the static fields before the window opens, and
 * Start turns them into an ordered list. WindowIdle runs the first step to completion before
 * starting the next, and the window closes itself once the list is empty unless told to stay open.
 * Closing reports the target game state to Gameflow and invokes m_CloseCallback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Assertions;
using UnityEngine.Assertions.Comparers;
using UnityEngine.SceneManagement;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.Assetbundles;

namespace DRAVATRO
{
    public sealed class LoadingWindow : BaseWindow
    {
        public delegate IEnumerator LoadingOperation();

        /// <summary>
        /// Per-load requests read by Start and the steps; LoadNextScene, LoadNextWindow and
        /// LoadingCallback reset the scene, window and callback requests after use, so a later
        /// loading window does not repeat them.
        /// </summary>
        public static WindowID.ID m_NextWindow = WindowID.ID.None;
        public static SceneID.ID m_NextScene = SceneID.ID.None;
        public static Gameflow.GameState m_NextState = Gameflow.GameState.None;
        public static System.Action m_Callback = null;
        public static bool m_AddWindowBefore = false;
        public static bool m_WindowStayOpenWhenDone = false;

        /// <summary>
        /// The static operations are not cleared here, so they run in every loading window, whereas
        /// m_LoadingOperations is cleared once Start has queued it.
        /// </summary>
        public static LoadingOperation m_StaticLoadingOperations;
        public static LoadingOperation m_LoadingOperations;
        public static System.Action m_CloseCallback;

        [SerializeField, Header("Loading Window")]
        private float m_MinimumDisplayTime = 2.0f;
        private LinkedList<LoadingOperation> m_OperationsToExcecute = new LinkedList<LoadingOperation>();
        private float m_Timer = 0.0f;
        public TextMeshProUGUI m_LoadingLabel;
        private bool m_IsWaitingStep = false;

        public static List<string> m_OldAssetbundleList = new List<string>();

        private void Start()
        {
            m_LoadingLabel.text = LocalizationManager.Instance.GetString(LocID.id_LoadingWindow_Loading);
            m_Timer = 0.0f;
            if (m_StaticLoadingOperations != null)
            {
                // GetInvocationList splits a multicast delegate so each subscribed operation
                // becomes its own step, run in subscription order; invoking the delegate directly
                // would return only the last coroutine.
                Delegate[] delegates = m_StaticLoadingOperations.GetInvocationList();
                for (int i = 0; i < delegates.Length; ++i)
                {
                    m_OperationsToExcecute.AddLast((LoadingOperation)delegates[i]);
                }
            }
            if (m_LoadingOperations != null)
            {
                Delegate[] delegates = m_LoadingOperations.GetInvocationList();
                for (int i = 0; i < delegates.Length; ++i)
                {
                    m_OperationsToExcecute.AddLast((LoadingOperation)delegates[i]);
                }
                m_LoadingOperations = null;
            }

            // if we have some stuff to load, empty the scene first
            if (m_NextScene != SceneID.ID.None)
            {
                m_OperationsToExcecute.AddFirst(new LoadingOperation(LoadEmptyLevel));
                m_OperationsToExcecute.AddLast(new LoadingOperation(LoadNextScene));
            }

            m_OperationsToExcecute.AddLast(new LoadingOperation(WaitForEndOfMinimumTimer));

            if (m_NextWindow != WindowID.ID.None)
            {
                if (m_AddWindowBefore)
                {
                    m_OperationsToExcecute.AddFirst(new LoadingOperation(LoadNextWindow));
                }
                else
                {
                    m_OperationsToExcecute.AddLast(new LoadingOperation(LoadNextWindow));
                }
            }

            if (m_Callback != null)
            {
                m_OperationsToExcecute.AddLast(new LoadingOperation(LoadingCallback));
            }

            m_IsWaitingStep = false;

            // Paired with FinishLoading in WindowClosed, both only when a target state was given.
            if (m_NextState != Gameflow.GameState.None)
            {
                Gameflow.Instance.StartLoading();
            }

            AudioManager.Instance.m_GeneralAudioHandler.Play(AudioID_Global.ui_scene_transition, null);
        }

        protected override void WindowIdle()
        {
            // The timer keeps counting while steps run, which WaitForEndOfMinimumTimer relies on.
            m_Timer += Time.deltaTime;

            // Only one step runs at a time; PerformNextStep sets and clears this flag around each
            // step.
            if (m_IsWaitingStep)
            {
                return;
            }

            // if we didn't finish yet (or we havn't start once)
            if (m_OperationsToExcecute.Count > 0)
            {
                StartCoroutine(this.PerformNextStep());
            }
            // else we will close if we want
            else if (!m_WindowStayOpenWhenDone)
            {
                Close(false);
            }
        }

        /// <summary>
        /// Clearing the stay-open flag means the next loading window closes on its own unless the
        /// caller sets it again; m_CloseCallback is not cleared, so it runs on later closes too.
        /// </summary>
        protected override void WindowClosed()
        {
            m_WindowStayOpenWhenDone = false;
            FinishLoading();
            if (m_CloseCallback != null)
            {
                m_CloseCallback();
            }
        }

        private IEnumerator PerformNextStep()
        {
            m_IsWaitingStep = true;
            // The step is removed only after its coroutine finishes; meanwhile WindowIdle still
            // sees a non-empty queue, and the flag stops it from starting the same step again.
            yield return StartCoroutine(m_OperationsToExcecute.First.Value());
            m_OperationsToExcecute.RemoveFirst();
            m_IsWaitingStep = false;
        }

        private IEnumerator LoadEmptyLevel()
        {
            // Loading the Navigation scene in Single mode unloads the current scene before the
            // target scene's bundles are swapped.
            yield return SceneManager.LoadSceneAsync(SceneID.ID.Navigation.ToString(), LoadSceneMode.Single);
        }

        private IEnumerator LoadNextScene()
        {
            string lSceneName = m_NextScene.ToString();

            List<string> lAllAssets = null;

            // The bundle list for a scene is a Resources asset named after the scene; without one
            // no bundles are loaded and the stored list becomes null.
            AssetbundleForScene lAssetbundles = Resources.Load<AssetbundleForScene>("AssetbundleForScene/" + lSceneName);

            if(lAssetbundles != null)
            {
                lAllAssets = lAssetbundles.GetAllAssetbundleNames();

                for(int i=0;i<lAllAssets.Count;i++)
                {
                    yield return AssetbundleManager.Instance.LoadAssetBundle(lAllAssets[i]);
                }
            }

            // The previous scene's bundles are unloaded only after the new ones are loaded, then
            // the new list is kept for the next switch.
            if (m_OldAssetbundleList != null && m_OldAssetbundleList.Count > 0)
            {
                for (int i = 0; i < m_OldAssetbundleList.Count; i++)
                {
                    yield return AssetbundleManager.Instance.UnLoadAssetBundle(m_OldAssetbundleList[i], true);
                }
            }

            m_OldAssetbundleList = lAllAssets;

            yield return SceneManager.LoadSceneAsync(lSceneName, LoadSceneMode.Single);
            m_NextScene = SceneID.ID.None;
        }

        private IEnumerator LoadNextWindow()
        {
            WindowManager.Instance.AddWindow(m_NextWindow);
            m_NextWindow = WindowID.ID.None;
            m_AddWindowBefore = false;
            yield break;
        }

        private IEnumerator LoadingCallback()
        {
            if (m_Callback != null)
            {
                m_Callback();
                m_Callback = null;
            }

            yield break;
        }

        public void FinishLoading()
        {
            if (m_NextState != Gameflow.GameState.None)
            {
                Gameflow.Instance.FinishLoading(m_NextState);
            }
        }

        private IEnumerator WaitForEndOfMinimumTimer()
        {
            // Waits only for the remainder: with the default 2 seconds and 0.5 already counted it
            // waits 1.5 seconds, and past 2 seconds it returns at once.
            float lTimeToWait = m_MinimumDisplayTime - m_Timer;

            if (lTimeToWait > 0)
            {
                yield return new WaitForSeconds(lTimeToWait);
            }
        }
    }
}
