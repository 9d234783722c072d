/*
 * Shows a modal hint popup with either a single confirm button or a confirm and cancel pair, and
 * runs a caller-supplied callback when the matching button is pressed. The panel's prefab comes
 * from an asset bundle on demand: InitPrefab, ShowBox, ShowTitle and Show each start a load when
 * no GameObject is bound yet. The load callback parents the instance under TTUIRoot's popup root
 * and runs Awake, which binds child nodes in Init and wires every Button to ButtonClick; the show
 * methods then call themselves again to fill in the content. The isLoading flag and the shared
 * lock make a callback that finds a panel already bound reuse it instead of instantiating another.
 * Callbacks live until Hide clears them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using MelneTia.UI;
using Framework;

    public class UIHintPanel : TTUIPage
    {
        #region Variables

        public Text titleText;//提示面板标题

        Text mContent;//提示面板文本

        public GameObject CancelBtn;//取消按钮
        public GameObject SureBtn;//确定按钮
        public GameObject SureSingleBtn;//确定按钮

        private Text SureBtnText;//确定按钮
        private Text CancelBtnText;//取消按钮

        private Text SureSingleBtnText;//确定按钮

        private Action canceFun;
        private Action sureFun;

        /// <summary>
        /// Static lock shared by every load callback, so only one of them at a time instantiates,
        /// parents and binds the panel.
        /// </summary>
        private static object obj = new object();

        #endregion
        private static UIHintPanel instance;

        /// <summary>
        /// True while a bundle load started by ShowBox, ShowTitle or Show is pending; any further
        /// call to those three in that window returns at once, so its text and callbacks are
        /// dropped.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Lazily builds a bare page object through the constructor; it has no GameObject until a
        /// load callback passes one to Awake, which also makes that object the stored instance.
        /// </summary>
        public static UIHintPanel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UIHintPanel();
                }
                return instance;
            }
        }

        public RectTransform showBg;
        /// <summary>
        /// Background height used whenever the content text is no taller than textBaseHeigh;
        /// SetContentAutoHeigh grows the background only by the excess.
        /// </summary>
        public float baseBgHeigh=300;
        public float textBaseHeigh = 114;

        public UIHintPanel()
            : base(UIType.PopUp, UIMode.HideOther, UICollider.None, UIMove.None)
        {
            // The load methods prepend "Assets.Art.HotPrefab.", so the bundle key becomes
            // "Assets.Art.HotPrefab.Common.UIHintPanel.prefab".
            uiPath = "Common.UIHintPanel.prefab";
        }

        /// <summary>
        /// Takes the instantiated prefab from a load callback, stores it as this page's GameObject
        /// and transform, and makes this page the static instance before Init binds its children
        /// and buttons.
        /// </summary>
        public override void Awake(GameObject go)
        {

            //这个名字一定要在里面赋，否则前台寻找不到对应的名称了
            go.name = "UIHintPanel";

            //调用基类的方法初始化
            base.Awake(go);

            //赋值
            this.gameObject = go;
            this.transform = go.transform;
            instance = this;

            //初始化其它变量
            Init(go);
        }

        /// <summary>
        /// Preloads the panel without showing it. The callback checks gameObject again inside the
        /// lock because a Show or ShowBox load may have bound a panel while this load was pending.
        /// </summary>
        public void InitPrefab()
        {
            if (this.gameObject != null)
            {
                return;
            }

            

            R_Tools.Debuger.Log("111初始化预制>>uiPath>>" + uiPath);

            string head = "Assets.Art.HotPrefab.";
            ABSystem.AssetBundleManager.Instance.Load(head + uiPath, delegate (ABSystem.AssetBundleInfo abInfo) {
                lock (UIHintPanel.obj)
                {
                    //显示时已经加载了面板
                    if (this.gameObject != null)
                    {
                        return;
                    }
                    //初始化UI预设体
                    GameObject uiObj = GameObject.Instantiate(abInfo.mainObject) as GameObject;
                    //添加到对应的层级
                    if (TTUIRoot.Instance == null)
                    {
                        R_Tools.Debuger.Log("TTUIRoot.Instance == null1111111111111");
                        return;
                    }
                    uiObj.transform.SetParent(TTUIRoot.Instance.popupRoot);
                    //开始隐藏
                    uiObj.SetActive(false);

                    UIHintPanel.Instance.Awake(uiObj);
                    R_Tools.Debuger.Log("222初始化预制>>uiPath>>" + uiPath);
                }
            });
        }

        /// <summary>
        /// 初始化设置
        /// </summary>
        /// <param name="hintObj"></param>
        public void Init(GameObject hintObj)
        {
            this.gameObject = hintObj;
            RectTransform rect = this.gameObject.transform.GetComponent<RectTransform>();
            ////设置ui 缩放大小
            rect.localScale = Vector3.one;

            //设置ui 位置
            rect.offsetMin = new Vector2(0, 0);
            rect.offsetMax = new Vector2(0, 0);

            this.gameObject.transform.localPosition = new Vector3(0, 0, 0);
            this.gameObject.transform.localScale = new Vector3(1, 1, 1);

            showBg = Framework.Util.Get("RectTransform", gameObject, "Bg/bg") as RectTransform;
            //获取gameobject节点
            titleText = Framework.Util.Get("Text", gameObject, "Bg/bg/titleText") as Text;
            mContent = Framework.Util.Get("Text", gameObject, "Bg/bg/contentText") as Text;

            CancelBtn = Framework.Util.Get("Transform", gameObject, "Bg/bg/CancelBtn").gameObject;
            SureBtn = Framework.Util.Get("Transform", gameObject, "Bg/bg/SureBtn").gameObject;
            SureSingleBtn = Framework.Util.Get("Transform", gameObject, "Bg/bg/SureSingleBtn").gameObject;

            SureBtnText = SureBtn.transform.GetComponent<Text>();
            CancelBtnText = CancelBtn.transform.GetComponent<Text>();

            SureSingleBtnText = SureSingleBtn.transform.GetComponent<Text>();


            //添加 界面事件
            AddPanelButtonOnClick();
        }

        /// <summary>
        /// Rewires button listeners only; gameObject must already be bound, or
        /// GetComponentsInChildren runs on a null object.
        /// </summary>
        public void InitComponent()
        {
            //添加 界面事件
            AddPanelButtonOnClick();
        }

        /// <summary>
        /// Hint type of the most recent display; the click handlers compare it with the button
        /// pressed to decide whether the stored callback runs.
        /// </summary>
        HintType currentType;

        /// <summary>
        /// Like Show but always with the default labels. With no panel bound it starts a load and
        /// returns; the callback activates the panel, brings it to the front, binds it through
        /// Awake and calls ShowBox again with the same arguments, which then takes the display
        /// branch.
        /// </summary>
        public void ShowBox(HintType ht,string mText,Action _canceFun = null,Action _sureFun = null)
        {
            if (this.gameObject == null)
            {
                if (isLoading == true)
                {
                    return;
                }
                isLoading = true;
                R_Tools.Debuger.Log("UIHintPanel ShowBox 还没有初始化完毕..........");
                string head = "Assets.Art.HotPrefab.";
                R_Tools.Debuger.Log(string.Format("开始加载 {0}", head + uiPath));
                ABSystem.AssetBundleManager.Instance.Load(head + uiPath, delegate (ABSystem.AssetBundleInfo abInfo) {
                    lock (UIHintPanel.obj)
                    {
                        //初始化UI预设体（预加载已完成时沿用预加载的面板）
                        GameObject uiObj = this.gameObject != null ? this.gameObject : GameObject.Instantiate(abInfo.mainObject) as GameObject;
                        //添加到对应的层级
                        if (TTUIRoot.Instance == null)
                        {
                            R_Tools.Debuger.Log("TTUIRoot.Instance == null1111111111111");
                            return;
                        }
                        uiObj.transform.SetParent(TTUIRoot.Instance.popupRoot);
                        uiObj.SetActive(true);
                        uiObj.transform.SetAsLastSibling();
                        UIHintPanel.Instance.Awake(uiObj);
                        R_Tools.Debuger.Log(string.Format("加载完毕 {0}", uiPath));
                        ShowBox(ht, mText, _canceFun, _sureFun);
                        // Cleared only after the recursive call; that call does not hit the
                        // isLoading check because gameObject is already bound.
                        isLoading = false;
                    }
                });
                return;
            }
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            SureBtnText.text = "确定";
            CancelBtnText.text = "取消";
            SureSingleBtnText.text = "确定";

            currentType = ht;

            canceFun = _canceFun;
            sureFun = _sureFun;

            // Every button is hidden first, so only the set matching ht is visible afterwards; a
            // HintType other than Hint_Yes or Hint_YesAndNo leaves the panel with no buttons.
            CancelBtn.SetActive(false);
            SureBtn.SetActive(false);
            SureSingleBtn.SetActive(false);

            if (ht == HintType.Hint_Yes)
            {
                SureSingleBtn.SetActive(true);
            }
            else if (ht == HintType.Hint_YesAndNo)
            {
                CancelBtn.SetActive(true);
                SureBtn.SetActive(true);
            }
            SetContentAutoHeigh(mText);
            //完成之后把左右侧栏以及下方栏置于底层
            gameObject.transform.SetAsLastSibling();
        }

        //页面自动适应
        public void SetContentAutoHeigh(string mText)
        {
            this.mContent.text = mText;
            float heigh = mContent.preferredHeight;
            float showBgHeigh = baseBgHeigh;
            float addHeigh = heigh - textBaseHeigh;
            if (addHeigh > 0)
            {
                showBgHeigh = baseBgHeigh + addHeigh + 10f;
            }
            showBg.sizeDelta = new Vector2(showBg.sizeDelta.x, showBgHeigh);
        }

        /// <summary>
        /// Sets the title and then hands off to Show. Its own load path keeps the panel inactive
        /// and re-enters ShowTitle, so the title is written before Show activates the panel.
        /// </summary>
        public void ShowTitle(HintType ht, string mText, Action _canceFun, Action _sureFun, string cancelText = "", string sureText = "",string tlText="")
        {
            // Loads the prefab first, like Show, and comes back here once it is loaded.
            if (this.gameObject == null)
            {
                if (isLoading == true)
                {
                    return;
                }
                isLoading = true;
                ABSystem.AssetBundleManager.Instance.Load("Assets.Art.HotPrefab." + uiPath, delegate (ABSystem.AssetBundleInfo abInfo) {
                    lock (UIHintPanel.obj)
                    {
                        //初始化UI预设体（预加载已完成时沿用预加载的面板）
                        GameObject uiObj = this.gameObject != null ? this.gameObject : GameObject.Instantiate(abInfo.mainObject) as GameObject;
                        if (TTUIRoot.Instance == null)
                        {
                            return;
                        }
                        uiObj.transform.SetParent(TTUIRoot.Instance.popupRoot);
                        uiObj.SetActive(false);
                        UIHintPanel.Instance.Awake(uiObj);
                        this.ShowTitle(ht, mText, _canceFun, _sureFun, cancelText, sureText, tlText);
                        isLoading = false;
                    }
                });
                return;
            }
            // Only an exactly empty string selects the default title; any other value, including
            // null, is written as given.
            if (tlText!= string.Empty)
            {
                this.titleText.text = tlText;
            }
            else
            {
                this.titleText.text = "提示";
            }
            this.Show(ht,mText,_canceFun, _sureFun, cancelText, sureText);
        }

        /// <summary>
        /// Displays the hint with optional button labels; null or empty label arguments keep the
        /// defaults set just below. A load started here re-enters Show once the panel is bound, as
        /// in ShowBox.
        /// </summary>
        public void Show(HintType ht, string mText, Action _canceFun, Action _sureFun, string cancelText = "", string sureText = "")
        {
            if (this.gameObject == null)
            {
                if (isLoading == true)
                {
                    return;
                }
                isLoading = true;
                R_Tools.Debuger.Log("UIHintPanel Show 还没有初始化完毕..........");
                string head = "Assets.Art.HotPrefab.";
                R_Tools.Debuger.Log(string.Format("开始加载 {0}", head + uiPath));
                ABSystem.AssetBundleManager.Instance.Load(head + uiPath, delegate (ABSystem.AssetBundleInfo abInfo) {
                    lock (UIHintPanel.obj)
                    {
                        //初始化UI预设体（预加载已完成时沿用预加载的面板）
                        GameObject uiObj = this.gameObject != null ? this.gameObject : GameObject.Instantiate(abInfo.mainObject) as GameObject;
                        //添加到对应的层级
                        if (TTUIRoot.Instance == null)
                        {
                            R_Tools.Debuger.Log("TTUIRoot.Instance == null1111111111111");
                            return;
                        }
                        uiObj.transform.SetParent(TTUIRoot.Instance.popupRoot);
                        //开始隐藏
                        uiObj.SetActive(false);

                        UIHintPanel.Instance.Awake(uiObj);
                        R_Tools.Debuger.Log(string.Format("加载完毕 {0}", uiPath));
                        this.Show(ht, mText, _canceFun, _sureFun, cancelText, sureText);
                        isLoading = false;
                    }
                });
                return;
            }
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            SureBtnText.text = "确定";
            CancelBtnText.text = "取消";
            SureSingleBtnText.text = "确定";
            if (!string.IsNullOrEmpty(cancelText))
            {
                CancelBtnText.text = cancelText;
            }
            // sureText renames both confirm buttons, because only one of them is visible for a
            // given hint type.
            if (!string.IsNullOrEmpty(sureText))
            {
                SureSingleBtnText.text = sureText;
                //增加多个提示
                SureBtnText.text = sureText;
            }
            currentType = ht;

            canceFun = _canceFun;
            sureFun = _sureFun;

            CancelBtn.SetActive(false);
            SureBtn.SetActive(false);
            SureSingleBtn.SetActive(false);

            if (ht == HintType.Hint_Yes)
            {
                SureSingleBtn.SetActive(true);
            }
            else if (ht == HintType.Hint_YesAndNo)
            {
                CancelBtn.SetActive(true);
                SureBtn.SetActive(true);
            }

            SetContentAutoHeigh(mText);
            //完成之后把左右侧栏以及下方栏置于底层
            gameObject.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Collects buttons including inactive ones, so the hidden confirm and cancel buttons are
        /// wired too. RemoveAllListeners runs first, so calling this again from Awake or
        /// InitComponent does not stack duplicate runtime listeners. objBtn is a fresh local in
        /// each iteration, so each closure reports its own button.
        /// </summary>
        public void AddPanelButtonOnClick()
        {
            //获取所有Button
            Button[] buts = this.gameObject.GetComponentsInChildren<Button>(true);
            if (buts != null && buts.Length > 0)
            {
                for (int i = 0, max = buts.Length; i < max; i++)
                {
                    buts[i].onClick.RemoveAllListeners();
                    GameObject objBtn = buts[i].gameObject;
                    buts[i].onClick.AddListener(delegate ()
                    {
                        ButtonClick(objBtn);
                    });
                }
            }
        }

        
        /// <summary>
        /// Does nothing until a panel is bound; otherwise hides the page and drops both callbacks
        /// so a stale action cannot fire on a later click.
        /// </summary>
        public override void Hide()
        {
            if (gameObject != null)
            {

                base.Hide();

                //清除回调
                canceFun = null;
                sureFun = null;
            }
        }


        public void OnClickCancelBtn()
        {
            R_Tools.Debuger.Log("UIHintPanel OnClickCancelBtn取消");
            // A callback runs only if it matches the type shown. It runs after Hide, so a popup
            // opened from inside it stays with its own callbacks.
            Action fun = canceFun;
            this.Hide();
            if(this.currentType== HintType.Hint_YesAndNo&&fun!=null)
            {
                fun();
            }
        }

        /// <summary>
        /// sureFun serves both confirm buttons; this one runs it only for Hint_YesAndNo and
        /// OnClickSureSingleBtn only for Hint_Yes. The callback is read before Hide clears it.
        /// </summary>
        public void OnClickSureBtn()
        {
            R_Tools.Debuger.Log("UIHintPanel OnClickCancelBtn同意");
            Action fun = sureFun;
            this.Hide();
            if (this.currentType == HintType.Hint_YesAndNo && fun != null)
            {
                fun();
            }
        }

        public void OnClickSureSingleBtn()
        {
            R_Tools.Debuger.Log("UIHintPanel OnClickSureSingleBtn同意");
            Action fun = sureFun;
            this.Hide();
            if (this.currentType == HintType.Hint_Yes && fun != null)
            {
                fun();
            }
        }

        /// <summary>
        /// Routes by GameObject name, which must match the child names Init looks up; presses on
        /// any other button in the prefab fall to default and do nothing.
        /// </summary>
        public void ButtonClick(GameObject click)
        {
            R_Tools.Debuger.Log("click name:" + click.name);
            switch (click.name)
            {
                case "CancelBtn":
                    this.OnClickCancelBtn();
                    break;

                case "SureBtn":
                    this.OnClickSureBtn();
                    break;
                case "SureSingleBtn":
                    this.OnClickSureSingleBtn();
                    break;
                default:
                    break;
            }
        }
    }
