// Stand-in for the ads SDK (namespace ZalsaNia): no ads are served; each call prints one line.
using UnityEngine;

namespace ZalsaNia
{
	public class Ads
	{
		static readonly Ads s_Instance = new Ads ();
		readonly AdsBanner m_Banner = new AdsBanner ();
		readonly AdsVideo m_Video = new AdsVideo ();

		public static Ads Instance { get { return s_Instance; } }
		public AdsBanner Banner { get { return m_Banner; } }
		public AdsVideo Video { get { return m_Video; } }
	}

	public class AdsBanner
	{
		public void Show ()
		{
			Engine.Print ("Ads.Banner.Show");
		}

		public void Hide ()
		{
			Engine.Print ("Ads.Banner.Hide");
		}
	}

	public class AdsVideo
	{
		public void Show ()
		{
			Engine.Print ("Ads.Video.Show");
		}
	}
}
