// Stand-in for Unity's events namespace (UnityEngine.Events): one script imports it and uses nothing from it.
namespace UnityEngine.Events
{
	public delegate void UnityAction ();
}
