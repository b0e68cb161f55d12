// Stand-in for TextMeshPro's TMPro.TMP_SpriteAsset (not the package's code).
namespace TMPro
{
    public class TMP_SpriteAsset : UnityEngine.ScriptableObject
    {
    }
}
