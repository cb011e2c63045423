/*
 * Declares the profile contract, with the remote client namespace imported inside the namespace so
 * the experience event can use its callback type.
 */
namespace GameClient.PersistentData
{
	using SniperRemote.Client;

	/// <summary>
	/// The player's level, experience and display settings.
	/// </summary>
	public interface IPlayerProfile
	{
		event ModifiedExperienceCallback onModifiedExperience;

		int xp { get; }
		bool bloodOn { get; }
		bool pinchToZoom { get; }
		bool enableSlider { get; }
		bool reverseZoomSlider { get; }
		float touchSensitivity { get; }
		/// <summary>
		/// Debug flags sit behind this separate interface instead of on the profile itself.
		/// </summary>
		IPlayerProfileCheat cheat { get; }

		void AddXp(int value);
		int GetLevel();
		int GetRequiredExperienceForLevel(int level);
		void SetBloodEnabled(bool enabled);
		void SetZoomControlMode(int mode);
		void SetSliderEnabled(bool enabled);
		void SetTouchSensitivity(float sensitivity);
		void SetReverseZoomSliderEnabled(bool enabled);
	}
}
