/*
 * Drives one instantiated panel, either a story room or a system line, chosen by the System flag.
 * Each build method returns at once on the wrong kind, and OptionClick reports the player's choice
 * back to GameManager.
 */
using UnityEngine;
using TMPro;


public class RoomManager : MonoBehaviour
{
    private GameManager gm;
    private int dream;
    private int room;
    public int State;
    public GameObject[] Options;
    public TextMeshProUGUI MainText;
    public TextMeshProUGUI[] OptionTexts;

    public bool System;
    // Start is called before the first frame update
    void Start()
    {
        State = -1;
    }

    public void StoryBuild( GameManager gmi, int dreami, int roomi, string NextText ) {
        if( System ) return;
        gm = gmi;
        dream = dreami;
        room = roomi;
        // The previous choice's transition text comes first and the room description follows.
        MainText.text = NextText + gm.Story[ dream, room ].Main;
        // Death and end rooms show no buttons; GameManager starts the next sequence itself.
        if( gm.Story[dream,room].LeaveTo[0] == -2 || gm.Story[dream,room].LeaveTo[0] == 100 ) { // Dead or end
            for( int i=0; i<3; ++i ) {
                Options[i].SetActive(false);
            }
        } else {
            for( int i=0; i<3; ++i ) {
                if( gm.Story[dream,room].LeaveTo[i] != -1 ) {
                    OptionTexts[i].text = gm.Story[dream,room].Options[i];
                } else {
                    Options[i].SetActive(false);
                }
            }
        }
    }

    public void SystemBuild( GameManager gmi, string text, bool resume ) {
        if( !System ) return;
        gm = gmi;
        MainText.text = text;
        // On a system line the first button is the resume button, shown only for the last dead
        // message.
        Options[0].SetActive( resume );
    }


    public void OptionClick( int option ) {
        gm.ButtonClick.Play();
        // Any button on a system panel means resume, which restarts the current dream.
        if( System ) {
            gm.StoryOption(-100);
            return;
        }
        // Buttons are hidden before reporting so a second click cannot choose twice.
        for( int i=0; i<3; ++i ) {
            Options[i].SetActive(false);
        }
       gm.StoryOption(option);
    }

    void Update() {

    }
}
