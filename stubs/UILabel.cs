// Stand-in for NGUI's UILabel (NGUI, a package for Unity, is served by no registry): the text that MyRay sets.
public class UILabel : UnityEngine.MonoBehaviour
{
	public string text;
}
