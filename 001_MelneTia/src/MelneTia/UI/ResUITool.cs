/*
 * Builds the app's single UI root on first use and offers two static helpers. Reading Instance
 * runs InitRoot when the instance is null. InitRoot makes a screen-space-camera canvas with its
 * own orthographic UI camera and a width-matched 750x1334 scaler. Under it go three full-size
 * child objects (normal, fixed, popup) and a fresh EventSystem. GetScreenType sorts the screen's
 * aspect ratio into a numeric type, and SetGifFromUrlCoroutine downloads a GIF and passes its
 * first frame to a callback. The UIChangePhone part finds its buttons and input fields by path in
 * Awake and wires their clicks.
 */
using MelneTia.UI;
using R_Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using UniGif;
using UnityEngine;
using UnityEngine.UI;


namespace MelneTia.UI
{
    /// <summary>
    /// 注意层级变动 Fixed:UI固定层（如 顶部栏）;Normal:UI正常弹窗（如 swap ner）;Popup：UI弹窗层（致命性弹窗 如被踢下线的通知等）
    /// </summary>
    public class TTUIRoot : MonoBehaviour
    {
        /// <summary>
        /// Set only by InitRoot and cleared by OnDestroy, so the next Instance read after the root
        /// is destroyed builds a whole new hierarchy.
        /// </summary>
        private static TTUIRoot m_Instance = null;

        /// <summary>
        /// The scene is never searched for an existing TTUIRoot: a null field always leads InitRoot
        /// to create a new GameObject.
        /// </summary>
        public static TTUIRoot Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    InitRoot();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// 最外层节点 
        /// </summary> 
        public Transform root;
        /// <summary>
        /// 固定层 
        /// </summary>
        public Transform fixedRoot;
        /// <summary>
        /// 普通层
        /// </summary>
        public Transform normalRoot;
        /// <summary>
        /// 弹窗层（如公告 dialog）
        /// </summary>
        public Transform popupRoot;

        /// <summary>
        /// Filled by InitRoot with the camera it creates; that camera is also the canvas's
        /// worldCamera.
        /// </summary>
        public Camera uiCamera;

        //-----------gifInfo---------------------
        private List<GifTexture> m_gifTextureList = null;
 
        [SerializeField]
        private FilterMode m_filterMode = FilterMode.Point;
        [SerializeField]
        private TextureWrapMode m_wrapMode = TextureWrapMode.Clamp;
        [SerializeField]
        private bool m_outputDebugLog = false;
        //-----------gifInfo---------------------

        //初始化ui_root
        static void InitRoot()
        {
            Debuger.Log("+++++++++++++++++>>>>>>>>>>>>>>>>>>初始化......... UIRoot UIRoot UIRoot");

            GameObject UIRootGo = new GameObject("UIRoot");
            //layer 为ui 层级
            UIRootGo.layer = LayerMask.NameToLayer("UI");

            // The instance is stored before the rest of the setup so that later steps can fill its
            // root and layer fields.
            m_Instance = UIRootGo.AddComponent<TTUIRoot>();
            // Adding a RectTransform replaces the GameObject's plain Transform, which a Canvas
            // needs.
            UIRootGo.AddComponent<RectTransform>();
            Canvas canvas = UIRootGo.AddComponent<Canvas>();
            // Screen Space - Camera mode draws through canvas.worldCamera, which is set once the
            // UI camera below exists.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.pixelPerfect = true;
            UIRootGo.AddComponent<GraphicRaycaster>();
            m_Instance.root = UIRootGo.transform;

            GameObject cameraObj = new GameObject("UICamera");
            cameraObj.layer = LayerMask.NameToLayer("UI");
            cameraObj.transform.parent = UIRootGo.transform;
            cameraObj.transform.localPosition = new Vector3(0, 0, -100);

            Camera uiCamera = cameraObj.AddComponent<Camera>();
            uiCamera.clearFlags = CameraClearFlags.Depth;
            uiCamera.orthographic = true;
            uiCamera.farClipPlane = 200;

            canvas.worldCamera = uiCamera;
            // Bit 5 is Unity's built-in UI layer, so this camera renders only objects on that
            // layer, the same layer every object here is given.
            uiCamera.cullingMask = 1 << 5;//set ui layers

            uiCamera.nearClipPlane = -50;
            uiCamera.farClipPlane = 50;
            // A depth of 1 makes this camera render after cameras with lower depth, and the Depth
            // clear flag keeps their image, so the UI draws on top of the scene.
            uiCamera.depth = 1;
            m_Instance.uiCamera = uiCamera;

            cameraObj.AddComponent<AudioListener>();
            cameraObj.AddComponent<GUILayer>();

            CanvasScaler canvasScaler = UIRootGo.AddComponent<CanvasScaler>();
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;

            //750, 1334
            canvasScaler.referenceResolution = new Vector2(750, 1334);
            canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            // A match value of 0 scales by width alone: a 1080-pixel-wide screen gives 1080 / 750
            // = 1.44 at any height.
            canvasScaler.matchWidthOrHeight = 0;

            //正常层 0
            GameObject normalRootGo = CreateSubCanvasForRoot(UIRootGo.transform, 0);
            normalRootGo.name = "NormalRoot";
            m_Instance.normalRoot = normalRootGo.transform;
            // Reparenting with transform.parent keeps the world scale, which can leave an odd
            // local scale under the scaled root; this resets it to one.
            m_Instance.normalRoot.transform.localScale = Vector3.one;

            //固定层 250（背景,label语言表的上层） 
            GameObject fixedRootGo = CreateSubCanvasForRoot(UIRootGo.transform, 250);
            fixedRootGo.name = "FixedRoot";
            m_Instance.fixedRoot = fixedRootGo.transform;
            m_Instance.fixedRoot.transform.localScale = Vector3.one;

            //弹出层 500（dialog层 ） 
            GameObject popupRootGo = CreateSubCanvasForRoot(UIRootGo.transform, 500);
            popupRootGo.name = "PopupRoot";
            m_Instance.popupRoot = popupRootGo.transform;
            m_Instance.popupRoot.transform.localScale = Vector3.one;

            // 清空场景中的eventsystem
            GameObject eventSystemGo = GameObject.Find("EventSystem");
            // GameObject.Find returns only an active object with this exact name. DestroyImmediate
            // removes it at once, so the scene never holds two EventSystems.
            if (eventSystemGo != null)
            {
                GameObject.DestroyImmediate(eventSystemGo);
            }

            GameObject eventSystemGoNew = new GameObject("EventSystem");
            eventSystemGoNew.layer = LayerMask.NameToLayer("UI");
            // Parented to the root so that it is destroyed along with the UI hierarchy.
            eventSystemGoNew.transform.SetParent(UIRootGo.transform);
            eventSystemGoNew.AddComponent<UnityEngine.EventSystems.EventSystem>();
            eventSystemGoNew.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
        }

