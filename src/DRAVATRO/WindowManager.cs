/*
 * Opens, orders and closes UI windows under one canvas kept across scene loads. AddWindow looks a
 * window ID up in the WindowInfos table, instantiates the prefab, records it in m_WindowsList and
 * passes an optional loaded callback along through a string key. Whenever a window is added or its
 * layer changes, UpdateLayers re-sorts the list by layer then creation time and rewrites sibling
 * order and depth, so list order is also draw order. Lookups by ID search from the end of that
 * list, and the Escape key offers a back action to windows from the top down.
 */
using System;
using System.Collections.Generic;
using DRAVATRO.Window;
using UnityEngine;

namespace DRAVATRO
{
    public class WindowManager : Singleton<WindowManager>
    {
        private bool m_DisableBackButton = false;
        /// <summary>
        /// Counter appended to each load key so keys stay unique even for the same ID and layer;
        /// Dictionary.Add would throw on a repeated key.
        /// </summary>
        private int m_NbWindows;

        //Window Transform
        private Transform m_WindowRoot;

        public Camera UICamera
        {
            get
            {
                return m_CameraUI;
            }
        }

        public Canvas RootCanvas
        {
            get
            {
                return m_RootCanvas;
            }
        }

        //Loaded Ressources
        private WindowInfos m_WindowInfos;

        //camera
        private Camera m_CameraUI;
        private Canvas m_RootCanvas;

        //window list
        private List<WindowInfo> m_WindowsList = new List<WindowInfo>();
        
        //window loaded callback
        private Dictionary<string, Action> m_LoadedCallbacks = new Dictionary<string, Action>();

        /// <summary>
        /// Loads the ID table and creates the root canvas from the Windows prefab, kept across
        /// scene loads; if that prefab is missing, the root, canvas and camera stay null.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            m_WindowInfos = Resources.Load<WindowInfos>("Windows/WindowInfos");
            GameObject lWindowCanvasRef = Resources.Load<GameObject>("Windows");
            if (lWindowCanvasRef != null)
            {
                GameObject lWindowRoot = Instantiate(lWindowCanvasRef);
                lWindowRoot.name = lWindowCanvasRef.name;

                DontDestroyOnLoad(lWindowRoot);

                m_WindowRoot = lWindowRoot.GetComponent<RectTransform>();
                m_RootCanvas = m_WindowRoot.GetComponent<Canvas>();
                m_CameraUI = m_RootCanvas.worldCamera;
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
            // Windows are asked from the top of the sorted list downwards, and the first that
            // returns true consumes the press.
            if (Input.GetKeyDown(KeyCode.Escape) && m_DisableBackButton == false)
            {
                for (int i = m_WindowsList.Count - 1; i >= 0; --i)
                {
                    if (m_WindowsList[i].m_Window.OnBackButton())
                    {
                        break;
                    }
                }
            }
        }

        public void AddWindow(WindowID.ID i_ID, Action i_WindowLoaded = null)
        {
            AddWindow(i_ID, -1, i_WindowLoaded);
        }

        /// <summary>
        /// The load key encodes ID, layer and counter, for example 3;-1;7, and GetResourceCallback
        /// parses the first two back out. A layer of -1 means the window's own GetLayer value is
        /// used.
        /// </summary>
        public void AddWindow(WindowID.ID i_ID, int i_Layer, Action i_WindowLoaded = null)
        {
            m_DisableBackButton = true;
            var lLoadID = (int)i_ID + ";" + i_Layer + ";" + (m_NbWindows++).ToString();

            if (i_WindowLoaded != null)
            {
                m_LoadedCallbacks.Add(lLoadID, i_WindowLoaded);
            }

            // GetResourceCallback runs within this call with the returned object, so a non-null
            // resource is instantiated and its callback run before AddWindow returns.
            GetResourceCallback(lLoadID, m_WindowInfos.GetWindow(i_ID));
        }

        public void RemoveWindow(BaseWindow i_Window)
        {
            RemoveWindowInternal(GetWindowInfo(i_Window));
        }

        public void RemoveWindow(WindowID.ID i_ID)
        {
            RemoveWindowInternal(GetWindowInfo(i_ID));
        }

        public void RemoveWindows(WindowID.ID i_ID)
        {
            RemoveWindowsInternal(GetWindowInfos(i_ID));
        }

