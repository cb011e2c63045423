using UnityEngine;

/// <summary>
/// Defines the OnPhotonSerializeView method to make it easy to implement correctly for observable scripts.
/// </summary>
public interface IPunObservable
{
	/// <summary>Called by PUN several times per second, so that your script can write and read synchronization data for the PhotonView.</summary>
	/// <remarks>
	/// This method will be called in scripts that are assigned as Observed component of a PhotonView.<br/>
	/// PhotonNetwork.SerializationRate affects how often this method is called.<br/>
	/// PhotonNetwork.sendInterval affects how often packages are sent by this client.
	///
	/// Implementing this method, you can customize which values get send in synchronization messages (which are
	/// then applied in OnPhotonSerializeView() on the remote clients).
	///
	/// For example: Your player's position in the world could be periodically sent (not every frame to save
	/// performance).
	///
	/// This method can be found in different PUN classes.
	/// </remarks>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
