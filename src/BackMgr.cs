/*
 * Tints the background sprite every frame by blending the current dream's calm and upset colours,
 * weighted by the GameManager's Emotion, which Start finds once by scene path.
 */
using UnityEngine;

public class BackMgr : MonoBehaviour {
    public Color[] BackCalm;
    public Color[] BackUpset;
    private GameManager gm;
    public SpriteRenderer backspr;
    // Start is called before the first frame update
    void Start() {
        gm = GameObject.Find("/GameManager").GetComponent<GameManager>();
        if( gm == null ) Debug.LogWarning("Game Manager is not found.");
    }

    // Update is called once per frame
    void Update() {
        if( gm != null ) {
            float tgt = gm.Emotion;
            // Emotion 0 gives BackCalm[Dream] and 1 gives BackUpset[Dream]. At 0.25 each channel
            // is three quarters calm; alpha stays 1.
            Color tgtc = new Color( BackCalm[gm.Dream].r * (1f - tgt) + BackUpset[gm.Dream].r * tgt,
                BackCalm[gm.Dream].g * (1f - tgt) + BackUpset[gm.Dream].g * tgt,
                BackCalm[gm.Dream].b * (1f - tgt) + BackUpset[gm.Dream].b * tgt );
            backspr.color = tgtc;
        }
    }
}
