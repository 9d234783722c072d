/// <summary>看大图：图片地址及显示它的聊天气泡（缓存图片）</summary>
public class SourceImgItem
{
    public string sourcePath;
    public DialogeField dialogeField;

    /// <summary>
    /// Keeps both references exactly as passed; neither the path nor the bubble is checked here.
    /// </summary>
    public SourceImgItem(string sourcePath, DialogeField dialogeField)
    {
        this.sourcePath = sourcePath;
        this.dialogeField = dialogeField;
    }
}
