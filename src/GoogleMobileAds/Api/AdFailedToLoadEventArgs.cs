/*
 * EventArgs subclass that holds a settable Message string for an ad-load failure event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public AdFailedToLoadEventArgs()
		{
		}

		public string Message { get; set; }
	}
}
