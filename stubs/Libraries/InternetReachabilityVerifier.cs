// Stand-in for the Internet Reachability Verifier plugin: its status reflects Application.internetReachability.
using UnityEngine;

/// <summary>Present when one is in the scene (Instance is null otherwise).</summary>
public class InternetReachabilityVerifier : MonoBehaviour
{
	public enum Status { Offline, PendingVerification, NetVerified }

	static InternetReachabilityVerifier s_Instance;

	public static InternetReachabilityVerifier Instance => s_Instance;

	/// <summary>NetVerified when the device reports a network, Offline otherwise.</summary>
	public Status status => Application.internetReachability == NetworkReachability.NotReachable ? Status.Offline : Status.NetVerified;

	void Awake() => s_Instance = this;

	void OnDestroy()
	{
		if (s_Instance == this)
			s_Instance = null;
	}
}
