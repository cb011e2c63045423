using StubServices;
using UnityEngine;
using Xunit;

public class OnboardingTests
{
    /// <summary>
    /// A new player's onboarding starts at character creation with the onboarding scout in the
    /// first deck; the creation screen's start takes the avatar's first snapshot once the avatar
    /// database and the rifle's customization data are in, which launches the first training
    /// match, and the match's script connects to the mission's own training bot.
    /// </summary>
    [Fact]
    public void ANewPlayerIsLaunchedIntoTheFirstTrainingMatchAgainstItsBot()
    {
        Assert.Equal("pvp_onboarding_1, step PlayFirstMission, deck OnboardingScout, bot Onboarding_Bot1 named Recruit",
            World.Run<int, string>(OnboardBody, 0));
    }

    private static string OnboardBody(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.Boot(false);
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstError != null || Inventory.GetCard("OnboardingScout") != null, 60));
            Assert.Null(GameHost.firstError);
            string deck = MultiplayerProfile.Instance.troopDecks[0][0].baseCard.name;

            // The start button of the character creation screen.
            AvatarManager.Instance.TakeFirstSnapshot();
            FrontEndOnboarding.OnboardingStep step = FrontEndOnboarding.OnboardingStep.None;
            Assert.True(EngineLoop.RunUntil(() =>
            {
                FrontEndScene.TapContinue();
                if (FrontEndOnboarding.Instance != null)
                {
                    step = (FrontEndOnboarding.OnboardingStep)FrontEndOnboarding.Instance.DEBUG__GetOnboardingProgress();
                }
                return GameHost.firstError != null || GameHost.IsSceneLoaded("PVP_Map1");
            }, 1200));
            Assert.Null(GameHost.firstError);
            string launched = MissionManager.Instance.CurrentMission.name + ", step " + step;

            // The mission scene's script (MultiplayerMission.EstablishConnection in training).
            MultiplayerManager.Instance.RandomizeName = false;
            MultiplayerManager.Instance.EstablishConnection(false, null, null);
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstError != null || MultiplayerManager.Instance.decks.Length == 2, 300));
            Assert.Null(GameHost.firstError);
            return launched + ", deck " + deck + ", bot " + MultiplayerManager.Instance.Bot.name + " named " + MultiplayerManager.Instance.missionStatus.EnemyPlayerInfo.name;
        }
    }

    /// <summary>
    /// A player whose fourth training match has given its crate (the onboarding's last step saved)
    /// gets the "ONBOARDING COMPLETE" popup on the PVP screen; tapping its background closes it and
    /// runs its continue action, which ends the onboarding, rather than closing it and leaving the
    /// onboarding unfinished.
    /// </summary>
    [Fact]
    public void TappingTheBackgroundOfTheOnboardingCompletePopupEndsTheOnboarding()
    {
        Assert.Equal("ONBOARDING COMPLETE, then step End", World.Run<int, string>(CompleteBody, 0));
    }

    private static string CompleteBody(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.BootToFrontEnd();
            FrontEndScene.SaveOnboardingProgress(FrontEndOnboarding.OnboardingStep.FinishedOnboarding);
            FrontEndScene.Place(false);
            EngineLoop.Step();

            // The PVP screen's OnboardingTrigger, on showing the screen.
            FrontEndOnboarding.Instance.SetTrigger(FrontEndOnboarding.TriggerType.EnteredPvpScreen);
            GenericPopup popup = null;
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstError != null || (popup = Object.FindObjectOfType<GenericPopup>()) != null, 300));
            Assert.Null(GameHost.firstError);
            string title = popup.titleText.text;

            PopupManager.Instance.TappedBackground();
            EngineLoop.RunUntil(() => GameHost.firstError != null, 120);
            Assert.Null(GameHost.firstError);
            FrontEndOnboarding.OnboardingStep step = (FrontEndOnboarding.OnboardingStep)FrontEndOnboarding.Instance.DEBUG__GetOnboardingProgress();
            return title + ", then step " + step;
        }
    }
}