        /// <summary>
        /// Drops the last list entry for this instance, if any, then asks Unity to unload assets no
        /// longer referenced.
        /// </summary>
        public void FinalizeRemoveWindow(BaseWindow i_Window)
        {
            for (int i = m_WindowsList.Count - 1; i >= 0; --i)
            {
                if (m_WindowsList[i].m_Window == i_Window)
                {
                    m_WindowsList.RemoveAt(i);
                    break;
                }
            }

            Resources.UnloadUnusedAssets();
        }

        public BaseWindow GetWindow(WindowID.ID i_ID)
        {
            var lInfo = GetWindowInfo(i_ID);

            return lInfo != null ? lInfo.m_Window : null;
        }

        public BaseWindow[] GetWindows(WindowID.ID i_ID)
        {
            return GetWindowsInternal(i_ID);
        }

        public BaseWindow[] GetAllWindows()
        {
            // Snapshot in current sorted order, bottom window first.
            BaseWindow[] lArray = new BaseWindow[m_WindowsList.Count];

            for (int i = 0; i < m_WindowsList.Count; ++i)
            {
                lArray[i] = m_WindowsList[i].m_Window;
            }

            return lArray;
        }

        public WindowID.ID[] GetAllWindowIDs()
        {
            WindowID.ID[] lArray = new WindowID.ID[m_WindowsList.Count];

            for (int i = 0; i < m_WindowsList.Count; ++i)
            {
                lArray[i] = m_WindowsList[i].m_ID;
            }

            return lArray;
        }

        public void SetLayer(BaseWindow i_Window, int i_Layer)
        {
            SetLayerInternal(GetWindowInfo(i_Window), i_Layer);
        }

        public void SetLayer(WindowID.ID i_ID, int i_Layer)
        {
            SetLayerInternal(GetWindowInfo(i_ID), i_Layer);
        }

