using UnityEngine;

/// <summary>The slot's ads: the banner while playing, a video after a bonus game or a refill, shut down on leaving.</summary>
public class CAdsSystem : MonoBehaviour
{
	public void ShowBanners ()
	{
		ZalsaNia.Ads.Instance.Banner.Show ();
	}

	public void ShowVideo ()
	{
		ZalsaNia.Ads.Instance.Video.Show ();
	}

	public void Shutdown ()
	{
		ZalsaNia.Ads.Instance.Banner.Hide ();
	}
}
