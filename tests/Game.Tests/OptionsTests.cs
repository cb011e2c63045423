using GameClient.PersistentData;
using UnityEngine;
using Xunit;

public class OptionsTests
{
    /// <summary>
    /// The zoom slider option, switched off from its default, is still off when the profile is
    /// loaded again.
    /// </summary>
    [Fact]
    public void TheSliderOptionIsReadBackWhenTheProfileLoadsAgain()
    {
        Assert.False(World.Run<bool, bool>(ReloadWithSlider, false));
    }

    private static bool ReloadWithSlider(bool enabled)
    {
        GameHost.Configure(World.TempFolder());
        EngineLoop.Start(GameHost.k_firstScene);
        SaveFile medium = new SaveFile();
        medium.CreateProfile(string.Empty);
        PlayerProfile profile = PlayerProfile.Create(medium);
        profile.SetSliderEnabled(enabled);
        profile.Destroy();
        return PlayerProfile.Create(medium).enableSlider;
    }
}
