// Stand-in for TextMeshPro's TMPro.TMP_Dropdown (not the package's code).
// It holds its options and selected index like the UI dropdown stand-in it extends.
namespace TMPro
{
    public class TMP_Dropdown : UnityEngine.UI.Dropdown { }
}
