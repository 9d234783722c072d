/*
 * Fixed page that shows a chat image at full size. Active expects a SourceImgItem in Data. It uses
 * the sprite cached on dialogeField, or else loads sourcePath through a WWW coroutine and stores
 * the result back on dialogeField, so later opens skip the load. SetView draws the sprite at
 * native size and scales it down to fit 750 pixels of width. Tapping the background hides the page
 * and resets the sprite and size.
 */
using MelneTia.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISourceImg : TTUIPage
{

    private Button closeBtn;
    private Image sourceImg;
    private Text loadingText;
    public UISourceImg() : base(UIType.Fixed,UIMode.DoNothing,UICollider.Normal,UIMove.None)
    {
        uiPath = "UISourceImg.prefab";
    }

    public override void Awake(GameObject go)
    {
        base.Awake(go);
        closeBtn = GetComponeent("Button", "Bg") as Button;
        // The closure reads sourceImg at click time, after it is assigned below.
        closeBtn.onClick.AddListener(()=> {
            Hide();
           sourceImg.rectTransform.sizeDelta = new Vector2(100,100);
            sourceImg.sprite = null;
        });

        sourceImg = GetComponeent("Image", "Bg/PictureImg") as Image;
        loadingText = GetComponeent("Text", "Bg/LoadingTxt") as Text;
    }

    public override void Active()
    {
        base.Active();
        // Null Data shows the damaged-image message. A Data of another exact type, including a
        // subclass, leaves the previous image on screen.
        if (Data == null)
        {
            loadingText.text = "图片已经损坏！";
            return;
        }
        if (typeof(SourceImgItem) == Data.GetType())
        {
            SourceImgItem sourceImgItem = (SourceImgItem)Data;
            if(sourceImgItem.dialogeField.sourceSpr==null)
            {
                // The status text stays until LoadComplete clears it or replaces it with the
                // damaged message.
                loadingText.text = "正在加载下载中...";
               LoadLocalSpert(sourceImgItem.sourcePath,(Sprite o)=> { LoadComplete(sourceImgItem, o); });
            }
            else
            {
                loadingText.text = string.Empty;
                sourceImg.sprite = sourceImgItem.dialogeField.sourceSpr;
                SetView();
            }
        }
    }

    void LoadComplete(SourceImgItem sourceImgItem,Sprite sprite)
    {
        Debug.Log("=============");
        // A null sprite is what LoadLocalTexture passes on a WWW error.
        if (sprite == null)
        {
            loadingText.text = "图片已经损坏！";
            return;
        }
        loadingText.text = string.Empty;
        sourceImg.sprite = sprite;
        sourceImgItem.dialogeField.sourceSpr = sprite;
        SetView();
    }


    /// <summary>
    /// Static and run on TTUIRoot.Instance, so callers need no page instance to host the coroutine.
    /// </summary>
    static public void LoadLocalSpert(string path ,Action<Sprite> act)
    {
        TTUIRoot.Instance.StartCoroutine(LoadLocalTexture(path, act));
    }

    static IEnumerator LoadLocalTexture(string path,Action<Sprite> act)
    {
        Debug.Log("加载：" + path);
       WWW  www = new WWW(path);
        while (!www.isDone)
        {
            Debug.Log(www.progress);
            // Yielding the WWW waits for completion, so the loop usually runs once.
            yield return www;
        }
        // On error the callback gets null.
        if (www.error != null)
        {
            Debug.LogError(www.error);
            if (act != null) { act(null); }
        }
        else
        {
            Texture2D tex = www.texture;
            int width = tex.width;
            int height = tex.height;
            // The sprite covers the whole texture with a centred pivot.
            Sprite sprie = Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));

            Debug.Log(  www.size/1024+"kb");
            if (act != null) { act(sprie); }
        }
        www.Dispose();
    }
    public void SetView()
    {
        float imgH = sourceImg.sprite.rect.height;

        float imgW = sourceImg.sprite.rect.width;
        Debug.Log(imgW+"====="+imgH);

        float scal = 1;
        // For example, a 1500 by 1000 image gets scale 0.5 and shows as 750 by 500, while a
        // 600-wide image keeps scale 1. The scale applies to localScale, so the RectTransform
        // keeps native size.
        if (imgW > 750)
        {
            scal = 750 / imgW;
        }

        sourceImg.SetNativeSize();
        sourceImg.rectTransform.localScale = Vector3.one * scal;
    }
}
