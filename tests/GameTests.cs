/*
 * Runs the game through TestGame to check the screen flow: backstory, main menu, intro movie, rap
 * battle, score, win movie and back again, plus the no-speech and mic-test screens and the sound
 * events. The tests step frames by milliseconds, press keys, read pixels and named fields, and say
 * words to the speech recognizer. Each test builds its own game in a using block;
 * StartWithRecognizer chooses the recognizer's culture and StartBattle walks straight into the
 * battle. Because the tests touch process-wide state, they run one at a time.
 */
using System;
using System.Globalization;
using System.Threading;
using HeartBEATBoxV.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xna.Common.Core.Events.SystemEvents;
using Xunit;

namespace HeartBEATBoxV.Tests
{
    /// <summary>
    /// Parallel runs are disabled because these tests change process-wide state: an environment
    /// variable, the current culture, console output and the recognizer's single standard-input
    /// reader.
    /// </summary>
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection
    {
    }

    [Collection("Game")]
    public class GameTests
    {
        /// <summary>
        /// CurrentTimeStampIndex is read off this type rather than off a game's state instance, as
        /// a field the battle type holds.
        /// </summary>
        private static readonly Type Battle = typeof(Game1).Assembly.GetType("HeartBEATBoxV.GameStates.GameStateRapBattleA");

        private static TestGame StartWithRecognizer(string culture)
        {
            var region = CultureInfo.CurrentCulture;
            // The recognizer reads this variable only when it is constructed, so the value matters
            // only while new TestGame() runs. Both the variable and the culture are restored in
            // finally, even if construction throws. An en-GB recognizer against the en-US culture,
            // or "none", starts the game on the no-speech screen.
            Environment.SetEnvironmentVariable("SPEECH_RECOGNIZER_CULTURE", culture);
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                return new TestGame();
            }
            finally
            {
                CultureInfo.CurrentCulture = region;
                Environment.SetEnvironmentVariable("SPEECH_RECOGNIZER_CULTURE", null);
            }
        }

        private static TestGame StartBattle()
        {
            var game = new TestGame();
            game.Press(Keys.Enter);
            game.Press(Keys.Enter);
            game.Press(Keys.Enter);
            Assert.Equal("GameStateRapBattleA", game.State);
            return game;
        }

        /// <summary>Says the words to the recognizer, and gives what the game wrote meanwhile.</summary>
        private static string Say(string words)
        {
            return TestGame.CaptureConsole(written =>
            {
                TestGame.Say(words);
                // The recognizer reports on its own reader thread, so the test polls the captured
                // output for up to 1000 ms, and the extra 100 ms lets later writes land. If
                // nothing is recognized, the whole second passes.
                SpinWait.SpinUntil(() => written().Contains("Recognized:"), 1000);
                Thread.Sleep(100);
            });
        }

        private static Texture2D Overlay(TestGame game)
        {
            // This field is non-null while a sound's overlay picture is showing, and null once it
            // has timed out.
            return TestGame.Get<Texture2D>(game, "SFXImage");
        }

        [Fact]
        public void StartOpensTheWindowOnTheBackstoryFadingInFromBlack()
        {
            using (var game = new TestGame())
            {
                // A single pixel at the bottom centre of the 1366×768 back buffer.
                var area = new Rectangle(683, 740, 1, 1);
                Assert.Equal(new Point(1366, 768), new Point(game.GraphicsDevice.PresentationParameters.BackBufferWidth, game.GraphicsDevice.PresentationParameters.BackBufferHeight));
                Assert.Equal("GameStateBackstory", game.State);
                // After one 16 ms frame the pixel is still near black (blue at most 10); after 1.5
                // s more the fade-in has reached the backstory's colour.
                game.Step(16);
                Assert.InRange(game.Pixels(area)[0].B, 0, 10);
                game.Step(1500);
                Assert.Equal(new Color(32, 48, 96), game.Pixels(area)[0]);
            }
        }

        [Fact]
        public void AnEnGbRecognizerOnAnotherRegionStartsOnNoSpeech()
        {
            using (var game = StartWithRecognizer("en-GB"))
            {
                Assert.Equal("GameStateNoSpeech", game.State);
                game.Press(Keys.Escape);
                Assert.True(game.ExitRequested);
            }
        }

        [Fact]
        public void WithNoRecognizerInstalledTheGameStartsOnNoSpeechAndEnterPlaysTheBattle()
        {
            using (var game = StartWithRecognizer("none"))
            {
                Assert.Equal("GameStateNoSpeech", game.State);
                // Without speech, four Enters reach the battle, and there Enter advances one
                // phrase as a heard word would.
                for (int screen = 1; screen <= 4; screen++) game.Press(Keys.Enter);
                Assert.Equal("GameStateRapBattleA", game.State);
                game.Press(Keys.Enter);
                Assert.Equal(1, game.Player.CurrentRapPhrase);
            }
        }

