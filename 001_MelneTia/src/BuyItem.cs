/*
 * Drives one purchasable row inside a cloned UI template. The constructor binds child widgets by
 * path, fills in the name, price and image, and shows the row. The plus and minus buttons change a
 * per-row quantity that appears in the count text. When minus takes the quantity to zero, Hide
 * runs, which blanks the row, deactivates it and resets the quantity to 1.
 */
using MelneTia.UI;
using UnityEngine;
using UnityEngine.UI;
public class BuyItem {

    public Transform transform;

    public Image infoImg;
    public Text name;
    public Text price;

    public Text num;
    public Button addBtn;
    public Button subtract;

    private int quantity = 1;

    public BuyItem(Transform transform,string name,string price, Sprite sprite)
    {
        // transform must be assigned before InitComponent, because every lookup is relative to it.
        // InitComponent must run before the text and sprite assignments, because name, price and
        // infoImg stay null until it binds them.
        quantity = 1;
        this.transform = transform;
        InitComponent();
        this.name.text = name;
        this.price.text = price;
        this.infoImg.sprite = sprite; 
        transform.gameObject.SetActive(true);
    }
    private void InitComponent()
    {
        addBtn = GetComponeent("Button", "Image/AddBtn") as Button;
        addBtn.onClick.AddListener(()=> { OnAddOrSubClick(true); });

        subtract = GetComponeent("Button", "Image/MinusBtn") as Button;
        subtract.onClick.AddListener(() => { OnAddOrSubClick(false); });


        num = GetComponeent("Text", "Image/Text") as Text;
        name = GetComponeent("Text", "Name") as Text;
        price = GetComponeent("Text", "JFen") as Text;
        infoImg = GetComponeent("Image", "Image1") as Image;
    }

    private void OnAddOrSubClick(bool isAdd)
    {
        if (isAdd)
        {
            quantity++;        
        }
        else
        {
            quantity--;
            if (quantity <= 0)
            {
                // Hide resets quantity to 1, so the line below then shows "1".
                Hide();
            }
        }
        num.text = quantity.ToString();
    }

    public void Hide()
    {
        quantity = 1;
        name.text = null;
        price.text = null;
        infoImg.sprite = null;
        transform.gameObject.SetActive(false);
    }    
    private Component GetComponeent(string needcomponent, string path)
    {
        return Framework.Util.Get(needcomponent, transform, path);
    }
}
