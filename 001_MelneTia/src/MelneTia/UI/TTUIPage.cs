/*
 * Base class for UI pages: each page records its container layer, pop-up mode, collider and
 * entrance animation, and Show either loads its prefab through AssetBundleManager on first use or
 * reuses the cached instance. On first load the callback instantiates the prefab, parents it under
 * the matching TTUIRoot container, then calls Awake, Active and Refresh in that order and hands
 * the page to the manager's PopNode. Active shows the object, plays the entrance tween and brings
 * it to the front, while Hide deactivates it and drops its Data. All pages share the lazily built
 * language text list and one static lock object.
 */
using ABSystem;
using Framework;
using DG.Tweening;
using R_Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelneTia.UI
{
    /// <summary>
    /// UI页面
    /// </summary>
    public abstract class TTUIPage
    {
        /// <summary>
        /// 学习语言
        /// </summary>
        public enum languageType
        {
            China,
            English
        }
        /// <summary>
        /// Only read when the language list is first built, so it must be set before the first read
        /// of language.
        /// </summary>
        public static languageType _langType = languageType.China;
        /// <summary>
        /// ui界面文本数据集
        /// </summary>
        private static List<string> _language = new List<string>();
        public static List<string> language
        {
            get
            {
                // The list is filled only while empty, so changing _langType afterwards does not
                // refill it; if the config has no entries the list stays empty and every read
                // queries the config again.
                if (_language.Count == 0)
                {
                    Dictionary<int, Configuration.Language> configs = ConfigManager.GetLanguage();

                    // Entries are appended in the order the dictionary enumerates its values, one
                    // string per config entry.
                    foreach (Configuration.Language config in configs.Values)
                    {
                        switch(_langType)
                        {
                            case languageType.China:
                                _language.Add(config.Chinese);
                                break;
                            case languageType.English:
                                _language.Add(config.English);
                                break;
                        }
                    }
                }
                return _language;
            }
        }
        /// <summary>
        /// 保持线程安全
        /// </summary>
        private static object obj = new object();


        /// <summary>
        /// UI界面名称
        /// </summary>
        public string name;

        /// <summary>
        /// 唯一ID
        /// </summary>
        public int id;

        /// <summary>
        /// 所在的容器层
        /// </summary>
        public UIType type;

        /// <summary>
        /// 页面弹出方式
        /// </summary>
        public UIMode mode;

        /// <summary>
        /// 碰撞方式
        /// </summary>
        public UICollider collider;

        /// <summary>
        /// UI显示时的位移
        /// </summary>
        public UIMove move;

        /// <summary>
        /// 资源加载路径
        /// </summary>
        public string uiPath;

        /// <summary>
        /// 缓存加载到ui界面
        /// </summary>
        public GameObject gameObject;

        /// <summary>
        /// 缓存界面Transform
        /// </summary>
        public Transform transform;

        /// <summary>
        /// 是否处于活动状态
        /// </summary>
        protected bool isActived = false;

        /// <summary>
        /// UI数据
        /// </summary>
        private object m_data = null;

        /// <summary>
        /// 初始化
        /// </summary>
        private TTUIPage()
        {
            // Private, so subclasses cannot chain to it and must use the public constructor.
            name = string.Empty;
            id = -1;
            uiPath = string.Empty;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="type"></param>
        /// <param name="mod"></param>
        /// <param name="col"></param>
        public TTUIPage(UIType type, UIMode mod, UICollider col, UIMove move= UIMove.FromTop)
        {
            // Starts from the same defaults as the private constructor, then overwrites name with
            // the runtime type's full name, e.g. "Namespace.ClassName" for a subclass.
            name = string.Empty;
            id = -1;
            uiPath = string.Empty;
            this.type = type;
            this.mode = mod;
            this.collider = col;
            this.move = move;
            this.name = this.GetType().ToString();
        }

        /// <summary>
        /// Both overloads pass the cached gameObject, which stays null until AnchorUIGameObject has
        /// run during the first Show.
        /// </summary>
        public virtual Component GetComponeent(string needcomponent, string path)
        {
            return Util.Get(needcomponent, gameObject, path);  
        }

        public T GetComponeent<T>(string path) where T : Component
        {
            return Util.Get<T>(gameObject, path);
        }

        /// <summary>
        /// 切换页面
        /// </summary>
        /// <param name="pageName"></param>
        public void ShowPage(string pageName)
        {
            TTUIPageManager.GetInstance().ShowPage(pageName);
        }

        /// <summary>
        /// 切换页面并传递页面数据
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="pageData"></param>
        public void ShowPageByNameAndData(string pageName, object pageData)
        {
            TTUIPageManager.GetInstance().ShowPageByNameAndData(pageName, pageData);
        }

        /// <summary>
        /// 缓存UI数据
        /// </summary>
        public object Data
        {
            // Cleared to null by Hide, so data has to be supplied again each time the page is
            // shown.
            get { return m_data; }
            set { m_data = value; }
        }
        /// <summary>
        /// awake UI
        /// </summary>
        /// <param name="go"></param>
        public virtual void Awake(GameObject go) { }

        /// <summary>
        /// 当界面关闭时，清除本界面的数据
        /// </summary>
        public virtual void ClearPageData() { }

        /// <summary>
        /// 刷新UI
        /// </summary>
        public virtual void Refresh() { }

        /// <summary>
        /// 激活UI
        /// </summary>
        public virtual void Active()
        {
            // gameObject must already be set, which Show ensures by anchoring the instance first;
            // after the tween starts and, for the listed start-up pages, the hint panel is hidden,
            // SetAsLastSibling puts the page last in its container so it draws above its siblings.
            gameObject.SetActive(true);
            Debuger.Log("2222222222Active is " + gameObject.name + "time:" + Time.realtimeSinceStartup);
            isActived = true;
            //添加页面动画
            PageMove();

            //第一个ui reADY后 隐藏提示语
            if (gameObject.name == "UILoading(Clone)" || gameObject.name == "UILogin(Clone)" || gameObject.name == "UIHWLobby(Clone)" || gameObject.name == "UIDesk(Clone)"
                || gameObject.name== "UIDisplayTips(Clone)" || gameObject.name == "UISignal(Clone)")
            {
                // Names carry Unity's "(Clone)" suffix because Instantiate appends it to copies of
                // the prefab.
                if (UIHintPanel.Instance.gameObject != null && UIHintPanel.Instance.gameObject.activeSelf)
                {
                    UIHintPanel.Instance.Hide();
                }
            }

            //将该层级放置最上层
            gameObject.transform.SetAsLastSibling();
        }
        /// <summary>
        /// 当前页面移动的方式
        /// </summary>
        private void PageMove()
        {
            // Animates the first child rather than the page root, so every page prefab needs at
            // least one child.
            Transform trans = gameObject.transform.GetChild(0);
            Vector3 originPos = trans.localPosition;
            switch (move)
            {
                case UIMove.FromTop:
                   // From() makes the first tween run from y=1000 to the child's current y in
                   // 0.1s; the follow-up then moves it to y=0 in 0.2s, so it ends at 0 whatever y
                   // it started at. The RightToLeft case does the same along x.
                   trans.DOLocalMoveY(1000f, 0.1f, true).From().OnComplete(()=> {
                       trans.DOLocalMoveY(0, 0.2f, true).SetEase(Ease.InOutCubic).SetAutoKill();
                    });
                    break;
                case UIMove.RightToLeft:
                    trans.DOLocalMoveX(1000f, 0.1f, true).From().OnComplete(() => {
                        trans.DOLocalMoveX(0, 0.2f, true).SetEase(Ease.InOutCubic).SetAutoKill();
                    });
                    break;
                case UIMove.Scale:
                    // Grows the child from zero scale to its current scale in 0.2s; any other move
                    // value plays no animation.
                    trans.DOScale(Vector3.zero, 0.2f).From().SetAutoKill();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 关闭UI
        /// </summary>
        public virtual void Hide()
        {
            // Safe to call before the page was ever loaded; it then changes nothing.
            if (gameObject != null)
            {
                Debuger.Log("2222222222Hide is " + gameObject.name);
                gameObject.SetActive(false);
                isActived = false;
                Data = null;
            }
        }

        //同步加载UI界面
        public void Show()
        {
            // If gameObject is null and uiPath is empty, nothing is loaded or activated, but
            // GetEffective below still runs.
            Debuger.Log(string.Format("开始加载 {0}:IsNull:{1} time{2}", uiPath, gameObject == null, Time.realtimeSinceStartup));
            if (gameObject == null && !string.IsNullOrEmpty(uiPath))
            {
                // The asset key is this prefix followed by uiPath.
                string PATH_UI_PREFAB = "Assets.Art.HotPrefab.";
                ABSystem.AssetBundleManager.Instance.Load(PATH_UI_PREFAB + uiPath, delegate (AssetBundleInfo _info)
                {
                    // The lock object is static, so load callbacks of all pages run one at a time;
                    // the gameObject check inside drops a second callback for a page that is
                    // already instantiated.
                    lock (obj)
                    {
                        //检测页面是否已经被初始化，防止重复初始化
                        if (gameObject != null)
                            return;

                        //创建实例
                        GameObject go = GameObject.Instantiate(_info.mainObject) as GameObject;
                        // On this return gameObject stays null, so a later Show tries the load
                        // again.
                        if (go == null)
                        {
                            Debuger.LogError("[UI] Cannot sync load your ui prefab.");
                            return;
                        }

                        //设置父对象容器
                        AnchorUIGameObject(go);

                        //手工执行唤醒
                        Awake(go);

                        //手工激活
                        Active();

                        //刷新页面
                        Refresh();

                        //将界面加入界面管理器页面栈中
                        TTUIPageManager.GetInstance().PopNode(this);
                    }
                });
            }
            // Runs only for a page that is already loaded; a first load is activated by the callback
            // above, even when Load calls back before returning.
            else if (gameObject != null)
            {
                //激活
                Active();

                //刷新页面
                Refresh();

                //将界面加入界面管理器页面栈中
                TTUIPageManager.GetInstance().PopNode(this);
            }
            //控制是否加入当前页面堆栈
            GetEffective(name);
        }
        /// <summary>
        /// 当前UI界面是否有效
        /// </summary>
        /// <param name="name"></param>
        void GetEffective(string name)
        {
            // Runs on every Show call, including one whose load has not called back yet.
            if (type == UIType.Fixed)
            {
                //如果是固定的，则加入到集合中
                TTUIPageManager.GetInstance().AddCurrentPage(this);
            }
        }

        /// <summary>
        /// 检测UI是否需要入栈
        /// </summary>
        /// <returns></returns>
        internal bool CheckIfNeedBack()
        {
            // Example: a PopUp page returns false whatever its mode; only a page whose type is not
            // Fixed, PopUp or None and whose mode is neither NoNeedBack nor None returns true.
            if (type == UIType.Fixed || type == UIType.PopUp || type == UIType.None)
            {
                return false;
            }
            if (mode == UIMode.NoNeedBack || mode == UIMode.None)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 设置容器层级
        /// </summary>
        /// <param name="ui"></param>
        protected void AnchorUIGameObject(GameObject ui)
        {
            // On this early return gameObject and transform are left unset.
            if (TTUIRoot.Instance == null || ui == null)
            {
                return;
            }

            gameObject = ui;
            transform = ui.transform;
            Vector3 posVec3 = Vector3.zero;
            Vector2 sizeV2 = Vector2.zero;
            Vector3 scaleValue = Vector3.one;

            // Layout values are captured before reparenting and restored after, since SetParent
            // keeps the world position by default and would otherwise change the local position,
            // size and scale.
            if (ui.GetComponent<RectTransform>() != null)
            {
                posVec3 = ui.GetComponent<RectTransform>().anchoredPosition;
                sizeV2 = ui.GetComponent<RectTransform>().sizeDelta;
                scaleValue = ui.GetComponent<RectTransform>().localScale;
            }
            else
            {
                //获取达到的对象的位置和缩放参数
                posVec3 = ui.transform.localPosition;
                scaleValue = ui.transform.localScale;
            }

            //选择对应的界面容器
            if (type == UIType.Fixed)
            {
                // A type outside Fixed, Normal and PopUp is not reparented, though its values are
                // still restored below.
                ui.transform.SetParent(TTUIRoot.Instance.fixedRoot);
            }
            else if (type == UIType.Normal)
            {
                //选择所属的容器
                ui.transform.SetParent(TTUIRoot.Instance.normalRoot);
            }
            else if (type == UIType.PopUp)
            {
                ui.transform.SetParent(TTUIRoot.Instance.popupRoot);
            }

            // A plain Transform has no sizeDelta, so only position and scale are restored in that
            // branch.
            if (ui.GetComponent<RectTransform>() != null)
            {
                ui.GetComponent<RectTransform>().anchoredPosition = posVec3;
                ui.GetComponent<RectTransform>().sizeDelta = sizeV2;
                ui.GetComponent<RectTransform>().localScale = scaleValue;
            }
            else
            {
                //恢复gameobject的位置和缩放参数
                ui.transform.localPosition = posVec3;
                ui.transform.localScale = scaleValue;
            }
        }

        /// <summary>
        /// 重载对象打印出来的字符串
        /// </summary>
        /// <returns>字符串</returns>
        public override string ToString()
        {
            // Example for a fresh page: ">Name:<type name>,ID:-1,Type:…,ShowMode:…,Collider:…".
            return ">Name:" + name + ",ID:" + id + ",Type:" + type.ToString() + ",ShowMode:" + mode.ToString() + ",Collider:" + collider.ToString();
        }
        /// <summary>
        /// 测试该界面是否处于活跃状态
        /// </summary>
        /// <returns>活跃状态</returns>
        public bool isActive()
        {
            // activeSelf ignores the parents' state, and the isActived flag set by Active and
            // cleared by Hide can make this true even when no object is active.
            bool returnInfo = gameObject != null && gameObject.activeSelf;
            return returnInfo || isActived;
        }
        /// <summary>
        /// 协程开始
        /// </summary>
        /// <param name="IE">携程</param>
        public void StarIE(IEnumerator IE)
        {
            // The coroutine runs on the TTUIRoot MonoBehaviour, because this plain class cannot
            // start coroutines itself; it stops if that root object is disabled or destroyed.
            TTUIRoot.Instance.StartCoroutine(IE);
        }
    }
}