        /// <summary>
        /// True if any open window has any of the given IDs; with no IDs it returns false.
        /// </summary>
        public bool WindowOpen(params WindowID.ID[] i_IDs)
        {
            foreach (var window in m_WindowsList)
            {
                for (int i = 0; i < i_IDs.Length; ++i)
                {
                    if (window.m_ID == i_IDs[i])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void SetLayerInternal(WindowInfo i_Info, int i_Layer)
        {
            // Changing the layer re-sorts at once, which can move the window among its siblings
            // and change its depth.
            i_Info.m_Layer = i_Layer;

            UpdateLayers();
        }

        private BaseWindow[] GetWindowsInternal(WindowID.ID i_ID)
        {
            var lInfos = GetWindowInfos(i_ID);
            var lArray = new BaseWindow[lInfos.Count];

            for (int i = 0; i < lInfos.Count; ++i)
            {
                lArray[i] = lInfos[i].m_Window;
            }

            return lArray;
        }

        /// <summary>
        /// Closes the window and removes its record; a null record, as returned for an unknown
        /// window or ID, is ignored.
        /// </summary>
        private void RemoveWindowInternal(WindowInfo i_Info)
        {
            if (i_Info != null)
            {
                i_Info.m_Window.Close(false);
                m_WindowsList.Remove(i_Info);
            }
        }

        private void RemoveWindowsInternal(List<WindowInfo> i_Infos)
        {
            for (int i = i_Infos.Count - 1; i >= 0; --i)
            {
                i_Infos[i].m_Window.Close(false);
                m_WindowsList.Remove(i_Infos[i]);
            }
        }

        private WindowInfo GetWindowInfo(BaseWindow i_Window)
        {
            for (int i = m_WindowsList.Count - 1; i >= 0; --i)
            {
                if (m_WindowsList[i].m_Window == i_Window)
                {
                    return m_WindowsList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Searches from the end, so among windows sharing an ID the one last in sort order,
        /// meaning highest layer or newest, is returned.
        /// </summary>
        private WindowInfo GetWindowInfo(WindowID.ID i_ID)
        {
            for (int i = m_WindowsList.Count - 1; i >= 0; --i)
            {
                if (m_WindowsList[i].m_ID == i_ID)
                {
                    return m_WindowsList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Matches are collected from the end of the list, so the result is in reverse draw order.
        /// </summary>
        private List<WindowInfo> GetWindowInfos(WindowID.ID i_ID)
        {
            List<WindowInfo> lInfos = new List<WindowInfo>();

            for (int i = m_WindowsList.Count - 1; i >= 0; --i)
            {
                if (m_WindowsList[i].m_ID == i_ID)
                {
                    lInfos.Add(m_WindowsList[i]);
                }
            }

            return lInfos;
        }

        /// <summary>
        /// Re-enables the back button that AddWindow disabled. If the resource is null, no window
        /// is created and the stored callback is not invoked.
        /// </summary>
        private void GetResourceCallback(string i_LoadID, UnityEngine.Object i_Ressource)
        {
            m_DisableBackButton = false;
            string[] lSplitID = i_LoadID.Split(';');
            int lID = int.Parse(lSplitID[0]);
            int lLayerParam = int.Parse(lSplitID[1]);

            //create the window
            if (i_Ressource != null)
            {
                // The resource must be a GameObject prefab; the cast throws otherwise.
                GameObject lObj = (GameObject)Instantiate(i_Ressource);
                lObj.name = i_Ressource.name;
                SetupWindow(lObj, (WindowID.ID)lID, lLayerParam);

                if (m_LoadedCallbacks.ContainsKey(i_LoadID))
                {
                    m_LoadedCallbacks[i_LoadID]();
                    m_LoadedCallbacks.Remove(i_LoadID);
                }
            }
        }

        private void SetupWindow(GameObject i_Obj, WindowID.ID i_ID, int i_Layer)
        {
            WindowInfo lWindowInfo = new WindowInfo();
            lWindowInfo.m_Window = i_Obj.GetComponent<BaseWindow>();
            lWindowInfo.m_Transform = i_Obj.GetComponent<RectTransform>();
            lWindowInfo.m_ID = i_ID;
            lWindowInfo.m_Layer = (i_Layer == -1) ? lWindowInfo.m_Window.GetLayer() : i_Layer;
            lWindowInfo.m_TimeCreated = Time.realtimeSinceStartup;
            {
                // Depth size is the largest local z of the window or any descendant, found by a
                // breadth-first walk; it starts at 0, so negative offsets count as 0, and each z
                // is local to its own parent rather than summed down the hierarchy.
                float lSize = 0.0f;
                List<Transform> lChildTransfroms = new List<Transform>();

                lChildTransfroms.Add(i_Obj.transform);

                while (lChildTransfroms.Count > 0)
                {
                    if (lChildTransfroms[0].localPosition.z > lSize)
                    {
                        lSize = lChildTransfroms[0].localPosition.z;
                    }

                    for (int i = 0; i < lChildTransfroms[0].childCount; ++i)
                    {
                        lChildTransfroms.Add(lChildTransfroms[0].GetChild(i));
                    }

                    lChildTransfroms.RemoveAt(0);
                }

                lWindowInfo.m_Size = lSize;
            }

            m_WindowsList.Add(lWindowInfo);

            //window setup
            lWindowInfo.m_Transform.SetParent(m_WindowRoot);
            lWindowInfo.m_Transform.anchoredPosition = Vector2.zero;
            lWindowInfo.m_Transform.sizeDelta = Vector2.zero;
            lWindowInfo.m_Transform.localScale = Vector3.one;

            UpdateLayers();
        }

        /// <summary>
        /// The sorted index becomes the sibling index, so later entries draw over earlier ones.
        /// Each window is then placed at a z equal to the summed sizes of the windows sorted after
        /// it: sizes 10, 5 and 0 give z values of 5, 0 and 0.
        /// </summary>
        private void UpdateLayers()
        {
            m_WindowsList.Sort(SortWindows);

            float lCurrentPos = 0.0f;

            for (int i = 0; i < m_WindowsList.Count; ++i)
            {
                m_WindowsList[i].m_Transform.SetSiblingIndex(i);
                lCurrentPos += m_WindowsList[i].m_Size;
            }

            for (int i = 0; i < m_WindowsList.Count; ++i)
            {
                lCurrentPos -= m_WindowsList[i].m_Size;
                m_WindowsList[i].m_Transform.localPosition = new Vector3(0.0f, 0.0f, lCurrentPos);
            }
        }

        /// <summary>
        /// Orders by layer ascending, then by creation time; Math.Sign turns the float time
        /// difference into -1, 0 or 1, since truncating it to int would treat gaps under a second
        /// as equal.
        /// </summary>
        private int SortWindows(WindowInfo i_A, WindowInfo i_B)
        {
            int lLayerDif = i_A.m_Layer - i_B.m_Layer;

            if (lLayerDif != 0)
            {
                return lLayerDif;
            }

            return Math.Sign(i_A.m_TimeCreated - i_B.m_TimeCreated);
        }
    }
}
