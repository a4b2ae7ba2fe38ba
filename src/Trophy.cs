/*
 * Plays an award effect. Start hides the trophy, the text and both particle objects and resets the
 * timer and text alpha; Appear repeats that reset and then turns them all on. While appeared,
 * Update scales the trophy in along scaleCurve, spins it, grows the text steadily and fades it
 * along textFadeCurve.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Trophy : MonoBehaviour {
    public Transform trophy_container;
    public Transform text_container;
    public ParticleSystem start_particles;
    public ParticleSystem passive_particles;
    public TextMeshPro text;
    bool appeared;
    public AnimationCurve scaleCurve;
    public float transitionTime;
    float timer;

    public float textScaleRate;
    public AnimationCurve textFadeCurve;
    public float textTransitionTime;

    public bool doit;

    // Start is called before the first frame update
    void Start () {
        trophy_container.localScale = Vector3.zero;
        trophy_container.gameObject.SetActive (false);

        text_container.localScale = Vector3.zero;
        text_container.gameObject.SetActive (false);

        start_particles.gameObject.SetActive (false);
        passive_particles.gameObject.SetActive (false);

        timer = 0;

        text.color = new Color (text.color.r, text.color.g, text.color.b, 1);
    }

    // Update is called once per frame
    void Update () {
        if (appeared) {
            timer += Time.deltaTime;
            // InverseLerp clamps timer over transitionTime to 0 to 1, so 0.5 s into a 2 s
            // transition uses scaleCurve(0.25), and the scale holds at scaleCurve(1) afterwards.
            trophy_container.localScale = Vector3.one * scaleCurve.Evaluate (Mathf.InverseLerp (0, transitionTime, timer));
            trophy_container.Rotate (Vector3.up, 35 * Time.deltaTime);
            // Text growth has no cap and goes on every frame while appeared.
            text_container.localScale += Vector3.one * textScaleRate * Time.deltaTime;
            text.color = new Color (text.color.r, text.color.g, text.color.b, textFadeCurve.Evaluate (Mathf.InverseLerp (0, textTransitionTime, timer)));
        }
    }

    public void Appear () {
        // Calling Start resets scale, timer and alpha, so a second Appear replays the animation
        // from the beginning.
        Start ();
        appeared = true;
        trophy_container.gameObject.SetActive (true);
        start_particles.gameObject.SetActive (true);
        passive_particles.gameObject.SetActive (true);

        text_container.gameObject.SetActive (true);
    }
}
