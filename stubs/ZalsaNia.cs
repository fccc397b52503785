// Stand-in for the ads SDK (namespace ZalsaNia): no ads are served; each call prints one line.
using UnityEngine;

namespace ZalsaNia
{
	public class Ads
	{
		static readonly Ads s_Instance = new Ads ();
		readonly AdsBanner m_Banner = new AdsBanner ();

		public static Ads Instance { get { return s_Instance; } }
		public AdsBanner Banner { get { return m_Banner; } }
	}

	public class AdsBanner
	{
		public void Hide ()
		{
			Engine.Print ("Ads.Banner.Hide");
		}
	}
}
