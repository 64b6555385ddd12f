// The start: does the host's part on the engine stand-in. It builds the scene that the editor would
// hold, runs frames in real time, prints each new line of the story and turns typed lines into
// clicks.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Host {

    /// <summary>Builds the scene in plain code and returns its GameManager.</summary>
    public static GameManager BuildScene() {
        PlayerLoop.Clear();
        // Prefabs wait under an inactive object, so they get no Start or Update.
        var prefabs = new GameObject( "Prefabs" );
        prefabs.SetActive( false );

        GameManager gm = new GameObject( "GameManager" ).AddComponent<GameManager>();
        gm.MediCover = new GameObject( "MediCover" );
        gm.IntroContent = new GameObject( "IntroContent" );
        gm.StoryContent = new GameObject( "StoryContent" );
        gm.ContentGO = Child( "ContentGO", gm.StoryContent );
        // Story lines get three buttons and system lines get one. Story checks the typed number
        // against Options.Length, so a system line accepts only 1.
        gm.RoomPrefab = Room( "RoomPrefab", prefabs, 3 );
        gm.SystemPrefab = Room( "SystemPrefab", prefabs, 1 );
        RoomManager system = gm.SystemPrefab.GetComponent<RoomManager>();
        system.System = true;
        system.OptionTexts[0].text = "Resume";

        GameObject sprite = Child( "SpritePrefab", prefabs );
        sprite.AddComponent<SpriteRenderer>();
        GameObject emot = Child( "EmotPrefab", prefabs );
        EmotManager em = emot.AddComponent<EmotManager>();
        em.moveanim = emot.AddComponent<Animator>();
        em.PulsateGO = Child( "PulsateGO", emot );
        em.pulseanim = em.PulsateGO.AddComponent<Animator>();
        em.SpritePrefab = sprite;
        // Twelve sprites at ObjectPerTexture 2 give 24 sprite objects per tile, which the tests
        // count and read as three groups of four, one group per dream.
        em.Sprites = new Sprite[12];
        for( int i = 0; i < 12; ++i ) {
            em.Sprites[i] = new Sprite { name = "Blank" + i };
        }
        em.FrontCalm = new[] { new Color( 0.6f, 0.8f, 1f ), new Color( 1f, 0.9f, 0.6f ), new Color( 0.8f, 0.8f, 0.8f ) };
        em.FrontUpset = new[] { new Color( 0.3f, 0f, 0.4f ), new Color( 1f, 0.2f, 0f ), new Color( 0.2f, 0.2f, 0.2f ) };
        em.MaxDist = new[] { 0.5f, 1f, 1.5f };
        em.MaxRot = new[] { 30f, 90f, 180f };
        em.CenterPoint = new[] { 0f, 0.33f, 0.66f, 1f };
        em.ObjectPerTexture = 2;
        gm.EmotPrefab = emot;
        gm.EmotsGO = new GameObject( "EmotsGO" );
        // With these three values the tests expect 15 tiles under EmotsGO.
        gm.xdir = 2;
        gm.ydir = 1;
        gm.step = 4f;

        gm.MinSys = 0.8f;
        gm.MaxSys = 1.2f;
        gm.EmotionTransition = 0.5f;
        gm.ConBack = new GameObject( "ConBack" ).AddComponent<SpriteRenderer>();
        gm.ConBack.color = new Color( 0.1f, 0.3f, 0.1f );
        // The tests see reconnect prompts 1/7 to 7/7, then GAME OVER on the eighth death in one
        // dream.
        gm.MaxReconnect = 7;

        GameObject sounds = Child( "Sounds", gm.gameObject );
        gm.ButtonClick = sounds.AddComponent<AudioSource>();
        // Only ButtonClick gets its clip here; the tests see the game put clips on the other
        // sources, such as ConnectLong on ConnectNoise at login.
        gm.ButtonClick.clip = Clip( "ButtonClick" );
        gm.BreathingSound = sounds.AddComponent<AudioSource>();
        gm.BeepingSound = sounds.AddComponent<AudioSource>();
        gm.ConnectNoise = sounds.AddComponent<AudioSource>();
        gm.ConnectBeep = sounds.AddComponent<AudioSource>();
        gm.RegularBreath = new[] { Clip( "RegularBreath" ) };
        gm.CalmBreath = new[] { Clip( "CalmBreath" ) };
        gm.ScaredBreath = new[] { Clip( "ScaredBreath" ) };
        gm.SupriseBreath = new[] { Clip( "SupriseBreath" ) };
        gm.WakeUp = Clip( "WakeUp" );
        gm.MinBreath = 3f;
        gm.MaxBreath = 6f;
        gm.Beeps = new[] { Clip( "Beep" ), Clip( "BeepHigh" ) };
        gm.MinBeep = 1f;
        gm.MaxBeep = 3f;
        gm.ConnectLong = Clip( "ConnectLong" );
        gm.ConnectShort = Clip( "ConnectShort" );
        gm.BeepConnect = Clip( "BeepConnect" );
        gm.BeepLost = Clip( "BeepLost" );

        BackMgr back = new GameObject( "Backdrop" ).AddComponent<BackMgr>();
        back.backspr = back.gameObject.AddComponent<SpriteRenderer>();
        back.BackCalm = new[] { new Color( 0.2f, 0.4f, 0.6f ), new Color( 0.9f, 0.8f, 0.5f ), new Color( 0.1f, 0.1f, 0.2f ) };
        back.BackUpset = new[] { new Color( 1f, 0.1f, 0.1f ), new Color( 0.5f, 0.1f, 0f ), new Color( 0.4f, 0f, 0f ) };

        Box( gm.IntroContent, "I agree that the implant reads my dreams.", true );
        Box( gm.IntroContent, "I let the clinic sell my dreams to advertisers.", false );
        Box( gm.IntroContent, "I am rested and ready to sleep.", true );
        return gm;
    }

    static GameObject Child( string name, GameObject parent ) {
        var go = new GameObject( name );
        go.transform.SetParent( parent.transform );
        return go;
    }

    static GameObject Room( string name, GameObject parent, int buttons ) {
        GameObject go = Child( name, parent );
        RoomManager rm = go.AddComponent<RoomManager>();
        rm.MainText = Child( "MainText", go ).AddComponent<TextMeshProUGUI>();
        rm.Options = new GameObject[buttons];
        rm.OptionTexts = new TextMeshProUGUI[buttons];
        for( int i = 0; i < buttons; ++i ) {
            rm.Options[i] = Child( "Option" + ( i + 1 ), go );
            rm.OptionTexts[i] = Child( "Label", rm.Options[i] ).AddComponent<TextMeshProUGUI>();
        }
        return go;
    }

    static AudioClip Clip( string name ) {
        // A blank placeholder that only carries a length.
        return new AudioClip( name, 1f );
    }

    /// <summary>
    /// TargetCheck is the state each box must hold for a login to succeed; the tests set every box
    /// to it before a login that goes through.
    /// </summary>
    static void Box( GameObject intro, string label, bool target ) {
        GameObject go = Child( "Box", intro );
        TestScript ts = go.AddComponent<TestScript>();
        ts.Check = go.AddComponent<Toggle>();
        ts.Label = go.AddComponent<Text>();
        ts.Label.text = label;
        ts.TargetCheck = target;
    }

    /// <summary>The line at this index under ContentGO.</summary>
    public static RoomManager Line( GameManager gm, int index ) {
        return gm.ContentGO.transform.GetChild( index ).gameObject.GetComponent<RoomManager>();
    }

    /// <summary>The newest line under ContentGO, or null before the story starts.</summary>
    public static RoomManager Newest( GameManager gm ) {
        int count = gm.ContentGO.transform.childCount;
        return count == 0 ? null : Line( gm, count - 1 );
    }

    static bool HasButtons( RoomManager rm ) {
        // Null, before the story starts, gives false, and so does a line whose buttons are all
        // hidden.
        return rm != null && Array.Exists( rm.Options, o => o.activeSelf );
    }

    static void ShowBoxes( GameManager gm, bool colours ) {
        TestScript[] boxes = gm.IntroContent.GetComponentsInChildren<TestScript>();
        for( int i = 0; i < boxes.Length; ++i ) {
            Color c = boxes[i].Label.color;
            // A refused login turns labels yellow, Color(1, 1, 0), whose blue 0 is below red 1.
            // The normal 241/255 grey has equal channels, so it reads as light grey.
            string shown = c.b < c.r ? "yellow" : "light grey";
            Console.WriteLine( "  " + ( i + 1 ) + ". [" + ( boxes[i].Check.isOn ? "x" : " " ) + "] " + boxes[i].Label.text + ( colours ? "  (label " + shown + ")" : "" ) );
        }
    }

    static void Intro( GameManager gm, string line ) {
        TestScript[] boxes = gm.IntroContent.GetComponentsInChildren<TestScript>();
        // LoginClicked hides IntroContent on success, so an intro still active afterwards means
        // the boxes were wrong.
        if( line == "login" ) {
            gm.LoginClicked();
            if( gm.IntroContent.activeSelf ) {
                Console.WriteLine( "Login refused." );
                ShowBoxes( gm, true );
            }
        } else if( int.TryParse( line, out int n ) && n >= 1 && n <= boxes.Length ) {
            boxes[n - 1].Check.isOn = !boxes[n - 1].Check.isOn;
            ShowBoxes( gm, false );
        } else {
            Console.WriteLine( "Type a box's number to tick or untick it, or login." );
        }
    }

    static void Story( GameManager gm, string line ) {
        RoomManager rm = Newest( gm );
        // Story runs only after HasButtons has found a shown button on the newest line, so rm is
        // not null here. The activeSelf test rejects a hidden button, such as 3 on a line that
        // shows two.
        if( int.TryParse( line, out int n ) && n >= 1 && n <= rm.Options.Length && rm.Options[n - 1].activeSelf ) {
            rm.OptionClick( n - 1 );
        } else {
            Console.WriteLine( "Type the number of a choice shown." );
        }
    }

    /// <summary>
    /// printed counts the lines already written and is passed back in on the next call, so each
    /// line prints once, with the buttons shown at that moment.
    /// </summary>
    static int PrintNew( GameManager gm, int printed ) {
        for( ; printed < gm.ContentGO.transform.childCount; ++printed ) {
            RoomManager rm = Line( gm, printed );
            Console.WriteLine( rm.System ? "  >> " + rm.MainText.text : Environment.NewLine + rm.MainText.text );
            for( int i = 0; i < rm.Options.Length; ++i ) {
                if( rm.Options[i].activeSelf ) Console.WriteLine( "  " + ( i + 1 ) + ". " + rm.OptionTexts[i].text );
            }
        }
        return printed;
    }

    public static void Main() {
        GameManager gm = BuildScene();
        var typed = new ConcurrentQueue<string>();
        // The reader thread sets this once, when standard input ends. Volatile keeps the main loop
        // from reading a stale false.
        bool inputDone = false;
        var reader = new Thread( () => {
            string line;
            while( ( line = Console.ReadLine() ) != null ) {
                if( line.Trim().Length > 0 ) typed.Enqueue( line.Trim() );
            }
            Volatile.Write( ref inputDone, true );
        } );
        // A background thread lets the process end from the main loop while ReadLine is still
        // blocked.
        reader.IsBackground = true;
        reader.Start();

        // A zero-length frame runs every Start without moving the clock, so each behaviour has
        // started before the first prompt.
        PlayerLoop.Frame( 0f );
        Console.WriteLine( "Before the session, tick the boxes that are true by typing their numbers, then type login." );
        ShowBoxes( gm, false );
        var watch = Stopwatch.StartNew();
        double last = 0;
        int printed = 0;
        while( true ) {
            Thread.Sleep( 20 );
            double now = watch.Elapsed.TotalSeconds;
            // The frame length is the measured time since the last frame, not the 20 ms asked of
            // Sleep, so the game's timers follow real time.
            PlayerLoop.Frame( (float)( now - last ) );
            last = now;
            printed = PrintNew( gm, printed );
            bool done = Volatile.Read( ref inputDone );
            // A choice waits until the newest line shows its buttons.
            bool ready = gm.IntroContent.activeSelf || HasButtons( Newest( gm ) );
            // At most one typed line is taken per frame, and only when a choice can be made, so
            // Update sees each click before the next one arrives.
            if( ready && typed.TryDequeue( out string next ) ) {
                if( gm.IntroContent.activeSelf ) Intro( gm, next ); else Story( gm, next );
            } else if( done && PlayerLoop.Coroutines == 0 ) {
                break;
            }
        }
    }
}
