/*
 * Runs the whole session: login, the branching dream story, the emotion level and the ambient
 * sound. LoginClicked starts the first dream. Each room is a RoomManager built from the Story
 * table, and a player's choice comes back through StoryOption. That changes Feeling and the target
 * emotion and picks a message code for PreSetupNewRoomAsynch. The coroutine prints system lines,
 * then builds the next room or stops. SetupNewRoom reacts to death and end markers by starting
 * another such sequence. Update eases Emotion toward its target, which other components read. It
 * also drives the console overlay alpha, breathing clips and beeps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Row index into Story and into the colour arrays of BackMgr and EmotManager. DreamSetup caps
    /// it at 2.
    /// </summary>
    public int Dream; // 0,1,2
    /// <summary>
    /// Column index into Story for the shown room; StoryOption takes it from the chosen option's
    /// LeaveTo.
    /// </summary>
    public int CurrentRoom;
    /// <summary>
    /// Clamped by StoryOption. It sets TargetEmotion as 1 - Feeling/10, so Feeling 7 gives 0.3.
    /// </summary>
    public int Feeling; // 0 - 10. Bad - Good

    public GameObject RoomPrefab;
    public GameObject SystemPrefab;
    public GameObject ContentGO;


    /// <summary>
    /// 0 is calm and 1 upset. Update eases it toward TargetEmotion, and BackMgr and EmotManager
    /// read it each frame.
    /// </summary>
    public float Emotion;
    public float TargetEmotion;
    /// <summary>
    /// Upper limit, in emotion units per second, on how fast Emotion moves.
    /// </summary>
    public float EmotionTransition;


    /**** EMOT ****/
    public int xdir;
    public int ydir;
    public float step;
    public GameObject EmotPrefab;
    public GameObject EmotsGO;


    private int nextOption;


    /// <summary>
    /// Range in seconds of the random pause after each printed system line.
    /// </summary>
    public float MinSys;
    public float MaxSys;

    /// <summary>
    /// ConBack's editor colour. ConStatus picks its alpha in Update: 0 opaque, 1 hidden, 2
    /// flickering.
    /// </summary>
    Color Console;
    int ConStatus;
    public SpriteRenderer ConBack;
    /// <summary>
    /// Reconnect counts deaths since login or the last finished dream. Once it exceeds
    /// MaxReconnect, the game ends.
    /// </summary>
    public int MaxReconnect = 7;
    int Reconnect;

    /// <summary>
    /// Transition text of the last choice, placed before the next room's main text; DreamSetup
    /// clears it.
    /// </summary>
    private string NextText;


    /** CANVAS **/
    public GameObject MediCover;
    public GameObject IntroContent;
    public GameObject StoryContent;


    /*** SOUNDS ***/
    public AudioSource ButtonClick;
    public AudioSource BreathingSound;
    public AudioSource BeepingSound;
    public AudioSource ConnectNoise;
    public AudioSource ConnectBeep;
    /// <summary>
    /// One-shot requests set by StoryOption and PlayerWin and read by the breathing picker in
    /// Update, which clears the three mood flags when it uses them.
    /// </summary>
    private bool CalmDirty;
    private bool ScaredDirty;
    private bool SupriseDirty;
    private bool WakeUpDirty;


    public AudioClip[] RegularBreath;
    public AudioClip[] CalmBreath;
    public AudioClip[] ScaredBreath;
    public AudioClip[] SupriseBreath;
    public AudioClip WakeUp;
    /// <summary>
    /// Seconds since the last breath, and the delay before the next one.
    /// </summary>
    float BreathEl;
    float BreathTgt;
    public float MinBreath;
    public float MaxBreath;


    public AudioClip[] Beeps;
    /// <summary>
    /// Seconds since the last beep, and the delay before the next one.
    /// </summary>
    float BeepEl;
    float BeepTgt;
    public float MinBeep;
    public float MaxBeep;

    public AudioClip ConnectLong;
    public AudioClip ConnectShort;
    public AudioClip BeepConnect;
    public AudioClip BeepLost;



    /// <summary>
    /// With MaxReconnect 7, deaths one to seven show a reconnect prompt, and the eighth leads to
    /// game over.
    /// </summary>
    void PlayerDead() {
        Reconnect ++;
        if( Reconnect > MaxReconnect ) {
            PlayerGameOver();
            return;
        }
        PreSetupNewRoom(1);
        return;
    }

    void PlayerGameOver() {
        PreSetupNewRoom(3);
    }

    /// <summary>
    /// The flag is set before the sequence starts, so the next breath check plays the wake-up clip.
    /// </summary>
    void PlayerWin() {
        WakeUpDirty = true;
        PreSetupNewRoom(7);
    }

    /// <summary>
    /// A finished dream clears the death count, so each dream gets the full reconnect allowance.
    /// </summary>
    void PlayerDream() {
        Reconnect = 0;
        PreSetupNewRoom(2);
    }

    /// <summary>
    /// Advances to the next dream and resets room, Feeling and text. LoginClicked sets Dream to -1
    /// so the first call gives 0. StoryOption(-100) decrements first, so it replays the same dream.
    /// </summary>
    void DreamSetup() {
        Dream ++;
        if( Dream > 2 ) Dream = 2;
        CurrentRoom = 0;
        Feeling = 10;
        // Feeling 10 gives a target of 0. Emotion is set directly, so a new dream starts calm
        // without easing.
        TargetEmotion = 1f - Feeling / 10f;
        Emotion = TargetEmotion;
        NextText = "";
    }

    void PlayerStart() {
        DreamSetup();
        PreSetupNewRoom(0);
    }

    /// <summary>
    /// The room is shown before its markers are checked. A death or end room's text therefore stays
    /// visible while the following sequence waits its 7 or 11 seconds.
    /// </summary>
    void SetupNewRoom() {
        RoomManager rm = Instantiate( RoomPrefab, ContentGO.transform ).GetComponent<RoomManager>();
        rm.StoryBuild( this, Dream, CurrentRoom, NextText );


        // LeaveTo[0] of -2 marks a death room, which has no choices.
        if( Story[Dream,CurrentRoom].LeaveTo[0] == -2 ) {
            PlayerDead();
            return;
        }
        // LeaveTo[0] of 100 marks the last room of a dream. After dream index 2 it means the game
        // is won.
        if( Story[Dream,CurrentRoom].LeaveTo[0] == 100 ) { // end of level
            if( Dream < 2 ) { // end of dream
                PlayerDream();
            } else { // end of game
                PlayerWin();
            }
            return;
        }
    }

    /// <summary>
    /// Runs as a coroutine so its waits span frames without blocking Update.
    /// </summary>
    void PreSetupNewRoom( int message ) {
        StartCoroutine( PreSetupNewRoomAsynch( message ) );
    }
    /// <summary>
    /// The message code is a row of SystemMsg: 0 connect, 1 dead, 2 next dream, 3 game over, 4
    /// nothing to report, 5 mild upset, 6 strong upset, 7 wake up.
    /// </summary>
    IEnumerator PreSetupNewRoomAsynch( int message ) {
        // Code 4, used after a non-negative choice, skips the waits, sounds and printing and goes
        // straight to the next room.
        if( message != 4 ) {

        // The pauses before codes 1, 2, 3 and 7 leave the death, end or final room on screen
        // before any system line appears.
        if( message == 1 ) {
            yield return new WaitForSeconds( 7 ); // System change time
        }

        if( message == 2 ) {
            yield return new WaitForSeconds( 11 ); // System change time
        }

        if( message == 3 ) {
            yield return new WaitForSeconds( 7 ); // System change time
        }

        if( message == 7 ) {
            yield return new WaitForSeconds( 11 ); // System change time
        }


        // The beep is delayed 1.8 s so it follows the start of the noise. Connect and loss use
        // different beep clips on the same source.
        if( message == 0 ) { // Start new sistem info
            ConnectNoise.clip = ConnectLong;
            ConnectNoise.Play();
            ConnectBeep.clip = BeepConnect;
            ConnectBeep.PlayDelayed( 1.8f );
        }


        if( message == 1 || message == 3 || message == 7 ) { // dead, game over, wake up
            ConnectNoise.clip = ConnectLong;
            ConnectNoise.Play();
            ConnectBeep.clip = BeepLost;
            ConnectBeep.PlayDelayed( 1.8f );
        }

        // Codes 2 and 6 play only the noise; code 5 plays no sound.
        if( message == 2 || message == 6 ) { // next dream, strong upset
            ConnectNoise.clip = ConnectLong;
            ConnectNoise.Play();
        }

        // Overlay state while lines print: flickering for most codes, opaque for the connect and
        // next-dream sequences.
        ConStatus = 2; // connecting it's own wave
        if( message == 0 ) ConStatus = 0;
        if( message == 2 ) ConStatus = 0;

        // Each row has five slots. Empty strings are skipped without a pause, so code 5 prints two
        // lines and code 4 none.
        for( int i=0; i<5; ++i ) {
            if( SystemMsg[message,i].Length > 0 ) {
                RoomManager rm = Instantiate( SystemPrefab, ContentGO.transform ).GetComponent<RoomManager>();
                // Only the last dead line gets the count, such as "3/7", and the resume button;
                // its click comes back as StoryOption(-100).
                if( message == 1 && i == 4 ) { // Dead print
                    rm.SystemBuild( this, SystemMsg[message,i] + " " + Reconnect.ToString() + "/" + MaxReconnect.ToString(), true );
                } else {
                    rm.SystemBuild( this, SystemMsg[message,i], false );
                }
                yield return new WaitForSeconds( Random.Range( MinSys, MaxSys ) );
            }
        }
        } // not for option 4

        // After printing, the overlay hides for codes that continue play and turns opaque for
        // those that stop.
        ConStatus = 1; // Normal wave
        if( message == 1 ) ConStatus = 0; // bad wave
        if( message == 3 ) ConStatus = 0; // bad wave
        if( message == 7 ) ConStatus = 0; // bad wave

        // The dream advances only after its messages, so the next room is built with the new Dream
        // value.
        if( message == 2 ) { // Dream setup
            DreamSetup();
        }

        // No room follows death, game over or wake-up. A death waits for the resume button, and
        // the other two end play.
        if( message == 1 || message == 3 || message == 7 ) { // dead, game over and wake up
        
        } else {
            SetupNewRoom();
        }
    }

    /// <summary>
    /// Receives the index of the clicked option (0..2) for the current room, or -100 from the
    /// resume button.
    /// </summary>
    public void StoryOption( int option ) {
        // Decrementing before PlayerStart cancels DreamSetup's increment, so the same dream
        // restarts at room 0 with Feeling 10. Reconnect is kept, so deaths keep counting.
        if( option == -100 ) {
            Dream --;
            PlayerStart();
            return;
        }

        // Example: Feeling 10 and score -5 give Feeling 5 and a target of 0.5. That sets
        // ScaredDirty and sends code 6.
        int score = Story[Dream,CurrentRoom].OptionScores[option];
        Feeling = Feeling + score;
        if( Feeling < 0 ) Feeling = 0;
        if( Feeling > 10 ) Feeling = 10;
        TargetEmotion = 1f - Feeling / 10f;
        // Breath mood by score: -3 or lower is scared, -2 to -1 surprised, 3 or higher calm, and 0
        // to 2 leaves the flags alone.
        if( score < -2 ) { ScaredDirty = true; } else if( score < 0 ) { SupriseDirty = true; }
        if( score > 2 ) { CalmDirty = true; } // else regular
        // Both reads use the old CurrentRoom, so the transition text must be taken before
        // CurrentRoom is replaced.
        NextText = Story[Dream,CurrentRoom].TransitionText[option];
        CurrentRoom = Story[Dream,CurrentRoom].LeaveTo[option];

        // Score decides the interlude: 0 or more goes straight on with code 4, -3 or lower uses
        // strong upset, and -1 to -2 uses mild upset.
        if( score >= 0 ) {
            PreSetupNewRoom( 4 );
        } else if( score <= -3 ) {
            PreSetupNewRoom( 6 );
        } else {
            PreSetupNewRoom( 5 );
        }
    }

    /// <summary>
    /// Login proceeds only when every TestScript under the intro passes its check; otherwise the
    /// click just plays the sound.
    /// </summary>
    public void LoginClicked() {
        ButtonClick.Play();
        bool allPassed = true;
        foreach( TestScript ts in IntroContent.GetComponentsInChildren<TestScript>() ) {
            if( !ts.CheckTest() ) allPassed = false;
        }
        if( !allPassed ) {
            return;
        }
        
        // -1 so the DreamSetup inside PlayerStart lands on dream 0.
        Dream = -1;
        nextOption = -1; // first prompt
        ConStatus = 0;
        Emotion = 0f;
        Reconnect = 0;
        NextText = "";
        MediCover.SetActive(false);
        IntroContent.SetActive(false);
        StoryContent.SetActive(true);
        PlayerStart();
    }

    // Start is called before the first frame update
    void Start()
    {
        // The intro is visible and the story hidden until LoginClicked swaps them.
        MediCover.SetActive(true);
        IntroContent.SetActive(true);
        StoryContent.SetActive(false);
        // The console's editor colour is stored before the first Update, so Update changes only its alpha.
        Console = ConBack.color;

        // The first breath comes after 2 s and the first beep after 1.3 s. Later delays come from
        // the Min/Max ranges.
        CalmDirty = false;
        ScaredDirty = false;
        SupriseDirty = false;
        WakeUpDirty = false;
        BreathEl = 0f;
        BreathTgt = 2f;
        BeepEl = 0f;
        BeepTgt = 1.3f;
        // One EmotManager per cell from -xdir to xdir and -ydir to ydir. xdir 2 and ydir 1 give 5
        // by 3, so 15 instances.
        for( int i= -xdir; i<xdir+1; ++i ) {
            for( int j=-ydir; j<ydir+1; ++j ) {
                GameObject go = Instantiate( EmotPrefab, EmotsGO.transform );
                go.transform.position = new Vector3( i*step, j*step, 0 );
                EmotManager em = go.GetComponent<EmotManager>();
                em.SetupEmot( this );
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Only alpha changes, so the console keeps its editor hue.
        Color tgtco = Console;
        if( ConStatus == 0 ) { // connecting
            tgtco.a = 1f;
        }
        if( ConStatus == 1 ) { // normal
            tgtco.a = 0f;
        }
        if( ConStatus == 2 ) { // connecting, spontaneous waves
            // A new random alpha every frame makes the overlay flicker.
            tgtco.a = Random.Range( 0.4f, 0.8f );
        }
        ConBack.color = tgtco;

        // Emotion logic
        if( Emotion != TargetEmotion ) {
            // Differences under 0.0001 snap to the target so the loop ends.
            float diff = Mathf.Abs(TargetEmotion - Emotion);
            if( diff < 0.0001f ) {
                Emotion = TargetEmotion;
            } else {
                // The rate per second is the smaller of EmotionTransition and half the gap, so
                // motion slows near the target. With a gap of 0.5 and EmotionTransition 0.2, it
                // moves 0.2 per second; with a gap of 0.1, it moves 0.05.
                diff = Mathf.Min( EmotionTransition, diff / 2f);
                if( TargetEmotion < Emotion ) diff *= -1f;
                Emotion +=  diff * Time.deltaTime;
            }
        }

        // Sound logic
        BreathEl += Time.deltaTime;
        // When the delay is up but a clip is still playing, the check retries 0.3 s later. The
        // return also skips the beep timer for that frame.
        if( BreathTgt < BreathEl ) {
            if( BreathingSound.isPlaying ) {
                BreathTgt += 0.3f; // try agin
                return;
            } else {
                BreathEl = 0f; // reset
                BreathTgt = Random.Range( MinBreath, MaxBreath );
                
                // The wake-up clip starts 12 s later, after the 11 s wait before the final
                // messages. The target of 10000 s stops further breaths.
                if( WakeUpDirty ) {
                    BreathingSound.clip = WakeUp;
                    BreathTgt = 10000f; // only one time
                    BreathingSound.pitch = 1f;
                    BreathingSound.PlayDelayed( 12f );
                } else {
                    // Priority is scared, then surprise, then calm. Only the flag used is cleared,
                    // so a pending lower flag plays at a later breath.
                    if( ScaredDirty ) {
                        BreathingSound.clip = ScaredBreath[ Random.Range(0, ScaredBreath.Length ) ];
                        ScaredDirty = false;
                    } else if( SupriseDirty ) {
                        BreathingSound.clip = SupriseBreath[ Random.Range(0, SupriseBreath.Length ) ];
                        SupriseDirty = false;
                    } else if( CalmDirty ) {
                        BreathingSound.clip = CalmBreath[ Random.Range(0, CalmBreath.Length ) ];
                        CalmDirty = false;
                    } else {
                        BreathingSound.clip = RegularBreath[ Random.Range(0, RegularBreath.Length ) ];
                    }
                    // Random pitch varies repeated clips.
                    BreathingSound.pitch = Random.Range( 0.8f, 1.2f );
                    BreathingSound.Play();
                }

            }
        }
        BeepEl += Time.deltaTime;
        if( BeepTgt < BeepEl ) {
            BeepEl = 0f;
            BeepTgt = Random.Range( MinBeep, MaxBeep );
            // The integer range excludes 15. Rolls 0 to 12 (13 of 15) pick Beeps[0], and 13 or 14
            // pick Beeps[1].
            int roll = Random.Range( 0, 15 );
            BeepingSound.clip = Beeps[ roll < 13 ? 0 : 1 ];
            BeepingSound.Play();
            
        }
    }

    /* STORY BUILD CONTROL */

    public Room[,] Story = new Room[,] {
        {
            /* Dream 1 */
            new Room( 0, 1, 1, -1, -2, -2, 0, "I finished it finally, and ready for some fresh air. The office looks boring as usual. And you cannot expect sunlight in the basement either.", "... right ...door", "elevator...", "", "I open the right door and enter. ", "I enter to the elevator, and press 0. The elevator door opens. ", "" ),
            new Room( 1, 1, 1, 2, -3, -3, -5, "Strange. I came back to the same office area where I was.", "elevator...", "...right door", "..far ...door", "Call. Enter. Press zero. ", "Open door. Enter. ", "I go straight, and take the second door right. " ),
            new Room( 2, 4, 4, 3, -5, -5, 2, "Strange. I came back to the same office area where I was. The only thing different: most of the office furnitures are gone. Only one table remains with an old analog phone.", "elevator...", "...right door", "i ... i ... alone", "Call. Enter. Press zero. ", "Open door. Enter. ", "" ),
            new Room( 3, 4, 4, 5, -5, -5, 3, "I sit down on the floor. I realize I'm all alone. How would I get out of here? This simplicity reminds me of an escape room.", ".. old phone...", "...keys... pocket", ".. brother ... miss...", "I spend hours trying to find how to use the old phone. It's dead silent. ", "I try to use the keys in every slot I found... No luck. ", ""),
            new Room( 4, -2, -2, -2, 0, 0, 0, "I'm trapped. I can't get out.", "", "", "", "", "", ""),
            new Room( 5, 6, 4, -1, 5, -5, 0, "What would my brother do? I start to talk out loud to myself. As I raise my head, I find my brother next to me. ", "guilt...", "....brainstorm ...", "", "", "My brother and I start brainstorming. We start arguing a lot, but the situation does not improve. We are in the same office room.", ""),
            new Room( 6, 100, 100, 100, 0, 0, 0, "I feel guilty. Last time we departed I said things I did not mean. I say sorry to my brother. He smiles as he turns the meat on the BBQ. His small garden we stand in means the world for us.", "", "", "", "", "", ""),
            new Room( 7, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 8, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 9, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 10, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 11, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 12, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 13, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 14, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 15, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 16, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 17, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 18, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 19, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 20, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
        },


        { /* Dream 2 */
            new Room( 0, 1, 1, -1, -5, -5, 0, "I'm playing in the sand near the river, still as a kid. The sun warmly shines on my skin.", "...towards the water...", "continue ... sandcastle...", "", "I start to take a few steps towards the water, and as I look up, I realize a huge dark cloud in the far. ", "I continue building my sandcastle and I hear noise in the far. ", "" ),
            new Room( 1, 4, 3, 2, -2, 2, -10, "A volcano is about to erupt. Hot lava will soon start coming my way. It will burn my legs, my body and finally only my head remains... I will scream in pain.", "where ... parents", "water ... calm sense", "tree... under ... safe hide", "", "", ""  ),
            new Room( 2, -2, -2, -2, 0, 0, 0, "I hide behind a tree. I remember now trees would burn badly... I want to look outside but can't. I can now feel the hot and as the tree slowly starts to smoke, I'm certain I won't be able to escape.", "", "", "", "", "", ""  ),
            new Room( 3, 4, 2, 6, -2, -5, -1, "The river flows lazy just as usual, keeping me a moment peace of mind the world did not collapse.", "...find ...parents", "run... run... hide", "...i'm terrified...", "",  "", ""  ),
            new Room( 4, 19, 19, -1, 1, 1, 0, "Dad! Mom! - I shout. My dad arrives and grabs me to run.", "...trust", "follow...", "", "", "", ""  ),
            new Room( 5, -2, -2, -2, 0, 0, 0, "", "", "", "", "", "", ""  ),
            new Room( 6, 7, 8, 8, -2, 3, 1, "I'm terrified of what might happen. It did not happen yet though seems away. But I do not want to loose this, it's all too nice. I break out in tears.", "...not to worry... far... dad says", "... hug ...", "dad ... don't cry...", "", "My dad hugs me for a while, giving me great comfort. ", "Don't cry - my dad says. I feel better but guilty at the same time for not being able to act more like an adult. "  ),
            new Room( 7, 20, 20, -1, -5, -5, 0, "Worry not! - says my dad. The lava is 20 miles away. It take several hours before it gets here. We can get in the car and drive away safely.", "...my hand...", "burns... badly", "", "", "", ""  ),
            new Room( 8, 15, 15, -1, -7, -5, 0, "Our family sits on the living room sofa. We are watching our favourite show when I look outside of the window.", "...disaster", "safety...", "", "", "", ""  ),
            new Room( 9, -2, -2, -2, 0, 0, 0, "We cannot manage this alone. Somebody has to help, the police, the army. I'm grabbing my phone to call. It's ringing, ringing as the floor turns into lava.", "", "", "", "", "", ""  ),
            new Room( 10, 11, -1, -1, -5, 0, 0, "I close the windows. I try to move the furniture to support. It's not much but at least I don't see what's coming.", "...sofa ...", "I sit down on the sofa. ", "", "", "", ""  ),
            new Room( 11, 13, 12, 13, 2, -5, 1, "The floor is all lava now. We float on the lava in our sofa, like if it was a boat.", "... let ...go", "panic ...", "... breathe ...slow", "It is interesting to observ how things move without me. I conclude we should be all dead by now, but the sofa still floats without any sign of burns. ", "", "I take 5 deep breaths. It calms me down. "  ),
            new Room( 12, -2, -2, -2, 0, 0, 0, "Terrified of what's coming, I panic. I cannot much control my thoughts any more, something really hot overtakes. I cannot breathe.", "", "", "", "", "", ""  ),
            new Room( 13, 14, 14, -1, -6, -4, 0, "The sofa gently moves out of the house, on top of the lava river. We hold eachother.", "... the money", "...everyone...", "We lost all of our money with our home! ", "At least we are together. ", "", ""  ),
            new Room( 14, 17, 16, 18, 2, -5, 4, "The landscape is empty. The lava turned into grey stones as far as I can see. No signs of life. As if we were on a different planet.", "... food shelter", "doomed...", "... sigh ...", "", "", ""  ),
            new Room( 15, 9, 10, 11, -5, -2, 2, "The sky is colored strange purple, the lava is in our street now. People run away, leaving their cars.", "...emergency police...", "...block... windows", "something ... beautiful", "", "", "Strange but the view is gorgeous. Ash flies like snow. " ),
            new Room( 16, -2, -2, -2, 0, 0, 0, "We are doomed here till the eternity. NO man deserves such life. Shame on those who allowed this to happen.", "", "", "", "", "", ""  ),
            new Room( 17, 100, 100, 100, 0, 0, 0, "Start walking slowly. Maybe not far we find others, and can find a way to survive.", "", "", "", "", "", ""  ),
            new Room( 18, 100, 100, 100, 0, 0, 0, "Sit down and relax. The problems will find their solutions, even if you cannot seem them now as this new world emerges.", "", "", "", "", "", ""  ),
            new Room( 19, 5, 5, 8, -5, -5, 2, "I'm grabbing my kid's arm and start running. I'm father now I realize strangely, trying to concentrate but me having to save my kids too makes it worse altogether. I can't manage alone.", "...basement", "car...", "...wait a second", "A sudden idea hits me, the basement must be it. We get down but the lava starts flowing in overtaking everything. We must die in here - I see no way out. ", "Get away with the car. I'm getting my keys but I can't find them anywhere. I feel the hot lava behind me. Is this in my bag? We will die all here. Now the lava is everywhere. My leg is melting now. ", "My dad and me are the same. I take a deep breath and close my eyes for a second. "  ),
            new Room( 20, -2, -2, -2, 0, 0, 0, "But dad! My hand already burns in lava. It's a mosquite bite says dad. But NOOOO. It's burning and, it's burning bad and now it takes my body overall.", "", "", "", "", "", ""  ),

        },


        { /* Dream 3 */
            new Room( 0, 1, 1, 1, -3, -3, -3, "I wake up in my bed in the middle of the night. It's still completely dark.", "... get ...water", "turn ...around", "", "I sit up so I can get water. ", "I turned around when suddenly... ", "" ),
            new Room( 1, 2, 2, 2, -1, -3, -5, "The lights are turned on. They direct them at me. A guard comes in saying: sign the papers finally! I look around in my prison cell.", "... why ...sign", "go ... hell", "you... puck..", "Why sign? - I ask.", "Go to hell! - I say.", "PUCK YOU! - I scream."  ),
            new Room( 2, 10, 10, 3, -3, -3, 3, "Admit you were wrong! - he shouts. We have to deny the growth of the weak! It is unnatural. Only the strong MUST survive.", "...disabled people...", "...decides ... who", "am i ...weak", "Are disabled people weak? - I ask. OF COURSE! We need the purest of all. - he says.", "NATURE decides. GOD decides. STRONGS decide. - he screams without me even asking the question. ", ""  ),
            new Room( 3, 4, 2, -1, 3, -2, 0, "His voice starts to fade. Am I weak? - I think to myself. My legs were removed. Yet I never thought of myself as weak.", "... who ... decides", "no ... absolutely not", "", "", "You are clearly missing the point! - I say.", ""  ),
            new Room( 4, 5, 5, -1, -5, -5, 0, "I think I decide whether I'm weak or not. They can take my body. I'm prepared to die.", "...memory ... past", "...focus internal", "", "", "", ""  ),
            new Room( 5, 8, 8, 6, -3, -3, 3, "We have to defend ourselves. - says the guard being a prime minister this time. You can see far from the windows of this rich mansion. He goes on: Protect our values. Protect our heritage. Our families.", "... attacked by who...", "aggressive bastard...", "...minister ...afraid", "Attacked by who? - I ask. By our enemies, the weak! - he says. ", "You are an aggressive bastard! - I shout. ", ""  ),
            new Room( 6, 11, 7, -1, -5, 5, 0, "I disengage for a moment to realize. The prime minister must be really afraid. Of everything. ", "... prison him...", "as ... kid...", "", "", "", ""  ),
            new Room( 7, 100, 100, 100, 0, 0, 0, "I imagine the prime minister as a kid. With a father so strict he beats him up all the time. I hug him to show the world is not what he believes it to be.", "", "", "", "", "", ""  ),
            new Room( 8, 9, 9, 7, -5, -5, 3, "We cannot be prepared enough when it comes to the weak. - he says. We need to be stronger than the weak.", "...idiot...", "...crazy", "frightened...", "You are out of your mind! - I say. ", "You talk crazy shut. - I say. ", "Oh boy, you must be frightened greatly."  ),
            new Room( 9, -2, -2, -2, 0, 0, 0, "The prime minister picks up the phone and says: I approve! Bomb them all!", "", "", "", "", "", ""  ),
            new Room( 10, -2, -2, -2, 0, 0, 0, "The guard shuts the door and leaves me in complete darkness.", "", "", "", "", "", ""  ),
            new Room( 11, -2, -2, -2, 0, 0, 0, "You call for the police but the prime minister becomes the guard again. You are safely locked away in your prison.", "", "", "", "", "", ""  ),
            new Room( 12, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 13, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 14, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 15, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 16, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 17, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 18, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 19, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
            new Room( 20, -1, -1, -1, 0, 0, 0, "N/A", "", "", "", "", "", ""),
        }
    };

    /* SYSTEM ENTRIES */
    string[,] SystemMsg = new string[,] {
        { /* Connect */
            "Establishing connection on socket 40523.",
            "Patient implant signal detected and stable [24-B32-Er3 v24.234beta].",
            "Connection stable. Analyzing incoming thoughts started.",
            "",
            ""
        },
        { /* Dead */
            "Connection unstable.",
            "Patient implant 24-B32-Er3 v24.234beta not found!",
            "Auto recovery failed.",
            "Connection lost.",
            "Please try to reconnnect."
        },
        { /* Next dream */
            "Brain activity entering stage 2 Theta.",
            "Low incoming thought activity.",
            "Waiting on next REM phase.",
            "",
            "REM phase started.",
        },
        { /* Game over */
            "Connection unstable.",
            "Trying auto recovery.",
            "NULL pointer exception on translator interface.",
            "Patient implant crash? Connection lost.",
            "GAME OVER"
        },
        { /* Report thoughts empty */
            "",
            "",
            "",
            "",
            ""

        },
        { /* Mild upset */
            "Connection unstable.",
            "Restarted protocol #A134 successfully.",
            "",
            "",
            ""

        },
        { /* Strong upset */
            "Connection unstable.",
            "Trying auto recovery.",
            "Pinging socket 40523...",
            "Found signal. Connection reastablished.",
            ""
        },
        { /* End dreaming */
            "REM phase ended.",
            "Patient AWAKE.",
            "Initiate auto disengage sequence. Closing socket 40523.",
            "Successfully disconnected.",
            "Thank You For Playing."
        }
    };
}

/// <summary>
/// One story node of three options. Each option index matches across Options, TransitionText,
/// LeaveTo and OptionScores.
/// </summary>
public class Room {
    public int ID;
    public string Main;
    /// <summary>
    /// Button labels, shown only where the matching LeaveTo is not -1.
    /// </summary>
    public string[] Options;
    /// <summary>
    /// Text placed before the next room's main text after this option is chosen.
    /// </summary>
    public string[] TransitionText;
    /// <summary>
    /// Room index in the same dream to go to. -1 hides the option; LeaveTo[0] of -2 marks a death
    /// room and 100 the end of a dream.
    /// </summary>
    public int[] LeaveTo;
    /// <summary>
    /// Added to Feeling when chosen. The sign and size also pick the breath mood and the interlude
    /// code.
    /// </summary>
    public int[] OptionScores;

    /// <summary>
    /// Argument order: id, three destinations, three scores, main text, three labels, three
    /// transition texts.
    /// </summary>
    public Room( int IDI, int L1, int L2, int L3, int I1, int I2, int I3, string MainI, string O1, string O2, string O3, string T1, string T2, string T3 ) {
        this.Main = MainI;
        this.ID = IDI;
        this.Options = new string[3];
        this.TransitionText= new string[3];
        this.LeaveTo = new int[3];
        this.OptionScores = new int[3];
        this.Options[0] = O1;
        this.Options[1] = O2;
        this.Options[2] = O3;
        this.TransitionText[0] = T1;
        this.TransitionText[1] = T2;
        this.TransitionText[2] = T3;
        this.LeaveTo[0] = L1;
        this.LeaveTo[1] = L2;
        this.LeaveTo[2] = L3;
        this.OptionScores[0] = I1;
        this.OptionScores[1] = I2;
        this.OptionScores[2] = I3;
    }

}