        [Fact]
        public void BackstoryGoesToTheMenuOnEnterOrAfter20Seconds()
        {
            using (var game = new TestGame())
            {
                game.Press(Keys.Enter);
                Assert.Equal("GameStateMainMenu", game.State);
            }
            using (var game = new TestGame())
            {
                // The threshold is 20 s: at 19.9 s the backstory still shows, and 200 ms later the
                // menu does.
                game.Step(19900);
                Assert.Equal("GameStateBackstory", game.State);
                game.Step(200);
                Assert.Equal("GameStateMainMenu", game.State);
            }
        }

        [Fact]
        public void MainMenuResetsThePlayerAndStartsTheIntroOrQuits()
        {
            using (var game = new TestGame())
            {
                // Progress is set to nonzero here so the test can see that the rap and the phrase
                // are back at zero once the first Enter brings up the menu.
                game.Player.CurrentRapId = 2;
                game.Player.CurrentRapPhrase = 5;
                game.Press(Keys.Enter);
                Assert.Equal(new[] { 0, 0 }, new[] { game.Player.CurrentRapId, game.Player.CurrentRapPhrase });
                game.Press(Keys.Enter);
                Assert.Equal("GameStatePlayIntroMovie", game.State);
            }
            using (var game = new TestGame())
            {
                game.Press(Keys.Enter);
                game.Press(Keys.Escape);
                Assert.True(game.ExitRequested);
            }
        }

        [Fact]
        public void IntroMoviePlaysOnceThenTheBattleBegins()
        {
            using (var game = new TestGame())
            {
                game.Press(Keys.Enter);
                game.Press(Keys.Enter);
                // One frame confirms the movie is playing. The video reports Playing only for its
                // duration, so the screen then moves on by itself.
                game.Step(16);
                Assert.Equal("GameStatePlayIntroMovie", game.State);
                game.StepUntil(() => game.State != "GameStatePlayIntroMovie");
                Assert.Equal("GameStateRapBattleA", game.State);
            }
        }

        [Fact]
        public void RapBattleFollowsTheSongAndMovesOnWhenTheFinalWordIsHeard()
        {
            using (var game = StartBattle())
            {
                // The test waits for the song's second timestamp and then 1.5 s more, by which
                // time the first phrase's final word is drawn in red there.
                game.StepUntil(() => TestGame.Get<int>(Battle, "CurrentTimeStampIndex") == 1);
                game.Step(1500);
                Assert.True(TestGame.AnyRed(game.Pixels(new Rectangle(580, 120, 120, 60))), "the final word");

                // The recognizer trims and matches without regard to case, and it reports the
                // grammar's own lower-case phrase.
                Assert.Contains("Recognized:face", Say("FACE "));
                // The recognizer's thread only flags the word; the game moves on in its own Update.
                Assert.Equal(0, game.Player.CurrentRapPhrase);
                game.Step(16);
                Assert.Equal(1, game.Player.CurrentRapPhrase);
                Assert.NotNull(Overlay(game));

                // Seven Enters pass phrases 1 to 7, and after the last one the battle ends on the
                // score screen.
                for (int phrase = 2; phrase <= 8; phrase++) game.Press(Keys.Enter);
                Assert.Equal("GameStateScore", game.State);
            }
        }

        [Fact]
        public void RapBattleIgnoresAWordThatIsNotTheCurrentPhrases()
        {
            using (var game = StartBattle())
            {
                // The word is in the grammar, so it is recognized, but it is not the current
                // phrase's final word, so the phrase stays at 0.
                Assert.Contains("Recognized:taste", Say("taste"));
                game.Step(16);
                Assert.Equal(0, game.Player.CurrentRapPhrase);
            }
        }

        [Fact]
        public void RapBattleDrawsThePlayersLastThreeFramesFromTheSecondStrip()
        {
            using (var game = StartBattle())
            {
                var state = game.CurrentState;
                game.Step(1500);
                // playerFrame is a field of the battle instance; frame 3 is drawn from the second
                // strip, whose colour shows at (800, 300).
                game.StepUntil(() => TestGame.Get<int>(state, "playerFrame") == 3);
                Assert.Equal(new Color(224, 192, 96), game.Pixels(new Rectangle(800, 300, 1, 1))[0]);
            }
        }

        [Fact]
        public void ABattleAndScoreEnteredAgainStartAfreshAndTheRecognizerStopsBetween()
        {
            using (var game = StartBattle())
            {
                game.StepUntil(() => TestGame.Get<int>(Battle, "CurrentTimeStampIndex") == 1);
                // W ends the battle, and a word said afterwards goes unrecognized, which shows the
                // recognizer has stopped.
                game.Press(Keys.W);
                Assert.DoesNotContain("Recognized:", Say("face"));
                // There are twelve steps of 2501 ms: eleven crowd sounds on the score screen, then
                // the switch to the win movie.
                for (int n = 1; n <= 12; n++) game.Step(2501);
                Assert.Equal("GameStatePlayWinMovie", game.State);

                // Three Enters lead from the win movie back into the battle, where
                // CurrentTimeStampIndex reads 0 again.
                for (int screen = 1; screen <= 3; screen++) game.Press(Keys.Enter);
                Assert.Equal("GameStateRapBattleA", game.State);
                Assert.Equal(0, TestGame.Get<int>(Battle, "CurrentTimeStampIndex"));
                game.Press(Keys.W);
                Assert.Equal("GameStateScore", game.State);
            }
        }

