using System;

namespace GameClient.UI.ErrorPopup
{
	/// <summary>
	/// A popup's request that the popup dimmer be shown; disposing it withdraws the request.
	/// </summary>
	public interface IPopupDimmerHandle : IDisposable
	{
		void SetDimRequested(bool requestDim);
	}
}
