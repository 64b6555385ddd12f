/*
 * Builds a cloud of sprite copies for one grid cell and animates it from the shared Emotion value.
 * Start creates twelve sprite rows, each with ObjectPerTexture copies scattered and rotated under
 * PulsateGO. Update then shows only the four rows of the current dream, tinting and scaling them
 * by Emotion and speeding the animators. GameManager hands itself in through SetupEmot right after
 * instantiating; until then Update does nothing past the Started check.
 */
using UnityEngine;

public class EmotManager : MonoBehaviour
{
    private GameManager gm;
    public Animator moveanim;
    public Animator pulseanim;
    public Color[] FrontCalm;
    public Color[] FrontUpset;
    public GameObject SpritePrefab;

    public GameObject PulsateGO;

    public float[] MaxDist;
    public float[] MaxRot;
    public int ObjectPerTexture;
    public Sprite[] Sprites;
    /// <summary>
    /// Indexed [sprite row 0..11, copy]. Rows Dream*4 through Dream*4+3 belong to one dream, so
    /// Sprites needs twelve entries.
    /// </summary>
    private SpriteRenderer[,] SpriteRend;
    private Transform[,] SpriteTran;
    public float ScaleLen = 0.3f;

    /// <summary>
    /// One entry per row within a dream (0..3): the Emotion value at which that row is drawn at
    /// full size.
    /// </summary>
    public float[] CenterPoint;
    bool Started;

    public void SetupEmot( GameManager gmi ) {
        gm = gmi;
    }
    // Start is called before the first frame update
    void Start()
    {
        // A random normalized start time puts each instance out of phase with the others in the
        // grid.
        pulseanim.Play( "High", 0, Random.Range( 0f, 1f ) ); // play a part of the animation 

        SpriteRend = new SpriteRenderer[ 12, ObjectPerTexture ];
        SpriteTran = new Transform[ 12, ObjectPerTexture ];
        for( int i=0; i<12; ++i ) {
            for( int j=0; j<ObjectPerTexture; ++j ) {
                GameObject go = Instantiate( SpritePrefab, PulsateGO.transform );
                // i%3 picks one of three spread and rotation limits, so MaxDist and MaxRot need
                // three entries. The offset is added to the prefab's position under the parent.
                go.transform.position += new Vector3( Random.Range( 0f, MaxDist[i%3] ), Random.Range( 0f, MaxDist[i%3] ), 0f );
                go.transform.Rotate( new Vector3( 0, 0, Random.Range( 0f, MaxRot[i%3] ) ) );
                SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                sr.sprite = Sprites[i];
                SpriteRend[i,j] = sr;
                SpriteTran[i,j] = go.transform;
            }
        }
        Started = true;
    }

    // Update is called once per frame
    void Update() {
        // Skips frames until Start has filled both arrays.
        if( !Started ) return;
        if( gm != null ) {
            // Animator speed runs from 0.3 when calm to 5.3 when Emotion is 1.
            moveanim.speed = gm.Emotion * 5f + 0.3f;
            pulseanim.SetFloat( "Blend", gm.Emotion );
            float tgt = gm.Emotion;
            Color tgtc;
            float scale;

            for( int i=0; i<12; ++i ) {
                for( int j=0; j<ObjectPerTexture; ++j ) {
                    // Every row is hidden first, so rows of an earlier dream stay off once Dream
                    // changes.
                    SpriteTran[ i, j ].gameObject.SetActive( false );
                }
            }

            for( int i=0; i<4; ++i ) {
                for( int j=0; j<ObjectPerTexture; ++j ) {
                    SpriteTran[ i + gm.Dream * 4, j ].gameObject.SetActive( true );
                    tgtc = new Color( FrontCalm[gm.Dream].r * (1f - tgt) + FrontUpset[gm.Dream].r * tgt,
                        FrontCalm[gm.Dream].g * (1f - tgt) + FrontUpset[gm.Dream].g * tgt,
                        FrontCalm[gm.Dream].b * (1f - tgt) + FrontUpset[gm.Dream].b * tgt );
                    SpriteRend[i + gm.Dream * 4 ,j].color = tgtc;

                    // Triangular falloff: full size at CenterPoint[i], zero at ScaleLen away or
                    // more. With ScaleLen 0.3, CenterPoint 0.5 and Emotion 0.65, the distance is
                    // 0.15, so the scale is 0.5.
                    scale = 1f - System.Math.Min( System.Math.Abs( CenterPoint[i] - tgt), ScaleLen) / ScaleLen;

                    SpriteTran[ i + gm.Dream * 4, j ].localScale = new Vector3( scale, scale, 1f );
                }
            }
        }
    }
}