        [Fact]
        public void RapBattleShowsAnOverlayOnCAndEndsOnW()
        {
            using (var game = StartBattle())
            {
                game.Press(Keys.C);
                Assert.NotNull(Overlay(game));
                game.Press(Keys.W);
                Assert.Equal("GameStateScore", game.State);
            }
        }

        [Fact]
        public void ScorePlaysElevenCrowdSoundsThenTheWinMovie()
        {
            using (var game = StartBattle())
            {
                game.Press(Keys.W);
                // Each step of just over 2.5 s plays the next crowd sound, cray01 through cray11,
                // with its picture; the twelfth step moves on to the win movie.
                for (int n = 1; n <= 11; n++)
                {
                    game.Step(2501);
                    Assert.True(game.Loaded("SFX/cray0" + n) && game.Loaded("Sprites/cray0" + n), "crowd sound " + n);
                    Assert.NotNull(Overlay(game));
                }
                Assert.Equal("GameStateScore", game.State);
                game.Step(2501);
                Assert.Equal("GameStatePlayWinMovie", game.State);
            }
            using (var game = StartBattle())
            {
                game.Press(Keys.W);
                // Enter skips the remaining crowd sounds.
                game.Press(Keys.Enter);
                Assert.Equal("GameStatePlayWinMovie", game.State);
            }
        }

        [Fact]
        public void WinMoviePlaysOnceThenTheMenuReturns()
        {
            using (var game = StartBattle())
            {
                game.Press(Keys.W);
                game.Press(Keys.Enter);
                game.Step(16);
                Assert.Equal("GameStatePlayWinMovie", game.State);
                game.StepUntil(() => game.State != "GameStatePlayWinMovie");
                Assert.Equal("GameStateMainMenu", game.State);
            }
        }

        [Fact]
        public void MicTestWithAMicrophonePlaysASoundAndEnterReturnsToTheMenu()
        {
            // With an en-GB recognizer the game starts on the no-speech screen, and Enter there
            // opens the mic test.
            using (var game = StartWithRecognizer("en-GB"))
            {
                game.Press(Keys.Enter);
                Assert.Equal("GameStateMicTest", game.State);
                game.Step(16);
                Assert.NotNull(Overlay(game));
                game.Press(Keys.Enter);
                Assert.Equal("GameStateMainMenu", game.State);
            }
        }

        [Fact]
        public void SoundEventsPlayAndShowTheirOverlayForOneAndAHalfSeconds()
        {
            using (var game = new TestGame())
            {
                // -5 is PlaySFX's id and pool key. The event's fields are filled in after it is
                // raised, and it is handled on the next Update; soundType 1 with soundId 3 loads
                // cray03's sound and sprite.
                var melodic = game.Events.RaiseEvent<PlaySFX>(-5, true);
                melodic.soundType = 1;
                melodic.soundId = 3;
                game.Step(16);
                Assert.True(game.Loaded("SFX/cray03") && game.Loaded("Sprites/cray03"));
                Assert.NotNull(Overlay(game));
                game.Step(1500);
                Assert.Null(Overlay(game));

                // soundType 2 plays checkyourself; a PlayVFX (-7) is raised in the same frame.
                game.Events.RaiseEvent<PlaySFX>(-5, true).soundType = 2;
                game.Events.RaiseEvent<PlayVFX>(-7, true);
                game.Step(16);
                Assert.True(game.Loaded("SFX/checkyourself"));
                Assert.NotNull(Overlay(game));

                // QuitGame (-1) makes the game request exit on its next Update.
                game.Events.RaiseEvent<QuitGame>(-1, true);
                game.Step(16);
                Assert.True(game.ExitRequested);
            }
        }

        [Fact]
        public void QueuedThunderPlaysOnceItsDelayHasRunOut()
        {
            using (var game = new TestGame())
            {
                Func<bool> thunder = () => game.Loaded("SFX/ThunderClap") || game.Loaded("SFX/ThunderRoll") || game.Loaded("SFX/ThunderClap2");
                // QueueThunder(100) holds the sound back 100 ms: at 50 ms no thunder sound is
                // loaded, and at 100 ms one of the three is.
                TestGame.Get<AudioManager>(game, "m_AudioManager").QueueThunder(100);
                game.Step(50);
                Assert.False(thunder());
                game.Step(50);
                Assert.True(thunder());
            }
        }

        [Fact]
        public void AnUnknownMusicTrackIsOnlyLogged()
        {
            using (var game = new TestGame())
            {
                var output = TestGame.CaptureConsole(written =>
                {
                    // Track 9 has no entry, so handling the event only writes a log line.
                    game.Events.RaiseEvent<PlayMusic>(-6, true).trackId = 9;
                    game.Step(16);
                });
                Assert.Contains("Music track not in dictionary", output);
            }
        }
    }
}