        /// <summary>
        /// Creates a child that fills its parent. Each inset call with inset 0 and size 0 leaves
        /// sizeDelta and anchoredPosition at 0. Anchors are then set to (0,0) and (1,1), so the
        /// rect matches the parent's edges exactly.
        /// </summary>
        static GameObject CreateSubCanvasForRoot(Transform root, int sort)
        {
            GameObject rootGo = new GameObject("canvas");
            rootGo.transform.parent = root;
            rootGo.layer = LayerMask.NameToLayer("UI");
            RectTransform rt = rootGo.AddComponent<RectTransform>();
            rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, 0);
            rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;

            return rootGo;
        }

        /// <summary>
        /// Lets Instance rebuild the root after the GameObject is destroyed, such as on a scene
        /// unload.
        /// </summary>
        private void OnDestroy()
        {
            m_Instance = null;
        }

        /// <summary>
        /// 判定屏幕类型：
        /// 1.全面屏：
        /// 2.普通屏幕：
        /// </summary>
        /// <returns>0年代铜器时代机型，1非全面屏，2全面屏，3异型屏</returns>
        public static int GetScreenType()
        {
            // Screen sizes are read into floats so the ratio below is not integer division, which
            // would give 0.
            float width = Screen.width;
            float height = Screen.height;

            // The ratio is the short side divided by the long side, in portrait or landscape. For
            // example, 1080x2340 gives 0.46, which returns 2, and 1080x1920 gives 0.5625, which
            // returns 1.
            float screen_ratio = Math.Min(width, height) / Math.Max(width, height);

            if (screen_ratio <= 0.47f)
            {
                return 2;
            }

            // Ratios in (0.47, 0.51] return 3; for example, 1080x2160 gives 0.5.
            if (screen_ratio <= 0.51f)
            {
                return 3;
            }

            if (screen_ratio <= 0.6f)
            {
                return 1;
            }

            // A ratio above 0.6 returns 0.
            if (screen_ratio <= 0.8f)
            {
                return 0;
            }

            return 0;
        }

        //渲染页面
        public IEnumerator SetGifFromUrlCoroutine(string url, Action<Texture2D> doneCall)
        {
            Debug.Log("请求gif:" + url);

            using (WWW www = new WWW(url))
            {
                yield return www;

                GifTexture.DecodeFromGifAsThread(www.bytes, (gifTexList, loopCount, width, height) =>
                {
                    if (gifTexList != null)
                    {
                        Debuger.Log("解析出来了 gif gifTexList》》》" + gifTexList.Count);
                        if (gifTexList[0].m_texture2d != null && doneCall != null)
                        {
                            doneCall(gifTexList[0].m_texture2d);
                        }
                        else
                        {
                            Debuger.Log("m_gifTextureList[0].m_texture2d is null nul");
                        }
                    }

                });
            }
        }

    }
}

public partial class UIChangePhone : TTUIPage
{
    private Button concelBtn;
    private Button sureBtn;
    private Button GetAuthCodeBtn;

    private InputField InputFieldNum;
    private InputField InputFieldAuthCode;

    /// <summary>
    /// The base constructor receives the page's layer, mode, collider and move settings. uiPath is
    /// the prefab name set for this page.
    /// </summary>
    public UIChangePhone() : base(MelneTia.UI.UIType.Fixed, MelneTia.UI.UIMode.DoNothing, MelneTia.UI.UICollider.Normal, MelneTia.UI.UIMove.RightToLeft)
    {
        uiPath = "Set.UIChangePhone.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        InitComponent();
    }


    /// <summary>
    /// The paths are relative to the page's GameObject. The as casts give null when the found
    /// object is not of that type, and the AddListener call after it would then throw.
    /// </summary>
    void InitComponent()
    {
        sureBtn = GetComponeent("Button", "Bg/BtnSure") as Button;
        sureBtn.onClick.AddListener(OnClickSureBtn);

        GetAuthCodeBtn = GetComponeent("Button", "Bg/InputFieldAuthCode/BtnGetAuthCode") as Button;
        GetAuthCodeBtn.onClick.AddListener(OnGetAuthCodeBtn);

        concelBtn = GetComponeent("Button", "Bg/TopPanel/BtnBack") as Button;
        // The back button calls Hide directly, with no extra cleanup.
        concelBtn.onClick.AddListener(Hide);

        InputFieldNum = GetComponeent("InputField", "Bg/InputFieldNum") as InputField;
        InputFieldAuthCode = GetComponeent("InputField", "Bg/InputFieldAuthCode") as InputField;

    }
}
