/*
 * Plays the example's scene under xUnit: each test gets a fresh scene from Host.BuildScene, then
 * drives PlayerLoop.Frame itself, so game time moves only by the seconds each call passes.
 * ClickLogin, Login, Settle and Pick form one path: a first frame starts the behaviours, the boxes
 * are set, login is pressed, and each choice is clicked by its shown number and played out until
 * no coroutine waits. Assertions then read the story as the MainText of ContentGO's children,
 * GameManager's numbers, sprite and backdrop colours, and whether each AudioSource counts as
 * playing at the current clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's scene is shared, so tests run one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>Each job of ../shared/JOBS.md played through the example's scene.</summary>
public class JobTests {
    /// <summary>
    /// xUnit makes a new instance for each test, so this rebuilds the scene before every test, and
    /// BuildScene's Clear resets the shared clock and coroutines.
    /// </summary>
    readonly GameManager gm = Host.BuildScene();

    /// <summary>
    /// GetComponentsInChildren skips inactive objects, so this is empty once a successful login has
    /// hidden IntroContent.
    /// </summary>
    TestScript[] Boxes => gm.IntroContent.GetComponentsInChildren<TestScript>();
    RoomManager Newest => Host.Newest( gm );

    List<RoomManager> Lines() {
        return Enumerable.Range( 0, gm.ContentGO.transform.childCount ).Select( i => Host.Line( gm, i ) ).ToList();
    }

    List<string> Texts( int from ) => Lines().Skip( from ).Select( rm => rm.MainText.text ).ToList();

    static bool Shown( RoomManager rm, int option ) => rm.Options[option].activeSelf;

    // Runs one-second frames until no coroutine is left, and one more for Update to see the end.
    void Settle() {
        // The do form runs a frame even when no coroutine is waiting, as after a click that opened
        // the next room at once.
        do PlayerLoop.Frame( 1f ); while( PlayerLoop.Coroutines > 0 );
        PlayerLoop.Frame( 1f );
    }

    // Puts every box right and presses Login, after the first frame has started the scene.
    void ClickLogin() {
        PlayerLoop.Frame( 1f );
        foreach( TestScript ts in Boxes ) ts.Check.isOn = ts.TargetCheck;
        gm.LoginClicked();
    }

    void Login() {
        ClickLogin();
        Settle();
    }

    // Clicks choices by their shown numbers, each played out.
    void Pick( params int[] options ) {
        foreach( int o in options ) {
            Newest.OptionClick( o - 1 );
            Settle();
        }
    }

    static void SameColor( Color expected, Color actual ) {
        Assert.Equal( expected.r, actual.r, 4 );
        Assert.Equal( expected.g, actual.g, 4 );
        Assert.Equal( expected.b, actual.b, 4 );
    }

    /// <summary>
    /// Mixes the two colours linearly by e. For example, with red 0.2 calm and 1 upset, e = 0.2
    /// gives 0.2 × 0.8 + 1 × 0.2 = 0.36.
    /// </summary>
    static Color Blend( Color calm, Color upset, float e ) {
        return new Color( calm.r * ( 1f - e ) + upset.r * e, calm.g * ( 1f - e ) + upset.g * e, calm.b * ( 1f - e ) + upset.b * e );
    }

    [Fact]
    public void Job1_LoginChecksEveryBoxThenConnects() {
        PlayerLoop.Frame( 1f );
        TestScript mustTick = Boxes.First( b => b.TargetCheck );
        TestScript mustStayClear = Boxes.First( b => !b.TargetCheck );
        mustStayClear.Check.isOn = true;
        gm.LoginClicked();
        Assert.True( gm.IntroContent.activeSelf );
        Assert.False( gm.StoryContent.activeSelf );
        // One box is wrong in each direction, and both labels turn yellow.
        Assert.Equal( new Color( 1f, 1f, 0f ), mustTick.Label.color );
        Assert.Equal( new Color( 1f, 1f, 0f ), mustStayClear.Label.color );

        foreach( TestScript ts in Boxes ) ts.Check.isOn = ts.TargetCheck;
        gm.LoginClicked();
        // Once every box matches, the label returns to 241/255 grey, and the story side replaces
        // the intro and cover at once with one line already under ContentGO.
        Assert.Equal( new Color( 241f / 255f, 241f / 255f, 241f / 255f ), mustTick.Label.color );
        Assert.False( gm.MediCover.activeSelf );
        Assert.False( gm.IntroContent.activeSelf );
        Assert.True( gm.StoryContent.activeSelf );
        Assert.Single( Lines() );
        // The second console line needs more than one second: a 1.3-second frame brings it in, and
        // Settle plays out the rest.
        PlayerLoop.Frame( 1.3f );
        Assert.Equal( 2, Lines().Count );
        Settle();
        Assert.Equal( new[] { "Establishing connection on socket 40523.",
            "Patient implant signal detected and stable [24-B32-Er3 v24.234beta].",
            "Connection stable. Analyzing incoming thoughts started." }, Texts( 0 ).Take( 3 ) );
        // Index 3 is the first dream room, after the three console lines; it shows two of its
        // three buttons.
        RoomManager room = Lines()[3];
        Assert.StartsWith( "I finished it finally", room.MainText.text );
        Assert.True( Shown( room, 0 ) && Shown( room, 1 ) && !Shown( room, 2 ) );
        Assert.Equal( "elevator...", room.OptionTexts[1].text );
    }

    [Fact]
    public void Job2_ChoiceMovesFeelingAndOpensTheNextRoomAfterTheMildLines() {
        Login();
        RoomManager first = Newest;
        first.OptionClick( 0 );
        Assert.False( Shown( first, 0 ) || Shown( first, 1 ) );
        Assert.Equal( 8, gm.Feeling );
        // The pairs of Feeling and TargetEmotion asserted in this file, (8, 0.2), (10, 0) and (0,
        // 1), all lie on (10 - Feeling) / 10.
        Assert.Equal( 0.2f, gm.TargetEmotion, 4 );
        Settle();
        Assert.Equal( new[] { "Connection unstable.", "Restarted protocol #A134 successfully.",
            "I open the right door and enter. Strange. I came back to the same office area where I was." }, Texts( 4 ) );
    }

    [Fact]
    public void ScoreBandsPickTheLinesAndFeelingStaysUnderTen() {
        Login();
        Pick( 1 );
        int before = Lines().Count;
        // From Feeling 8, the -5 choice leaves 3.
        Pick( 3 ); // scored -5
        Assert.Equal( new[] { "Connection unstable.", "Trying auto recovery.", "Pinging socket 40523...",
            "Found signal. Connection reastablished." }, Texts( before ).Take( 4 ) );
        Assert.Equal( 3, gm.Feeling );

        // Scores of 0 or more open the next room at once, with no frame between.
        Newest.OptionClick( 2 );
        Assert.StartsWith( "I sit down on the floor.", Newest.MainText.text );
        Newest.OptionClick( 2 );
        Assert.Equal( 8, gm.Feeling );
        RoomManager brother = Newest;
        Assert.True( Shown( brother, 0 ) && Shown( brother, 1 ) && !Shown( brother, 2 ) );
        // 8 + 5 would give 13, but Feeling stops at 10, so TargetEmotion is 0.
        brother.OptionClick( 0 ); // scored +5
        Assert.Equal( 10, gm.Feeling );
        Assert.Equal( 0f, gm.TargetEmotion );
        Assert.DoesNotContain( Newest.Options, o => o.activeSelf );
    }

    [Fact]
    public void Job3_DeathResumesTheDreamUntilTheGameIsOver() {
        Login();
        Pick( 1, 3, 1 );
        List<string> texts = Texts( 0 );
        int dead = texts.IndexOf( "Call. Enter. Press zero. I'm trapped. I can't get out." );
        Assert.Equal( new[] { "Connection unstable.", "Patient implant 24-B32-Er3 v24.234beta not found!", "Auto recovery failed.",
            "Connection lost.", "Please try to reconnnect. 1/7" }, texts.Skip( dead + 1 ) );
        Assert.True( Shown( Newest, 0 ) );
        Assert.Equal( gm.BeepLost, gm.ConnectBeep.clip );

        int before = Lines().Count;
        // The reconnect line's one button resumes the dream: the connection lines play again and
        // the first room comes back.
        Newest.OptionClick( 0 );
        Settle();
        Assert.Equal( "Establishing connection on socket 40523.", Texts( before )[0] );
        Assert.StartsWith( "I finished it finally", Newest.MainText.text );

        // Deaths two to seven each leave a prompt with their count; the eighth death in the same
        // dream ends the game.
        for( int death = 2; death <= 7; ++death ) {
            Pick( 1, 3, 1 );
            Assert.Equal( "Please try to reconnnect. " + death + "/7", Newest.MainText.text );
            Newest.OptionClick( 0 );
            Settle();
        }
        Pick( 1, 3, 1 );
        Assert.Equal( new[] { "Connection unstable.", "Trying auto recovery.", "NULL pointer exception on translator interface.",
            "Patient implant crash? Connection lost.", "GAME OVER" }, Texts( Lines().Count - 5 ) );
        Assert.False( Shown( Newest, 0 ) );
    }

    [Fact]
    public void Job4_DreamsLeadIntoEachOtherAndEndAwake() {
        Login();
        Pick( 1, 3, 1 );
        Newest.OptionClick( 0 );
        Settle();
        Pick( 1, 3, 3, 3, 1 );
        List<string> texts = Texts( 0 );
        int end = texts.FindIndex( t => t.StartsWith( "I feel guilty." ) );
        Assert.Equal( new[] { "Brain activity entering stage 2 Theta.", "Low incoming thought activity.", "Waiting on next REM phase.",
            "REM phase started.", "I'm playing in the sand near the river, still as a kid. The sun warmly shines on my skin." }, texts.Skip( end + 1 ) );
        Assert.Equal( 1, gm.Dream );
        Assert.Equal( 10, gm.Feeling );

        // The -10 choice keeps Feeling at 0, and the death count starts again in a new dream.
        Pick( 1, 3 );
        Assert.Equal( 0, gm.Feeling );
        Assert.Equal( 1f, gm.TargetEmotion );
        Assert.Equal( "Please try to reconnnect. 1/7", Newest.MainText.text );
        Newest.OptionClick( 0 );
        Settle();

        // These picks finish dream 1, leaving Dream at 2, then walk dream 2 to its last choice.
        Pick( 1, 1, 1, 3, 2, 3, 3, 2, 1 );
        Assert.Equal( 2, gm.Dream );
        Pick( 1, 1, 3, 1, 1, 3 );
        Newest.OptionClick( 1 );
        // The wake-up breath plays once; no other breath follows it.
        int breaths = 0;
        bool was = gm.BreathingSound.isPlaying;
        // Counts rising edges of isPlaying over 150 one-second frames, long enough for many gaps
        // of MinBreath to MaxBreath seconds.
        for( int i = 0; i < 150; ++i ) {
            PlayerLoop.Frame( 1f );
            if( gm.BreathingSound.isPlaying && !was ) ++breaths;
            was = gm.BreathingSound.isPlaying;
        }
        Assert.Equal( 1, breaths );
        Assert.Equal( gm.WakeUp, gm.BreathingSound.clip );
        Assert.Equal( new[] { "REM phase ended.", "Patient AWAKE.", "Initiate auto disengage sequence. Closing socket 40523.",
            "Successfully disconnected.", "Thank You For Playing." }, Texts( Lines().Count - 5 ) );
        Assert.StartsWith( "I imagine the prime minister as a kid.", Texts( Lines().Count - 6 )[0] );
    }

    [Fact]
    public void Job5_BackdropFollowsTheEasedMood() {
        Login();
        Newest.OptionClick( 0 );
        PlayerLoop.Frame( 1f );
        // One second in, Emotion has moved from 0 toward the target 0.2 but has reached neither
        // end.
        Assert.InRange( gm.Emotion, 0.01f, 0.19f );
        for( int i = 0; i < 30; ++i ) PlayerLoop.Frame( 1f );
        // Thirty more seconds bring it exactly to the target, so the backdrop can be compared with
        // Blend at that value.
        Assert.Equal( gm.TargetEmotion, gm.Emotion );
        BackMgr back = GameObject.Find( "/Backdrop" ).GetComponent<BackMgr>();
        SameColor( Blend( back.BackCalm[0], back.BackUpset[0], gm.Emotion ), back.backspr.color );

        Pick( 3, 3, 3, 1 );
        PlayerLoop.Frame( 1f );
        // The same picks as in Job4 end the first dream with Feeling 10, so the backdrop shows
        // dream 1's calm colour exactly.
        SameColor( back.BackCalm[1], back.backspr.color );
    }

    [Fact]
    public void Job6_TilesShowTheDreamsGroupsByMood() {
        Login();
        Pick( 1, 3 );
        PlayerLoop.Frame( 1f );
        float e = gm.Emotion;
        Assert.True( e > 0.1f );
        EmotManager[] tiles = gm.EmotsGO.GetComponentsInChildren<EmotManager>();
        Assert.Equal( 15, tiles.Length );
        // The prefab's PulsateGO stays empty: sprites go only to the clones, whose PulsateGO
        // Instantiate remaps to each clone's own copy.
        Assert.Equal( 0, gm.EmotPrefab.GetComponent<EmotManager>().PulsateGO.transform.childCount );
        // Each tile starts its pulse at a random normalized time.
        Assert.All( tiles, tile => Assert.InRange( tile.pulseanim.time, 0f, 1f ) );
        foreach( EmotManager tile in tiles ) {
            // For example, Emotion 0.3 gives a move speed of 0.3 × 5 + 0.3 = 1.8.
            Assert.Equal( e * 5f + 0.3f, tile.moveanim.speed, 4 );
            Assert.Equal( e, tile.pulseanim.GetFloat( "Blend" ) );
            Transform pulse = tile.PulsateGO.transform;
            Assert.Equal( tile.transform, pulse.parent );
            Assert.Equal( 12 * tile.ObjectPerTexture, pulse.childCount );
            for( int k = 0; k < pulse.childCount; ++k ) {
                int group = k / tile.ObjectPerTexture;
                GameObject sprite = pulse.GetChild( k ).gameObject;
                Assert.Equal( tile.Sprites[group], sprite.GetComponent<SpriteRenderer>().sprite );
                // With ObjectPerTexture 2, child 9 is group 4, which belongs to dream 1 and so is
                // hidden while Dream is 0.
                Assert.Equal( group / 4 == gm.Dream, sprite.activeSelf );
                if( !sprite.activeSelf ) continue;
                SameColor( Blend( tile.FrontCalm[0], tile.FrontUpset[0], e ), sprite.GetComponent<SpriteRenderer>().color );
                // For example, at Emotion 0.3 a centre of 0.33 gives 1 - 0.03 / 0.3 = 0.9, while a
                // centre of 1 is 0.7 away, capped at 0.3, so its scale is 0.
                float scale = 1f - Math.Min( Math.Abs( tile.CenterPoint[group % 4] - e ), 0.3f ) / 0.3f;
                Assert.Equal( scale, sprite.transform.localScale.x, 4 );
            }
        }
    }

    [Fact]
    public void Job7_ConsoleIsOpaqueFlickersOrClearAndKeepsItsColour() {
        Color own = gm.ConBack.color;
        ClickLogin();
        PlayerLoop.Frame( 1f );
        // While connecting, the console is fully opaque in its own colour.
        Assert.Equal( 1f, gm.ConBack.color.a );
        SameColor( own, gm.ConBack.color );
        Settle();
        Assert.Equal( 0f, gm.ConBack.color.a );

        Newest.OptionClick( 0 );
        PlayerLoop.Frame( 0.1f );
        // Right after a click, a 0.1-second frame finds it flickering at an alpha between 0.4 and
        // 0.8.
        Assert.InRange( gm.ConBack.color.a, 0.4f, 0.8f );
        SameColor( own, gm.ConBack.color );
        Settle();
        Assert.Equal( 0f, gm.ConBack.color.a );

        Pick( 3, 1 );
        // With the earlier click, Pick(3, 1) completes the 1, 3, 1 path that dies, and the lost
        // connection leaves the console opaque.
        Assert.Equal( 1f, gm.ConBack.color.a );
    }

    [Fact]
    public void Job8_ClicksConnectsAndBeepsSound() {
        ClickLogin();
        Assert.True( gm.ButtonClick.isPlaying );
        Assert.Equal( gm.ConnectLong, gm.ConnectNoise.clip );
        Assert.True( gm.ConnectNoise.isPlaying );
        Assert.Equal( gm.BeepConnect, gm.ConnectBeep.clip );
        // ClickLogin's first frame put the clock at 1 before the click, so BeepConnect starts
        // between 1.7 and 1.9 seconds after the click.
        PlayerLoop.Frame( 1.7f );
        Assert.False( gm.ConnectBeep.isPlaying );
        PlayerLoop.Frame( 0.2f );
        Assert.True( gm.ConnectBeep.isPlaying );

        // Beeps come every MinBeep to MaxBeep seconds, mostly with the first clip.
        var starts = new List<(float time, AudioClip clip)>();
        bool was = gm.BeepingSound.isPlaying;
        for( float t = 0f; t < 200f; t += 0.25f ) {
            PlayerLoop.Frame( 0.25f );
            if( gm.BeepingSound.isPlaying && !was ) starts.Add( ( t, gm.BeepingSound.clip ) );
            was = gm.BeepingSound.isPlaying;
        }
        for( int i = 1; i < starts.Count; ++i ) {
            // The extra 0.25 s allows for the frame step at which a start is noticed.
            Assert.InRange( starts[i].time - starts[i - 1].time, gm.MinBeep, gm.MaxBeep + 0.25f );
        }
        int first = starts.Count( s => s.clip == gm.Beeps[0] );
        // Beeps[0] must account for more than half the starts, yet Beeps[1] must appear at least
        // once.
        Assert.True( first > starts.Count / 2 && first < starts.Count );

        // A strong upset plays the connect noise alone.
        Pick( 1 );
        // Here option 3 is the -5 choice.
        Newest.OptionClick( 2 );
        Assert.True( gm.ConnectNoise.isPlaying );
        Assert.False( gm.ConnectBeep.isPlaying );
    }

    [Fact]
    public void BreathsFollowTheMoodFlagsOneAtATime() {
        // A fixed 60-second gap keeps a scheduled regular breath from slipping between the flagged
        // ones.
        gm.MinBreath = 60f;
        gm.MaxBreath = 60f;
        Login();
        Assert.Equal( gm.RegularBreath[0], gm.BreathingSound.clip );
        Pick( 1, 3, 3, 3 ); // surprise, scared, none, calm
        // A 100-second clip keeps the source busy, so the flags from these choices queue up, then
        // play one at a time in the asserted order once it ends.
        gm.BreathingSound.clip = new AudioClip( "Long", 100f );
        gm.BreathingSound.Play();

        var breaths = new List<AudioClip>();
        AudioClip last = gm.BreathingSound.clip;
        bool was = true;
        while( breaths.Count < 4 ) {
            PlayerLoop.Frame( 0.5f );
            // A breath may start in the frame that the long one ends.
            if( gm.BreathingSound.isPlaying && ( !was || gm.BreathingSound.clip != last ) ) breaths.Add( gm.BreathingSound.clip );
            was = gm.BreathingSound.isPlaying;
            last = gm.BreathingSound.clip;
        }
        Assert.Equal( new[] { gm.ScaredBreath[0], gm.SupriseBreath[0], gm.CalmBreath[0], gm.RegularBreath[0] }, breaths );
    }
}
