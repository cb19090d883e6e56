// Stand-in for the outside analytics service the scripts call as GoogleAnalytics. Not the real one.
using UnityEngine;
using System.Collections.Generic;

// Event hits are printed and kept in hits, nothing is sent.
public class GoogleAnalytics {

	static GoogleAnalytics client = new GoogleAnalytics();
	public static GoogleAnalytics Client { get { return client; } }

	public List<string> hits = new List<string>();

	public void SendEventHit (string category, string action, string label, int value = -1) {
		string hit = category + " / " + action + " / " + label + " / " + value;
		hits.Add(hit);
		Engine.Log("analytics: " + hit);
	}
}
