// Stand-in for TextMeshPro's TMPro.TMP_InputField (not the package's code).
// It takes typed text like the UI input field stand-in it extends.
namespace TMPro
{
    public class TMP_InputField : UnityEngine.UI.InputField { }
}
