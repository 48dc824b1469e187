// Stand-in for the Android platform: Google Play services ads and analytics, which do nothing on the phone.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Gms.Ads
{
	public sealed class AdSize : Java.Lang.Object
	{
		public static readonly AdSize Banner = new AdSize();
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public sealed class AdRequest : Java.Lang.Object
	{
		AdRequest()
		{
		}

		public sealed class Builder : Java.Lang.Object
		{
			public Builder AddTestDevice(string deviceId)
			{
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public abstract class AdListener : Java.Lang.Object
	{
		public virtual void OnAdLoaded()
		{
		}

		public virtual void OnAdFailedToLoad(int errorCode)
		{
		}
	}

	/// <summary>An ad banner that never loads an ad.</summary>
	public class AdView : ViewGroup
	{
		public AdView(Context context) : base(context)
		{
		}

		public AdView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public string AdUnitId { get; set; }
		public AdSize AdSize { get; set; }
		public AdListener AdListener { get; set; }

		public void LoadAd(AdRequest request)
		{
		}

		public void Pause()
		{
		}

		public void Resume()
		{
		}

		public void Destroy()
		{
		}
	}

	public static class MobileAds
	{
		public static void Initialize(Context context, string applicationCode)
		{
		}

		public static void Initialize(Context context)
		{
		}
	}
}

namespace Android.Gms.Analytics
{
	public sealed class GoogleAnalytics : Java.Lang.Object
	{
		GoogleAnalytics()
		{
		}

		public static GoogleAnalytics GetInstance(Context context)
		{
			return new GoogleAnalytics();
		}

		public Tracker NewTracker(string trackingId)
		{
			return new Tracker();
		}

		public Tracker NewTracker(int configResId)
		{
			return new Tracker();
		}
	}

	/// <summary>Hits are dropped.</summary>
	public sealed class Tracker : Java.Lang.Object
	{
		internal Tracker()
		{
		}

		public void SetScreenName(string screenName)
		{
		}

		public void Send(System.Collections.Generic.IDictionary<string, string> parameters)
		{
		}

		public void EnableExceptionReporting(bool enable)
		{
		}
	}
}
