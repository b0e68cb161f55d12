// Stand-in for TextMeshPro's TMPro.TextMeshProUGUI (not the package's code). The text component holds its values; nothing is drawn.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.MaskableGraphic
    {
        public string text { get; set; } = "";
        public TMP_SpriteAsset spriteAsset { get; set; }
    }
}
